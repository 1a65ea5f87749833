using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using BaseTypes;
using EPG;
using EPG.Data;
using NoPCLImp;
using Xunit;

namespace Tests.Lists
{
	public class GuideTests
	{
		const string M3U = "#EXTM3U url-tvg=\"http://127.0.0.1/guide.xml\"\n" +
			"#EXTINF:-1 tvg-id=\"one.id\",One\nhttp://127.0.0.1/1.ts\n" +
			"#EXTINF:-1,Second Channel\nhttp://127.0.0.1/2.ts\n";

		static string DataDir([System.Runtime.CompilerServices.CallerFilePath] string src = "") { return Path.Combine(Path.GetDirectoryName(src), "Data"); }

		static string T(DateTime t) { return t.ToString("yyyyMMddHHmmss") + " +0000"; }

		/// <summary>XMLTV: channel "one.id" (by tvg-id) and "Second Channel" (by name), three programmes from start, one hour each.</summary>
		static string Xmltv(DateTime start)
		{
			var sb = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<tv>\n" +
				"<channel id=\"one.id\"><display-name>Channel 1</display-name></channel>\n" +
				"<channel id=\"x2\"><display-name>Second Channel</display-name></channel>\n");
			foreach (var ch in new[] { "one.id", "x2" })
				for (int i = 0; i < 3; i++)
					sb.Append("<programme start=\"").Append(T(start.AddHours(i))).Append("\" stop=\"").Append(T(start.AddHours(i + 1)))
						.Append("\" channel=\"").Append(ch).Append("\"><title lang=\"en\">").Append(ch).Append(" show ").Append(i)
						.Append("</title><desc lang=\"en\">About ").Append(i).Append("</desc></programme>\n");
			return sb.Append("</tv>\n").ToString();
		}

		/// <summary>The channel base of the M3U source and a fresh guide, as the start makes them.</summary>
		static global::Providers.IptvProvider Setup(ListsEnv env)
		{
			var prov = ListsEnv.NewIptvSource("http://127.0.0.1/g.m3u");
			string err = null;
			Assert.True(prov.ImportFile(new PclFileImp(env.WriteFile("g.m3u", M3U)), ref err));
			EpgInstance.Init(null, false);
			EpgInstance.MainStorage.ResetBase(null);
			return prov;
		}

		/// <summary>As GuideDownloaderTask.OnDownloaded: read the file, then pair and store.</summary>
		static int ImportGuide(global::Providers.IptvProvider prov, string path)
		{
			var alias = prov.m_XmlTvLinks[0].GetAlias();
			string error = null;
			var res = Import.ReadEpgFile(new PclFileImp(path), null, prov.m_XmlTvLinks[0].Url, null, ref error,
				new EpgImportParams { m_Alias = alias, _ProviderOrNull = prov, m_Url = prov.m_XmlTvLinks[0].Url });
			Assert.NotNull(res);
			EpgInstance.PreImportAndInportItems(res, alias.ID, alias, prov, false);
			return res.Count;
		}

		static Channel Ch(ListsEnv env, string caption) { return env.List.GetAllChannels().Single(c => c.m_Caption == caption); }

		[Fact]
		public void XmltvGuideAnswersNowNextAndByTime()
		{
			using var env = new ListsEnv();
			var prov = Setup(env);
			var start = DateTime.UtcNow.AddMinutes(-30);
			start = new DateTime(start.Year, start.Month, start.Day, start.Hour, start.Minute, 0, DateTimeKind.Utc);
			Assert.Equal(2, ImportGuide(prov, env.WriteFile("guide.xml", Xmltv(start))));

			var st = EpgInstance.MainStorage;
			foreach (var (caption, id) in new[] { ("One", "one.id"), ("Second Channel", "x2") })
			{
				var ch = Ch(env, caption);
				st.GetCurrentAndNextEvents(st.FindGlobal(ch.m_ID), DateTime.UtcNow, out var cur, out var next, out var after);
				Assert.Equal(id + " show 0", cur.GetDefaultCaption(st.MainBaseDefaultLanguage));
				Assert.Equal(id + " show 1", next.GetDefaultCaption(st.MainBaseDefaultLanguage));
				Assert.Equal(id + " show 2", after.GetDefaultCaption(st.MainBaseDefaultLanguage));
				Assert.Equal(start.AddHours(1), next.UtcTimeAsDT);
				Assert.True(st.GetCurrentStateOfChannel(ch.m_ID, out string text, out int progress, false, true));
				Assert.Equal(id + " show 0 - About 0", text);
				Assert.InRange(progress, 40, 60);
			}
			// by time: the event running then, none after the guide ends
			var one = Ch(env, "One");
			var rec = EpgInstance.GetEpgItemForRecord(one.m_ID, start.AddMinutes(150));
			Assert.Equal("one.id show 2", rec.Caption);
			Assert.Equal(TimeSpan.FromHours(1), rec.Duration);
			Assert.Null(EpgInstance.GetEpgItemForRecord(one.m_ID, start.AddHours(4)));
		}

