using System;
using System.Text;

namespace ComponentLayer
{
    public static class StringHelper
    {
        /// <summary>
        /// Reads base64 text back into the UTF-8 text it encodes.
        /// </summary>
        public static string DecodeFrom64(string encoded)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(encoded));
        }
    }
}
