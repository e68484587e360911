/*
 * Hashes a string with MD5 and returns the digest as hexadecimal text, encoding the input as UTF-8
 * first.
 */
using System;
using System.Text;
using Lordario.Common;

namespace Lordario.Common
{
    internal static class MD5
    {
        private static String Calculate(String Input, System.Text.Encoding UseEncoding)
        {
            var MD5Object = new System.Security.Cryptography.MD5CryptoServiceProvider();
            var InputAsByteArray = UseEncoding.GetBytes(Input);
            InputAsByteArray = MD5Object.ComputeHash(InputAsByteArray);
            // BitConverter yields uppercase byte pairs joined by dashes; stripping the dashes
            // leaves 32 hex characters for the 16-byte digest.
            return BitConverter.ToString(InputAsByteArray).Replace("-", "");
        }
      
        public static String Calculate(String Input)
        {
            return Calculate(Input, System.Text.Encoding.UTF8);
        }
    }
}
