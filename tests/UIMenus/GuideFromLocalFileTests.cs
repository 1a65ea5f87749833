using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EPG;
using NoPCLImp;
using Tests.Lists;
using Xunit;

namespace Tests.UIMenus
{
	public class GuideFromLocalFileTests
	{
		static string T(DateTime t) { return t.ToString("yyyyMMddHHmmss") + " +0000"; }

		/// <summary>
		/// A source whose playlist names an XMLTV file on this machine (url-tvg): its update (the
		/// source's Update button, ScanOrUpdate) reads that file in place into the guide.
		/// </summary>
		[Fact]
		public void SourceUpdateReadsItsLocalXmltvFileIntoTheGuide()
		{
			using var env = new ListsEnv();
			var start = DateTime.UtcNow.AddMinutes(-30);
			start = new DateTime(start.Year, start.Month, start.Day, start.Hour, start.Minute, 0, DateTimeKind.Utc);
			var xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<tv>\n<channel id=\"one.id\"><display-name>One</display-name></channel>\n");
			for (int i = 0; i < 2; i++)
				xml.Append($"<programme start=\"{T(start.AddHours(i))}\" stop=\"{T(start.AddHours(i + 1))}\" channel=\"one.id\"><title lang=\"en\">show {i}</title></programme>\n");
			string guide = env.WriteFile("guide.xml", xml.Append("</tv>\n").ToString());
			var prov = ListsEnv.NewIptvSource("http://127.0.0.1/g.m3u");
			string err = null;
			Assert.True(prov.ImportFile(new PclFileImp(env.WriteFile("g.m3u",
				"#EXTM3U url-tvg=\"" + guide + "\"\n#EXTINF:-1 tvg-id=\"one.id\",One\nhttp://127.0.0.1/1.ts\n")), ref err));
			EpgInstance.Init(null, false);
			EpgInstance.MainStorage.ResetBase(null);

			var tasks = new List<ExchangeHub.Task>();
			Assert.True(prov.ScanOrUpdate(null, tasks, false));
			var task = tasks.OfType<ExchangeHub.GuideDownloaderTask>().Single();
			Assert.Equal(ExchangeHub.Task.EResult.Success, task.Run(new List<ExchangeHub.Task>(), ref err));

			var st = EpgInstance.MainStorage;
			var ch = env.List.GetAllChannels().Single(c => c.m_Caption == "One");
			st.GetCurrentAndNextEvents(st.FindGlobal(ch.m_ID), DateTime.UtcNow, out var cur, out var next, out _);
			Assert.Equal("show 0", cur.GetDefaultCaption(st.MainBaseDefaultLanguage));
			Assert.Equal("show 1", next.GetDefaultCaption(st.MainBaseDefaultLanguage));
		}
	}
}
