/*
 * A string-keyed cache of instances; all of its behaviour comes from OwlTypeCache<T>.
 */
namespace Lanteno.Core {
    public class OwlInstanceCache : OwlTypeCache<OwlInstance> {
    }
}
