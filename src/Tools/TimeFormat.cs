using System;
using System.Globalization;

namespace Tools
{
    /// <summary>
    /// Time texts of the user interface, in 24-hour or 12-hour form as the option b24HTimeMode2
    /// says.
    /// </summary>
    public static class TimeFormat
    {
        public static bool b24HTimeMode2 = IsDefault24Mode();

        /// <summary>
        /// True when the current culture writes times with a 24-hour clock.
        /// </summary>
        public static bool IsDefault24Mode()
        {
            return CultureInfo.CurrentCulture.DateTimeFormat.ShortTimePattern.Contains("H");
        }

        private static DateTime Local(DateTime utc)
        {
            return utc.Kind == DateTimeKind.Local ? utc : DateTime.SpecifyKind(utc, DateTimeKind.Utc).ToLocalTime();
        }

        public static string ShortTimeStringUtc(DateTime utc)
        {
            return Local(utc).ToString(b24HTimeMode2 ? "H:mm" : "h:mm tt", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Like ShortTimeStringUtc, but always of the same length (leading zero).
        /// </summary>
        public static string ShortTimeStringUtcFixedSize(DateTime utc)
        {
            return Local(utc).ToString(b24HTimeMode2 ? "HH:mm" : "hh:mm tt", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Local time with seconds.
        /// </summary>
        public static string ShortTimeStringUtc3(DateTime utc)
        {
            return Local(utc).ToString(b24HTimeMode2 ? "H:mm:ss" : "h:mm:ss tt", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A time of day (or a span) with seconds, in the chosen clock form.
        /// </summary>
        public static string LongTimeStringLocal(TimeSpan t)
        {
            if (b24HTimeMode2 || t < TimeSpan.Zero || t >= TimeSpan.FromDays(1))
                return LongTimeStringLocal24(t);
            return DateTime.Today.Add(t).ToString("h:mm:ss tt", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A span as hours:minutes:seconds; the hours are not limited to a day.
        /// </summary>
        public static string LongTimeStringLocal24(TimeSpan t)
        {
            string sign = t < TimeSpan.Zero ? "-" : "";
            t = t.Duration();
            return string.Format("{0}{1}:{2:d2}:{3:d2}", sign, (int)t.TotalHours, t.Minutes, t.Seconds);
        }

        /// <summary>
        /// Minutes:seconds below one hour, else hours:minutes:seconds.
        /// </summary>
        public static string FlexTimeStringLocal(TimeSpan t)
        {
            return t.Duration() < TimeSpan.FromHours(1) ? DurationStringMinAndSeconds(t) : LongTimeStringLocal24(t);
        }

        public static string DurationStringMinAndSeconds(TimeSpan t)
        {
            string sign = t < TimeSpan.Zero ? "-" : "";
            t = t.Duration();
            return string.Format("{0}{1:d2}:{2:d2}", sign, (int)t.TotalMinutes, t.Seconds);
        }

        /// <summary>
        /// A duration as hours:minutes.
        /// </summary>
        public static string Duration2String(TimeSpan t)
        {
            string sign = t < TimeSpan.Zero ? "-" : "";
            t = t.Duration();
            return string.Format("{0}{1}:{2:d2}", sign, (int)t.TotalHours, t.Minutes);
        }

        /// <summary>
        /// A duration as hours:minutes:seconds.
        /// </summary>
        public static string Duration2String3(TimeSpan t)
        {
            return LongTimeStringLocal24(t);
        }
    }
}
