using System;

namespace Tools
{
    /// <summary>
    /// Seconds since 1970-01-01 UTC, as the OTT servers exchange them.
    /// </summary>
    public static class UnixTime
    {
        private static readonly DateTime g_Origin = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static DateTime ConvertFromUnixTimestamp(double seconds)
        {
            return g_Origin.AddSeconds(seconds);
        }

        public static string ConvertToUnixTimestampS(DateTime utc)
        {
            return ((long)Math.Floor(((utc.Kind == DateTimeKind.Local ? utc.ToUniversalTime() : utc) - g_Origin).TotalSeconds)).ToString();
        }
    }
}
