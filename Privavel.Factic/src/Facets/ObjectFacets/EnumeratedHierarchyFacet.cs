/*
 * Builds a facet whose options are the class hierarchy under the range URI. Direct subclasses and
 * direct instances become ObjectRestrictions nested under the root, recursively, and every one is
 * registered in restrictions. PrepareRestrictionQuery turns the selected restrictions into a
 * SPARQL fragment. It matches a value that is either the restriction's LowerValue itself or typed
 * by it. It reaches that value from ?uriInstance along the property path.
 */
using System;
using System.Collections.Generic;
using Privavel.Factic.Repository;

namespace Privavel.Factic.Facets.ObjectFacets
{
    public class EnumeratedHierarchyFacet : ObjectFacet
    {
        public override FacetType Type
        {
            get { return FacetType.EnumeratedHierarchy; }
        }
        public EnumeratedHierarchyFacet(string rangeURI, List<string> propertyURIs)
            : base(rangeURI, propertyURIs, new Dictionary<string, string>())
        {            
        }
        public override void ConstructFacet(RepositoryFacade repository)
        {
            // The root is registered first so that it, like every child, can be found by URI. A
            // second ConstructFacet call throws on this duplicate Add.
            restrictions.Add(RootRestriction.URI, RootRestriction);
            AddChildRestrictions(repository, RootRestriction, RangeURI);
            InitializeLabels(repository);
        }
        public override string PrepareRestrictionQuery(string prefix, IEnumerable<Restriction> selectedRestrictions)
        {
            string query = "";
            foreach(Restriction r in selectedRestrictions)
            {
                ObjectRestriction objectRestriction=(ObjectRestriction)r;
                if (query.Length > 0) query += " UNION ";
                // Each selection gives a two-branch UNION: the value is the resource itself, or it
                // has rdf:type of it. Separate selections are joined by a further UNION, so
                // matching any one of them is enough.
                query += "{ { " + prefix + "value <" + PropertyURIs[PropertyURIs.Count - 1] + "> <" + objectRestriction.LowerValue + ">. } UNION ";
                query += "  { " + prefix + "value <" + PropertyURIs[PropertyURIs.Count - 1] + "> " + prefix + "valueX. ";
                query += prefix + "valueX <"+Core.settings.nsRDF +"type> <" + objectRestriction.LowerValue + ">. } }";
            }
            if (PropertyURIs.Count ==1)
                return query.Replace(prefix + "value", "?uriInstance");
            // This builds the chain of intermediate variables. With properties p0, p1, p2 and
            // prefix "?f" it gives "?uriInstance <p0> ?f1. ?f1 <p1> ?fvalue. ", and the union
            // tests p2 on ?fvalue. With two properties it gives "?uriInstance <p0> ?fvalue. ".
            // With no selections, only this chain is returned.
            string queryPart="?uriInstance <"+PropertyURIs[0]+"> "+prefix;
            for(int i=1;i<PropertyURIs.Count-1;i++)
                queryPart+=i+". "+prefix+i+" <"+PropertyURIs[i]+"> "+prefix;
            queryPart+="value. ";

            return queryPart + query;
        }

        #region Internal Classes & Methods


        /// <summary>
        /// The walk is depth-first. Each child's own subtree is built before the child is attached
        /// and registered. Labels are initialized here only for instance restrictions, not for
        /// subclass restrictions.
        /// </summary>
        private void AddChildRestrictions(RepositoryFacade repository, Restriction parent, string rangeURI)
        {
            foreach (string uri in repository.GetDirectResourcesAssociatedVia(Core.settings.nsRDFS + "subClassOf", rangeURI))
            {
                ObjectRestriction r = new ObjectRestriction(uri, uri,parent);
                AddChildRestrictions(repository, r, r.LowerValue);
                parent.AddChildRestriction(r);
                restrictions.Add(r.URI, r);
            }
            foreach (string uri in repository.GetDirectResourcesAssociatedVia(Core.settings.nsRDF + "type", rangeURI))
            {
                ObjectRestriction r = new ObjectRestriction(uri, uri,parent);
                AddChildRestrictions(repository, r, r.LowerValue);
                parent.AddChildRestriction(r);
                restrictions.Add(r.URI, r);
                r.InitializeLabels(repository);
            }
        }
        #endregion
    }
}
