/*
 * Child-reference collection for tree nodes: enumerable references with Add and Remove.
 */
namespace Lanteno.Core
{
    using System.Collections.Generic;

    public interface ISubsetCollection<T> : IEnumerable<IReference<T>> 
        where T : ISubset<T>
    {
        void Add(IReference<T> subMember);
        void Remove(IReference<T> subMember);
    }
}