		[Fact]
		public void GuideIsSavedAndReadBackWithTheChannelShift()
		{
			using var env = new ListsEnv();
			var prov = Setup(env);
			var start = new DateTime(2031, 3, 1, 10, 0, 0, DateTimeKind.Utc);
			var two = Ch(env, "Second Channel");
			two.m_EpgShift = TimeSpan.FromHours(1);
			ImportGuide(prov, env.WriteFile("guide.xml", Xmltv(start)));
			Assert.True(EpgInstance.MainStorage.IsNeedSave());
			EpgInstance.Done();

			EpgInstance.Init(null, false);
			var st = EpgInstance.MainStorage;
			var ev = st.FindGlobal(two.m_ID).unsafeGetCurrentEventByChannelTime(start.AddMinutes(70));
			Assert.Equal("x2 show 0", ev.GetDefaultCaption(st.MainBaseDefaultLanguage));
			Assert.Equal("About 0", ev.GetDefaultDescription(st.MainBaseDefaultLanguage));
			Assert.Equal("one.id show 1", st.FindGlobal(Ch(env, "One").m_ID).unsafeGetCurrentEventByChannelTime(start.AddMinutes(70)).GetDefaultCaption(st.MainBaseDefaultLanguage));
		}

		/// <summary>A programme of a guide channel no channel takes does not drop the one before it.</summary>
		[Fact]
		public void TheLastProgrammeBeforeAnUnmappedChannelsProgrammeIsKept()
		{
			using var env = new ListsEnv();
			var prov = Setup(env);
			var start = new DateTime(2031, 3, 1, 10, 0, 0, DateTimeKind.Utc);
			var xml = Xmltv(start).Replace("<tv>\n", "<tv>\n<channel id=\"n24\"><display-name>N24</display-name></channel>\n")
				.Replace("</tv>", "<programme start=\"" + T(start) + "\" channel=\"n24\"><title>n24 show</title></programme>\n</tv>");
			ImportGuide(prov, env.WriteFile("guide.xml", xml));
			var st = EpgInstance.MainStorage;
			Assert.Equal("x2 show 2", st.FindGlobal(Ch(env, "Second Channel").m_ID).unsafeGetCurrentEventByChannelTime(start.AddMinutes(150)).GetDefaultCaption(st.MainBaseDefaultLanguage));
		}

		[Fact]
		public void PackedXmltvGzAndXzAreRead()
		{
			using var env = new ListsEnv();
			var prov = Setup(env);
			var start = new DateTime(2031, 3, 1, 10, 0, 0, DateTimeKind.Utc);
			string gz = Path.Combine(env.Dir, "guide.gz");
			using (var f = File.Create(gz))
			using (var z = new GZipStream(f, CompressionLevel.Fastest))
			{
				var b = Encoding.UTF8.GetBytes(Xmltv(start));
				z.Write(b, 0, b.Length);
			}
			Assert.Equal(2, ImportGuide(prov, gz));
			var st = EpgInstance.MainStorage;
			Assert.Equal("x2 show 1", st.FindGlobal(Ch(env, "Second Channel").m_ID).unsafeGetCurrentEventByChannelTime(start.AddMinutes(61)).GetDefaultCaption(st.MainBaseDefaultLanguage));

			// Data/guide.xz: Xmltv(2031-03-01 10:00 UTC) packed with xz
			st.ResetBase(null);
			string xz = Path.Combine(env.Dir, "guide.xz");
			File.Copy(Path.Combine(DataDir(), "guide.xz"), xz);
			Assert.Equal(2, ImportGuide(prov, xz));
			Assert.Equal("one.id show 2", st.FindGlobal(Ch(env, "One").m_ID).unsafeGetCurrentEventByChannelTime(start.AddMinutes(179)).GetDefaultCaption(st.MainBaseDefaultLanguage));
		}

