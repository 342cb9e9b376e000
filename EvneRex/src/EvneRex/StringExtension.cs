/*
 * Hashes the string's UTF-8 bytes with MD5 and returns the 16-byte digest as 32 lowercase hex
 * characters with the dashes removed.
 */
using System;
using System.Text;

using System.Security.Cryptography;
using Java.Lang;

namespace EvneRex
{
    public static class StringExtension
    {
        public static string ConvertToMD5(this string str)
        {
            byte[] buffer = new System.Text.UTF8Encoding().GetBytes(str);
            var md5 = (HashAlgorithm)CryptoConfig.CreateFromName("MD5");

            return BitConverter.ToString(md5.ComputeHash(buffer)).Replace("-", string.Empty).ToLower();
        }
    }
}
