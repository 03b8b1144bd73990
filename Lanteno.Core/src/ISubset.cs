/*
 * A tree node: an upward parent reference plus a collection of child references.
 */
namespace Lanteno.Core
{
    public interface ISubset<T> : IReferenceable
        where T : ISubset<T>
    {
        IReference<T> Parent { get; set; }
        ISubsetCollection<T> Submembers { get; }
    }

}
