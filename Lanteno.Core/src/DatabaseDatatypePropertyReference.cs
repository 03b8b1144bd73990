/*
 * Fetches a datatype property from an OntologyDatabase when resolved, looking it up by numeric id
 * if one above zero is held and by URI otherwise.
 */
namespace Lanteno.Core
{
    /// <summary>
    /// This class enables a two-way reference to a database-stored OwlDatatypeProperty.
    /// </summary>
    public class DatabaseDatatypePropertyReference : DatabaseReference<OwlDatatypeProperty>
    {

        public DatabaseDatatypePropertyReference(OntologyDatabase database, long id) : base(database, id)
        {
        }

        public DatabaseDatatypePropertyReference(OntologyDatabase database, string uri) : base(database, uri)
        {
        }

        public override OwlDatatypeProperty Resolve()
        {
            // An id of zero or below counts as unset, so the URI lookup is used instead.
            if (this.id > 0)
                return this.database.SelectDatatypePropertyById(this.id);
            else
                return this.database.SelectDatatypeProperty(this.uri);
        }

        public override string ToString()
        {
            // Only the URI appears in the text, not the id.
            return "DatabaseReference - DatatypeProperty - " + uri;
        }

    }

}
