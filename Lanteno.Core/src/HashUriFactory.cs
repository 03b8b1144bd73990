/*
 * Turns a string into an identifier: a single MD5 instance, created once, hashes the UTF-8 bytes,
 * and the 16-byte digest is written as uppercase hex after "ID", 34 characters in all.
 */
using System.Text;
using System.Security.Cryptography;
namespace Lanteno.Core
{
    public class HashUriFactory : UriFactory<string>
    {
        private static MD5CryptoServiceProvider md5;

        static HashUriFactory()
        {
            md5 = new MD5CryptoServiceProvider();
        }

        public override string GetUri(string from)
        {
            StringBuilder sb = new StringBuilder();
            byte[] bytes = Encoding.UTF8.GetBytes(from);
            byte[] hash = md5.ComputeHash(bytes);
            for (int i = 0; i < hash.Length; i++)
                sb.Append(hash[i].ToString("X2"));
            return "ID" + sb.ToString();
        }
    }
}
