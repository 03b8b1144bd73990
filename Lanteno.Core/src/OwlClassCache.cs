/*
 * A string-keyed cache of classes; all of its behaviour comes from OwlTypeCache<T>.
 */
namespace Lanteno.Core {
    public class OwlClassCache : OwlTypeCache<OwlClass> {
    }
}
