/*
 * Fetches an instance from an OntologyDatabase when resolved, using the numeric id if it is above
 * zero and the URI otherwise.
 */
namespace Lanteno.Core
{
    /// <summary>
    /// This class enables a two-way reference to a database-stored OwlInstance.
    /// </summary>
    public class DatabaseInstanceReference : DatabaseReference<OwlInstance>
    {

        public DatabaseInstanceReference(OntologyDatabase database, long id) : base(database, id)
        {
        }

        public DatabaseInstanceReference(OntologyDatabase database, string uri) : base(database, uri)
        {
        }

        public override OwlInstance Resolve()
        {
            // An id of zero or below counts as unset and falls back to the URI lookup.
            if (this.id > 0)
                return this.database.SelectInstanceById(this.id);
            else
                return this.database.SelectInstance(this.uri);
        }

        public override string ToString()
        {
            // The text shows the URI only.
            return "DatabaseReference - Instance - " + uri;
        }

    }

}
