using System;
using System.Text;

namespace TELVAREN.Tools
{
    public static class CEncryption
    {
        /// <summary>
        /// Combines the UTF-8 bytes of text with the bytes of key (repeated) by XOR, and returns
        /// them as base64, escaped so that the result can stand in a form field.
        /// </summary>
        public static string Encode(string text, string key)
        {
            byte[] data = Encoding.UTF8.GetBytes(text ?? "");
            byte[] k = Encoding.UTF8.GetBytes(key ?? "");
            for (int i = 0; i < data.Length && k.Length > 0; i++)
            {
                data[i] ^= k[i % k.Length];
            }
            return Uri.EscapeDataString(Convert.ToBase64String(data));
        }
    }
}
