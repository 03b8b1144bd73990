/*
 * Holds two static helpers: a hex MD5 digest of a string, and a fallback that swaps null or empty
 * values for a default.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using sk.dordelix.coonda.Application;


namespace sk.dordelix.coonda
{
    public class Functions
    {

        public static string Hash(string Str)
        {
            System.Security.Cryptography.MD5CryptoServiceProvider md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
            System.Text.UTF8Encoding enc = new System.Text.UTF8Encoding();
            byte[] hash = md5.ComputeHash(enc.GetBytes(Str));
            string txt;
            string res = "";
            foreach (byte e in hash)
            {
                txt = String.Format("{0:X}", Convert.ToInt32(e));
                // {0:X} prints bytes below 16 as one digit, e.g. 10 as A, so padding it to 0A
                // keeps the result at 32 characters.
                if (txt.Length == 1) txt = "0" + txt;
                res = res + txt;
            }
            return res;
        }

        /// <summary>
        /// Returns defaultobj when obj is null or prints as an empty string; 0 is kept because "0"
        /// is not empty.
        /// </summary>
        public static object Param(object obj, object defaultobj)
        {
            if (obj == null) return defaultobj;
            if (obj.ToString().CompareTo("") == 0) return defaultobj;
            return obj;
        }
    }
}
