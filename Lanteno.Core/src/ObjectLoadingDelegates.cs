/*
 * Signature for handlers of object loading events, receiving ObjectLoadingEventArgs.
 */
#region using statements


#endregion

namespace Lanteno.Core
{
    public delegate void ObjectLoadingHandler(object sender, ObjectLoadingEventArgs e);
}
