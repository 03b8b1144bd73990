/*
 * Pairs a Restriction with a mutable Count for one session. Label reads through to the wrapped
 * restriction, and isVisible is true only while Count is positive, so a zero or negative count
 * hides the restriction.
 */
using System;

namespace Privavel.Factic.SessionState
{
    public class RestrictionState
    {
        private int m_Count;
        private Restriction m_Restriction;

        public Restriction Restriction
        {
            get { return m_Restriction; }
            private set { m_Restriction = value; }
        }

        public String Label { get { return this.Restriction.Label; } }
        public Int32 Count { get { return m_Count; } set { m_Count = value; } }
        public Boolean isVisible { get { return m_Count > 0; } }

        public RestrictionState(Restriction restriction)
        {
            Restriction = restriction;
        }
    }
}
