/*
 * Converts text to Base64 through its UTF-8 bytes and back; malformed Base64 makes
 * Convert.FromBase64String throw.
 */
using System;
using System.Text;

namespace Tools
{
    /// <summary>字符串（UTF-8）与 Base64 互转</summary>
    public static class Base64
    {
        public static string StringToBase64(string str) => Convert.ToBase64String(Encoding.UTF8.GetBytes(str));

        public static string Base64ToString(string base64) => Encoding.UTF8.GetString(Convert.FromBase64String(base64));
    }
}
