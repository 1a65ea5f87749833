using System;
using BaseTypes;

namespace Providers.IPTV
{
	/// <summary>
	/// Makes the archive (catch-up) URL of a channel's live URL for a start time, by the archive
	/// kind of its source.
	/// </summary>
	public static class CatchupUrlGenerator
	{
		private static long Unix(DateTime utc)
		{
			return (long)(DateTime.SpecifyKind(utc, DateTimeKind.Utc) - DateTime.UnixEpoch).TotalSeconds;
		}

		private static string AddQuery(string url, string q)
		{
			return url + (url.Contains("?") ? "&" : "?") + q;
		}

		public static string Gen(string url, Channel ch, ECatchupType type, DateTime utcStart, TimeSpan? duration)
		{
			if (string.IsNullOrEmpty(url) || utcStart == DateTime.MinValue)
				return url;
			long start = Unix(utcStart);
			long dur = (long)(duration ?? (DateTime.UtcNow - utcStart)).TotalSeconds;
			if (dur <= 0)
				dur = 3600;
			string source = ch?.Network?.m_CatchupSource;
			if (!string.IsNullOrEmpty(source) && type != ECatchupType.XtreamCodes)
				return FromSource(source.Contains("://") ? source : url + source, utcStart, start, dur);
			switch (type)
			{
				case ECatchupType.Shift:
				case ECatchupType.Siptv_TvClub:
					return AddQuery(url, string.Format("utc={0}&lutc={1}", start, Unix(DateTime.UtcNow)));
				case ECatchupType.Planeta_tc:
					return AddQuery(url, "timeshift=" + start);
				case ECatchupType.Flussonic:
				{
					int i = url.LastIndexOf('/');
					if (i < 0)
						return url;
					string name = url.Substring(i + 1);
					string ext = name.EndsWith(".ts", StringComparison.OrdinalIgnoreCase) ? ".ts" : ".m3u8";
					int q = name.IndexOf('?');
					string query = q >= 0 ? name.Substring(q) : "";
					string baseName = name.StartsWith("mono", StringComparison.OrdinalIgnoreCase) ? "mono" : "index";
					return url.Substring(0, i + 1) + string.Format("{0}-{1}-{2}{3}", baseName, start, dur, ext) + query;
				}
				case ECatchupType.Flussonic_TS:
				{
					int i = url.IndexOf("/mpegts", StringComparison.OrdinalIgnoreCase);
					string b = i >= 0 ? url.Substring(0, i) : url.TrimEnd('/');
					return string.Format("{0}/timeshift_abs/{1}.ts", b, start);
				}
				case ECatchupType.XtreamCodes:
				{
					// http://host/live/user/pass/id.ts -> http://host/timeshift/user/pass/minutes/yyyy-MM-dd:HH-mm/id.ts
					int i = url.IndexOf("/live/", StringComparison.OrdinalIgnoreCase);
					if (i < 0)
						return url;
					string[] parts = url.Substring(i + 6).Split('/');
					if (parts.Length < 3)
						return url;
					return string.Format("{0}/timeshift/{1}/{2}/{3}/{4}/{5}", url.Substring(0, i), parts[0], parts[1], Math.Max(1, dur / 60), utcStart.ToString("yyyy-MM-dd:HH-mm"), parts[2]);
				}
			}
			return url;
		}

		/// <summary>
		/// The playlist's catchup-source with its time fields filled: {utc} or ${start} (start),
		/// {lutc}, {now} or ${timestamp} (now), {utcend} or ${end}, {duration}, {offset} (seconds
		/// before now), {Y} {m} {d} {H} {M} {S} (the start's UTC date and time).
		/// </summary>
		static string FromSource(string source, DateTime utcStart, long start, long dur)
		{
			long now = Unix(DateTime.UtcNow);
			var sb = new System.Text.StringBuilder(source.Replace("${", "{"));
			sb.Replace("{utc}", start.ToString()).Replace("{start}", start.ToString())
				.Replace("{lutc}", now.ToString()).Replace("{now}", now.ToString()).Replace("{timestamp}", now.ToString())
				.Replace("{utcend}", (start + dur).ToString()).Replace("{end}", (start + dur).ToString())
				.Replace("{duration}", dur.ToString()).Replace("{offset}", (now - start).ToString())
				.Replace("{Y}", utcStart.ToString("yyyy")).Replace("{m}", utcStart.ToString("MM")).Replace("{d}", utcStart.ToString("dd"))
				.Replace("{H}", utcStart.ToString("HH")).Replace("{M}", utcStart.ToString("mm")).Replace("{S}", utcStart.ToString("ss"));
			return sb.ToString();
		}
	}
}
