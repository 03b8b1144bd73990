/*
 * Contract for computing a URI string from a value of type T.
 */
namespace Lanteno.Core
{
    public interface IUriProvider<T>
    {
        string GetUri(T from);
    }
}
