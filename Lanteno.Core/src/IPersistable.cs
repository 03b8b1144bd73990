/*
 * Contracts for a stored object's ID and Modified flag, and for a Cancel flag.
 */
#region using statements


#endregion

namespace Lanteno.Core
{
    public interface IPersistable
    {
        long ID { get; set; }
        bool Modified { get; set; }
    }

    public interface IAbortable
    {
        bool Cancel { get; set; }
    }
}
