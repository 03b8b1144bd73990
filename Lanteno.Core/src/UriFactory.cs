/*
 * Base for URI producers, with a lazily created HashUriFactory as Default; because that static
 * belongs to a generic class, each closed UriFactory<T> keeps its own instance.
 */
namespace Lanteno.Core
{
    public abstract class UriFactory<T> : IUriProvider<T>
    {
        private static UriFactory<string> instance;
        public static UriFactory<string> Default
        {
            get
            {
                if (instance == null)
                    instance = new HashUriFactory();
                return instance;
            }
        }

        public abstract string GetUri(T from);
    }
}
