using System.Globalization;

namespace Tools
{
    /// <summary>
    /// Culture-independent conversions for names and values of config files and protocols.
    /// </summary>
    public static class CfgString
    {
        public static string ToLower(string s)
        {
            return s == null ? null : s.ToLowerInvariant();
        }

        public static string ToUpper(string s)
        {
            return s == null ? null : s.ToUpperInvariant();
        }

        public static double ToDouble(string s)
        {
            return MyStrings.SafeToDouble1(s);
        }
    }
}
