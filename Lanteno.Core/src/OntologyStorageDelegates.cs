#region using statements

using System.Data.SqlClient;

#endregion

namespace Lanteno.Core
{
    /// <summary>
    /// Handler signatures for storage events: I/O completion, unresolved references and saving.
    /// </summary>
    public delegate void OntologyStorageIOOperationCompleteHandler(object sender, OntologyStorageIOOperationCompleteEventArgs e);

    public delegate void OntologyStorageUnresolvedOperationHandler(object sender, OntologyStorageUnresolvedOperationEventArgs e);

    public delegate void OntologyStorageSavingOperationHandler(object sender, OntologyStorageSavingOperationEventArgs e);
}
