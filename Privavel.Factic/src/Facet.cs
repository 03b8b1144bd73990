/*
 * Facet holds one facet definition: its generated URI, range URI, property path, parameters and
 * labels by language. It also keeps a root Restriction and a URI-keyed restriction dictionary,
 * which subclasses fill while building the facet. The constructor only stores its arguments.
 * Labels stay empty until InitializeLabels runs, so until then Label falls back to the property
 * path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Privavel.Factic.Repository;

namespace Privavel.Factic
{
    public abstract class Facet
    {
        public Dictionary<string, string> Labels
        {
            get
            {
                return m_Labels;
            }
            private set
            {
                m_Labels = value;
            }
        }
        private Dictionary<string, string> m_Labels = new Dictionary<string, string>();

        public string Label
        {
            get
            {
                if (Labels.ContainsKey(Core.settings.Language))
                    return Labels[Core.settings.Language];
                if (Labels.ContainsKey(Core.settings.DefaultLanguage))
                    return Labels[Core.settings.DefaultLanguage];
                if (Labels.Count > 0)
                    return Labels.Values.ToArray()[0];
                return PropertyURIs.ToArray()[PropertyURIs.Count - 1].Split('#')[1];
            }
        }
        public string URI
        {
            get
            {
                return m_URI;
            }
            private set
            {
                m_URI = value;
            }
        }
        public string RangeURI
        {
            get
            {
                return m_RangeURI;
            }
            private set
            {
                m_RangeURI = value;
            }
        }
        public List<string> PropertyURIs
        {
            get
            {
                return m_PropertyURIs;
            }
            private set
            {
                m_PropertyURIs = value;
            }
        }
        public Dictionary<string, string> Parameters
        {
            get
            {
                return m_Parameters;
            }
            private set
            {
                m_Parameters = value;
            }
        }
        public Restriction RootRestriction
        {
            get
            {
                return m_RootRestriction;
            }
            private set
            {
                m_RootRestriction = value;
            }
        }
        /// <summary>
        /// Returns the live dictionary, not a copy. TableOverviewProcessor resolves a requested
        /// restriction URI through it, so only restrictions registered here can be selected.
        /// </summary>
        public Dictionary<string, Restriction> GetRestrictions()
        {
            return restrictions;
        }
        
        #region Fields
        
        
        #region URI, RangeURI, PropertyURIs
        
        private string m_URI;
        private string m_RangeURI;
        private List<string> m_PropertyURIs;

        #endregion

        private Dictionary<string, string> m_Parameters;
        /// <summary>
        /// Each facet creates its own root. Subclasses must add it to restrictions themselves, as
        /// EnumeratedHierarchyFacet does, before it can be looked up by URI.
        /// </summary>
        private Restriction m_RootRestriction = new Restriction();

        /// <summary>
        /// Keyed by Restriction.URI. Dictionary.Add throws on a repeated key, so a restriction can
        /// be registered only once.
        /// </summary>
        protected Dictionary<string, Restriction> restrictions = new Dictionary<string, Restriction>();
        #endregion

        #region  Constructor
        public Facet(string rangeURI, List<string> propertyURIs, Dictionary<string, string> parameters)
        {
            // Session keys FacetStates by this generated URI, and request parameters refer to
            // facets by it.
            URI = Core.GenerateURI("Facet");
            RangeURI = rangeURI;
            PropertyURIs = propertyURIs;
            Parameters = parameters;
        }
        #endregion
        public abstract FacetType Type { get; }
        
        public virtual void InitializeLabels(RepositoryFacade repository)
        {
            // Replaces the whole label dictionary with the repository's labels for the range URI,
            // not for the property.
            Labels = repository.GetLabels(RangeURI);
        }
    }

}