		/// <summary>One JTV channel: .ndx (count, then per event: 0, FILETIME of the local start, offset into .pdt) and .pdt (header, then length-prefixed titles).</summary>
		static void AddJtv(ZipArchive zip, string name, DateTime localStart, string[] titles)
		{
			var pdt = new MemoryStream();
			var pw = new BinaryWriter(pdt);
			pw.Write(Encoding.ASCII.GetBytes("JTV 3.x TV Program Data\n\n\n"));
			var ndx = new MemoryStream();
			var nw = new BinaryWriter(ndx);
			nw.Write((ushort)titles.Length);
			for (int i = 0; i < titles.Length; i++)
			{
				nw.Write((ushort)0);
				nw.Write(DateTime.SpecifyKind(localStart.AddMinutes(30 * i), DateTimeKind.Utc).ToFileTimeUtc());
				nw.Write((ushort)pdt.Position);
				byte[] b = Encoding.GetEncoding(1251).GetBytes(titles[i]);
				pw.Write((ushort)b.Length);
				pw.Write(b);
			}
			foreach (var (ext, ms) in new[] { (".ndx", ndx), (".pdt", pdt) })
				using (var e = zip.CreateEntry(name + ext).Open())
					e.Write(ms.ToArray());
		}

		[Fact]
		public void JtvArchiveFillsTheGuideByChannelName()
		{
			using var env = new ListsEnv();
			var prov = Setup(env);
			System.Text.Encoding.RegisterProvider(System.Text.CodePagesEncodingProvider.Instance);
			var start = new DateTime(2031, 3, 1, 10, 0, 0, DateTimeKind.Utc);
			string path = Path.Combine(env.Dir, "jtv.zip");
			using (var zip = ZipFile.Open(path, ZipArchiveMode.Create))
			{
				AddJtv(zip, "Second_Channel", start.ToLocalTime(), new[] { "Новости", "Погода", "Кино" });
				AddJtv(zip, "Unknown_Channel", start.ToLocalTime(), new[] { "x", "y" });
			}
			ImportGuide(prov, path);
			var st = EpgInstance.MainStorage;
			var ec = st.FindGlobal(Ch(env, "Second Channel").m_ID);
			Assert.Equal("Новости", ec.unsafeGetCurrentEventByChannelTime(start.AddMinutes(10)).GetDefaultCaption(st.MainBaseDefaultLanguage));
			Assert.Equal("Погода", ec.unsafeGetEventByOrder(EEventOrder.Next, start.AddMinutes(10)).GetDefaultCaption(st.MainBaseDefaultLanguage));
			Assert.Equal(TimeSpan.FromMinutes(30), ec.unsafeGetCurrentEventByChannelTime(start.AddMinutes(10)).DurationAsTS);
			// the last title ends at the end of the .pdt
			Assert.Equal("Кино", ec.unsafeGetEventByOrder(EEventOrder.NextAfterNext, start.AddMinutes(10)).GetDefaultCaption(st.MainBaseDefaultLanguage));
			Assert.Null(st.FindGlobal(Ch(env, "One").m_ID));
		}

		[Fact]
		public void UpdatedGuideReplacesTheEventsItCoversAndKeepsTheOthers()
		{
			using var env = new ListsEnv();
			var prov = Setup(env);
			var start = new DateTime(2031, 3, 1, 10, 0, 0, DateTimeKind.Utc);
			ImportGuide(prov, env.WriteFile("guide.xml", Xmltv(start)));
			var st = EpgInstance.MainStorage;
			Assert.Equal(6, st.GetTotalEventsCount());

			// the same guide again changes nothing; a later guide of two hours from 11:30 replaces shows 1 and 2
			ImportGuide(prov, env.WriteFile("guide.xml", Xmltv(start)));
			Assert.Equal(6, st.GetTotalEventsCount());
			ImportGuide(prov, env.WriteFile("guide.xml", Xmltv(start.AddMinutes(90)).Replace(" show ", " new ")));
			var ec = st.FindGlobal(Ch(env, "One").m_ID);
			Assert.Equal(new[] { "one.id show 0", "one.id new 0", "one.id new 1", "one.id new 2" },
				ec.Events.Events.Select(e => e.GetDefaultCaption(st.MainBaseDefaultLanguage)));
		}

