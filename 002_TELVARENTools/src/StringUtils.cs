namespace TELVAREN.Tools
{
    public static class StringUtils
    {
        /// <summary>
        /// Makes a text safe to send as one field: null becomes empty, line breaks and tabs become
        /// spaces, and the ends are trimmed.
        /// </summary>
        public static string CleanString(string s)
        {
            if (s == null) return "";
            return s.Replace("\r", " ").Replace("\n", " ").Replace("\t", " ").Trim();
        }
    }
}
