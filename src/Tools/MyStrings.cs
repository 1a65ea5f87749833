using System;
using System.Globalization;
using System.Text;

namespace Tools
{
    /// <summary>
    /// Tolerant string conversions: numbers read from ini files, network answers and engine text
    /// give 0 instead of an exception when they are empty or malformed.
    /// </summary>
    public static class MyStrings
    {
        // Reads an optional sign and the digits at the start of the text, like atoi.
        private static long LeadingInteger(string s)
        {
            if (string.IsNullOrEmpty(s))
                return 0;
            s = s.Trim();
            long v;
            if (long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v))
                return v;
            int i = 0;
            bool neg = false;
            if (i < s.Length && (s[i] == '-' || s[i] == '+'))
                neg = s[i++] == '-';
            long r = 0;
            for (; i < s.Length && s[i] >= '0' && s[i] <= '9'; i++)
                r = unchecked(r * 10 + (s[i] - '0'));
            return neg ? -r : r;
        }

        public static int SafeToInt(this string s)
        {
            return unchecked((int)LeadingInteger(s));
        }

        public static ushort SafeToUInt16(string s)
        {
            return unchecked((ushort)LeadingInteger(s));
        }

        public static uint SafeToUInt32(string s)
        {
            return unchecked((uint)LeadingInteger(s));
        }

        /// <summary>
        /// Reads a number written with a point or a comma as decimal separator.
        /// </summary>
        public static double SafeToDouble1(string s)
        {
            if (string.IsNullOrEmpty(s))
                return 0;
            double v;
            return double.TryParse(s.Trim().Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0;
        }

        public static double SafeToDoubleWithPoint(string s)
        {
            return SafeToDouble1(s);
        }

        /// <summary>
        /// The value multiplied by 10^digits and rounded, for example ("55.75", 4) gives 557500.
        /// </summary>
        public static double SafeToDouble2(string s, int digits)
        {
            return Math.Round(SafeToDouble1(s) * Math.Pow(10, digits));
        }

        /// <summary>
        /// Some servers send text fields as base64. The first non-empty value decides, through
        /// state (0 unknown, 1 base64, -1 plain), how the following values of the answer are read.
        /// </summary>
        public static string GetBase64OfString(string s, ref int state)
        {
            if (string.IsNullOrEmpty(s) || state < 0)
                return s;
            try
            {
                string r = new UTF8Encoding(false, true).GetString(Convert.FromBase64String(s.Trim()));
                state = 1;
                return r;
            }
            catch
            {
                if (state == 0)
                    state = -1;
                return s;
            }
        }

        public static string MyInt64SizeToStringSize(long size)
        {
            string[] units = { "B", "KB", "MB", "GB", "TB" };
            double v = size;
            int u = 0;
            while (Math.Abs(v) >= 1024 && u < units.Length - 1)
            {
                v /= 1024;
                u++;
            }
            return u == 0 ? size.ToString() + " " + units[0] : v.ToString("0.##") + " " + units[u];
        }

        /// <summary>
        /// A traffic speed given in bytes per second.
        /// </summary>
        public static string MyInt64SizeToStringSpeed(long bytesPerSecond)
        {
            return MyInt64SizeToStringSize(bytesPerSecond) + "/s";
        }

        public static string TimeZoneString(TimeSpan tz)
        {
            return (tz < TimeSpan.Zero ? "UTC-" : "UTC+") + tz.Duration().ToString(@"hh\:mm");
        }

        /// <summary>
        /// Drops a track number at the start of a title, such as "01 - ", "2. " or "03_".
        /// </summary>
        public static string RemoveNumberInStartOfString(string s)
        {
            if (string.IsNullOrEmpty(s))
                return s;
            int i = 0;
            while (i < s.Length && char.IsDigit(s[i]))
                i++;
            if (i == 0 || i == s.Length)
                return s;
            int j = i;
            while (j < s.Length && (s[j] == ' ' || s[j] == '.' || s[j] == '-' || s[j] == '_' || s[j] == ')'))
                j++;
            return j > i && j < s.Length ? s.Substring(j) : s;
        }

        public static string ReplaceTechChars(string s)
        {
            if (string.IsNullOrEmpty(s))
                return s;
            StringBuilder sb = new StringBuilder(s.Length);
            foreach (char c in s)
                sb.Append(char.IsControl(c) ? ' ' : c);
            return sb.ToString();
        }

        public static string LimitWithElipsesOnWordBoundary(string s, int maxLen)
        {
            if (string.IsNullOrEmpty(s) || s.Length <= maxLen)
                return s;
            int cut = s.LastIndexOf(' ', Math.Max(0, maxLen - 1));
            if (cut <= 0)
                cut = maxLen;
            return s.Substring(0, cut).TrimEnd() + "...";
        }

        public static string[] SplitLines(string s)
        {
            if (string.IsNullOrEmpty(s))
                return new string[0];
            return s.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
        }

        public static int SubsMaxLinesLen(string[] lines)
        {
            int m = 0;
            if (lines != null)
                foreach (string l in lines)
                    if (l != null && l.Length > m)
                        m = l.Length;
            return m;
        }

        public static void DetectLeftRightSpaces(string s, out int left, out int right)
        {
            left = right = 0;
            if (string.IsNullOrEmpty(s))
                return;
            while (left < s.Length && s[left] == ' ')
                left++;
            if (left == s.Length)
                return;
            while (right < s.Length && s[s.Length - 1 - right] == ' ')
                right++;
        }
    }
}
