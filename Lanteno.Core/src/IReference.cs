/*
 * A reference to a referenceable object that resolves to its target.
 */
namespace Lanteno.Core
{
    public interface IReference<T> : IReferenceable
        where T : IReferenceable
    {
        T Resolve();
    }

}
