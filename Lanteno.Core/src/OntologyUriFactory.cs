/*
 * Returns an empty string for whatever object it is given.
 */
using System;
namespace Lanteno.Core
{
    public class OntologyUriFactory : UriFactory<OwlObject>
    {
        public override string GetUri(OwlObject from)
        {
            return String.Empty;
        }
    }
}
