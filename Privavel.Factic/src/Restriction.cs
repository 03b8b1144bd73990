/*
 * Node in a restriction tree. Each node gets a generated URI, an optional parent fixed at
 * construction, a list of children, and labels keyed by language code.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SemWeb;
using Privavel.Factic.SessionState;
using Privavel.Factic.Facets;
using Privavel.Factic.Repository;

namespace Privavel.Factic
{
    public class Restriction
    {
        private string m_URI;
        public string URI { get { return m_URI; } private set { m_URI = value; } }
        
        private Dictionary<string, string> m_Labels = new Dictionary<string, string>();
        public Dictionary<string, string> Labels { get { return m_Labels; } protected set { m_Labels = value; } }

        /// <summary>
        /// Fallback order: the configured Language, then DefaultLanguage, then whichever value
        /// enumerates first, and finally the URI text after its first '#'. For example, with labels
        /// {"en":"Sales"}, Language "de" and DefaultLanguage "en", the result is "Sales".
        /// </summary>
        public virtual string Label
        {
            get
            {
                if (Labels.ContainsKey(Core.settings.Language))
                    return Labels[Core.settings.Language];
                else if (Labels.ContainsKey(Core.settings.DefaultLanguage))
                    return Labels[Core.settings.DefaultLanguage];
                else if (Labels.Count > 0)
                    return Labels.Values.ToArray()[0];
                else
                    return URI.Split('#')[1];
            }
        }

        private Restriction m_Parent = null;
        public Restriction Parent { get { return m_Parent; } private set { m_Parent = value; } }

        public List<Restriction> restrictions = new List<Restriction>();

        public Restriction()
        {
            URI = Core.GenerateURI("Restriction");
        }

        public Restriction(Restriction parent)
            : this()
        {
            Parent = parent;
        }

        /// <summary>
        /// The base version adds a fixed label, and calling it twice throws because the
        /// DefaultLanguage key already exists.
        /// </summary>
        public virtual void InitializeLabels(RepositoryFacade repository)
        {
            Labels.Add(Core.settings.DefaultLanguage, "Virtual Root Restriction");
        }

        /// <summary>
        /// Does not set the child's Parent; that link exists only if the child was constructed with
        /// this node as its parent.
        /// </summary>
        public void AddChildRestriction(Restriction r)
        {
            restrictions.Add(r);
        }

    }
}