		[Fact]
		public void ProgrammesWithoutStopLastUntilTheNextOne()
		{
			using var env = new ListsEnv();
			var prov = Setup(env);
			var start = new DateTime(2031, 3, 1, 10, 0, 0, DateTimeKind.Utc);
			// no stop times, and the zone as +0300 local time
			string xml = System.Text.RegularExpressions.Regex.Replace(Xmltv(start), " stop=\"[^\"]*\"", "")
				.Replace(T(start.AddHours(1)), start.AddHours(4).ToString("yyyyMMddHHmmss") + " +0300");
			ImportGuide(prov, env.WriteFile("guide.xml", xml));
			var st = EpgInstance.MainStorage;
			var ev = st.FindGlobal(Ch(env, "One").m_ID).Events.Events;
			Assert.Equal(new[] { 3600, 3600, 12 * 3600 }, ev.Select(e => e.DurationSec));
			Assert.Equal(start.AddHours(1), ev[1].UtcTimeAsDT);
		}

		[Fact]
		public void UtcTimesWrittenWestOfUtcReadBackAsTheSameInstants()
		{
			using var env = new ListsEnv();
			var prov = Setup(env);
			var start = new DateTime(2031, 7, 1, 10, 0, 0, DateTimeKind.Utc);
			string tz = Environment.GetEnvironmentVariable("TZ");
			Environment.SetEnvironmentVariable("TZ", "America/New_York");
			TimeZoneInfo.ClearCachedData();
			string xml;
			try
			{
				// the first show's start and stop written by the XMLTV time writer (New York in summer time, UTC-4)
				xml = Xmltv(start).Replace(T(start), EpgStrings.XmltTV_DateTime2StringUtc(start))
					.Replace(T(start.AddHours(1)), EpgStrings.XmltTV_DateTime2StringUtc(start.AddHours(1)));
			}
			finally
			{
				Environment.SetEnvironmentVariable("TZ", tz);
				TimeZoneInfo.ClearCachedData();
			}
			ImportGuide(prov, env.WriteFile("guide.xml", xml));
			var ev = EpgInstance.MainStorage.FindGlobal(Ch(env, "One").m_ID).Events.Events;
			Assert.Equal(new[] { start, start.AddHours(1), start.AddHours(2) }, ev.Select(e => e.UtcTimeAsDT));
		}

		[Fact]
		public void ChannelRelatedByHandTakesThatGuideChannelAlsoAfterAListUpdate()
		{
			using var env = new ListsEnv();
			var prov = Setup(env);
			var start = new DateTime(2031, 3, 1, 10, 0, 0, DateTimeKind.Utc);
			string guide = env.WriteFile("guide.xml", Xmltv(start));
			ImportGuide(prov, guide);
			// the channel properties dialog offers the guide's aliases (ChannelEpgRelation)
			var rel = EpgInstance.g_Relations;
			string chosen = rel.GetEpgAliases().Single(a => rel.GetIdForShortAlias(a).PackToString().Contains("one.id"));
			rel.Set3(Ch(env, "Second Channel"), rel.GetIdForShortAlias(chosen), EChangesSourceType.Manual, true);

			// the playlist is read again and the guide comes again
			string err = null;
			Assert.True(prov.ImportFile(new PclFileImp(env.WriteFile("g.m3u", M3U)), ref err));
			ImportGuide(prov, guide);
			var st = EpgInstance.MainStorage;
			var ev = st.FindGlobal(Ch(env, "Second Channel").m_ID).unsafeGetCurrentEventByChannelTime(start.AddMinutes(5));
			Assert.Equal("one.id show 0", ev.GetDefaultCaption(st.MainBaseDefaultLanguage));
		}
}
}
