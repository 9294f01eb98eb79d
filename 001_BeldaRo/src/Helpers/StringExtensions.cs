/*
 * Lowercases a string and then capitalizes its first letter, so "hELLO wORLD" becomes "Hello
 * world". Null, empty and one-character strings come back unchanged.
 */
using System;

namespace BeldaRo.Helpers
{
    public static class StringExtensions
    {
        public static string ToCamelCase(this string str)
        {
            if (!string.IsNullOrEmpty(str) && str.Length > 1)
            {
                str = str.ToLower();

                return Char.ToUpperInvariant(str[0]) + str.Substring(1);
            }

            return str;
        }
    }
}
