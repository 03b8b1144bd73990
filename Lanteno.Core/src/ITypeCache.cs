/*
 * Contract for a cache that stores, removes and fetches values by string id.
 */
namespace Lanteno.Core
{
    public interface ITypeCache<T>
    {
        void Add(string refId, T toAdd);
        void Remove(string refId);
        T Get(string refId);
    }
}
