/*
 * Signature for handlers of export status events, receiving ExportStatusEventArgs.
 */
namespace Lanteno.Core
{
    public delegate void ExportStatusHandler(object sender, ExportStatusEventArgs e);
}
