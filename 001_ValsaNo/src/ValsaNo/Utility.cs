/*
 * Base64-encodes the UTF-8 bytes of a string, and treats null as an empty string.
 */
using System;
using System.Text;

namespace ValsaNo
{
    public static class Utility
    {
        public static string Base64Encode(string plainText)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(plainText ?? string.Empty));
        }
    }
}
