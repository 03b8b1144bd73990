/*
 * Builds an object facet whose restrictions form a tree, read from the repository by following a
 * property named in the facet's parameters, and turns the selected restrictions into a SPARQL
 * graph pattern. ConstructFacet registers the root, adds children recursively and then loads
 * labels. PrepareRestrictionQuery later uses PropertyURIs to chain from ?uriInstance to the value
 * being restricted.
 */
using System;
using System.Collections.Generic;
using Privavel.Factic.Repository;

namespace Privavel.Factic.Facets.ObjectFacets
{
    class SimpleHierarchyFacet : ObjectFacet
    {
        public override FacetType Type { get { return FacetType.SimpleObjectHierarchy; } }

        public SimpleHierarchyFacet(String rangeURI, List<String> propertyURIs, Dictionary<String, String> parameters)
            : base(rangeURI, propertyURIs, parameters)
        {
        }

        public override void ConstructFacet(RepositoryFacade repository)
        {
            // The root is registered first so the flat restriction map holds the whole tree, root
            // included.
            restrictions.Add(RootRestriction.URI, RootRestriction);

            AddChildRestrictions(repository, RootRestriction, RangeURI);

            InitializeLabels(repository);
        }

        public override string PrepareRestrictionQuery(string prefix, IEnumerable<Restriction> selectedRestrictions)
        {
            // With one property the instance is matched directly, one braced triple per selected
            // restriction, joined by UNION: selecting A and B yields { ?uriInstance <p> <A>. }
            // UNION { ?uriInstance <p> <B>. }. An empty selection returns an empty string.
            if(PropertyURIs.Count == 1)
            {
                string result = "";

                foreach (ObjectRestriction restriction in selectedRestrictions)
                {
                    if (result.Length > 0) result += " UNION ";

                    result += "{ ?uriInstance <" + PropertyURIs[PropertyURIs.Count - 1] + "> <" + restriction.LowerValue + ">. }";
                }

                return result;
            }
            else
            {
                // Traced with properties p0, p1, p2 and prefix ?f0_, this builds "?uriInstance
                // <p0> ?f0_1. ?f0_1 <p1> ?f0_value. ", and then the UNION tests "?f0_value <p2>
                // <value>". With two properties no intermediate variable is made.
                string result = "?uriInstance <" + PropertyURIs[0] + "> " + prefix;

                for (int i = 1; i < PropertyURIs.Count - 1; i++)
                {
                    result += i + ". " + prefix + i + " <" + PropertyURIs[i] + "> " + prefix;
                }

                result += "value. ";

                String union = "";

                foreach (ObjectRestriction restriction in selectedRestrictions)
                {
                    if (union.Length > 0) union += " UNION ";

                    union += "{ " + prefix + "value <" + PropertyURIs[PropertyURIs.Count - 1] + "> <" + restriction.LowerValue + ">. }";
                }

                return result + union;
            }
        }

        private void AddChildRestrictions(RepositoryFacade repository, Restriction parent, String rangeURI)
        {
            // Parameters must contain the key under transitivePropertyKey, or the dictionary
            // indexer throws KeyNotFoundException.
            List<string> restrictionURIs = repository.GetDirectResourcesAssociatedVia(this.Parameters[Core.settings.transitivePropertyKey], rangeURI);

            foreach (string restrictionURI in restrictionURIs)
            {
                // The URI and the lower value are the same resource; the lower value is both the
                // node expanded next and the value used in the query.
                ObjectRestriction intermediateRestriction = new ObjectRestriction(restrictionURI, restrictionURI, parent);

                // The subtree of the child is built before the child is attached and registered,
                // so the tree fills bottom-up, depth first.
                AddChildRestrictions(repository, intermediateRestriction, intermediateRestriction.LowerValue);

                parent.AddChildRestriction(intermediateRestriction);
                restrictions.Add(intermediateRestriction.URI, intermediateRestriction);
                intermediateRestriction.InitializeLabels(repository);
            }
        }
    }
}
