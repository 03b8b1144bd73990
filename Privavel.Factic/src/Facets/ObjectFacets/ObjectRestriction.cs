/*
 * Restriction defined by a lower and an upper value, both fixed at construction. It takes its
 * labels from the repository for LowerValue and falls back to a name derived from LowerValue when
 * no labels exist.
 */
using System;
using SemWeb;
using Privavel.Factic.Repository;

namespace Privavel.Factic.Facets.ObjectFacets
{
    public class ObjectRestriction : Restriction
    {
        private string m_LowerValue = null;
        public string LowerValue { get { return m_LowerValue; } }

        private string m_UpperValue = null;
        public string UpperValue { get { return m_UpperValue; } }

        public override string Label
        {
            get
            {
                // With labels present, the base language fallback applies. Without them,
                // LowerValue is split on '#': "a#b" yields "b", while a value with no '#' is
                // returned whole.
                if (Labels.Count > 0)
                {
                    return base.Label;
                }
                else
                {
                    string[] parts = LowerValue.Split('#');
                    return (parts.Length == 1) ? parts[0] : parts[1];
                }
            }
        }

        public ObjectRestriction(string lowerValue, string upperValue)
        {
            m_LowerValue = lowerValue;
            m_UpperValue = upperValue;
        }

        public ObjectRestriction(string lowerValue, string upperValue, Restriction parent)
        :   base(parent)
        {
            m_LowerValue = lowerValue;
            m_UpperValue = upperValue;
        }

        /// <summary>
        /// Replaces the whole Labels dictionary with the repository's result rather than adding to
        /// it.
        /// </summary>
        public override void InitializeLabels(RepositoryFacade repository)
        {
            Labels = repository.GetLabels(LowerValue);
        }
    }
}
