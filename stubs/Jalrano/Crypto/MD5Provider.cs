// Stand-in for the Jalrano framework: MD5 digests through System.Security.Cryptography.
using System;
using System.Security.Cryptography;
using System.Text;

namespace Jalrano.Crypto
{
    public class MD5Provider
    {
        public static MD5Provider Instance { get; } = new MD5Provider();

        /// <summary>
        /// The 32-digit hex MD5 of the UTF-8 text, in lower case when lowerCase is true.
        /// </summary>
        public string MD5Hash(string input, bool lowerCase)
        {
            string hex = Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(input)));
            return lowerCase ? hex.ToLowerInvariant() : hex;
        }
    }
}
