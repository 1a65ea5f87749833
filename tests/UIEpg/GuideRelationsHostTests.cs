using System.Text;
using Xunit;

namespace Tests.UIEpg
{
	/// <summary>
	/// The relations page of an IPTV source (job 88) in the running program: a playlist whose
	/// channel names differ slightly from those of its XMLTV guide, served on this machine.
	/// </summary>
	public class GuideRelationsHostTests
	{
		[Fact]
		public void RelationsPageCommandsSetTheGuideChannelsAndTheGuideFollowsAfterARestart()
		{
			var start = DateTime.UtcNow.AddHours(-1);
			start = new DateTime(start.Year, start.Month, start.Day, start.Hour, 0, 0, DateTimeKind.Utc);
			string T(DateTime t) => t.ToString("yyyyMMddHHmmss") + " +0000";
			var xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<tv>\n");
			var guide = new[] { ("sport.one", "Sport 1"), ("music.box", "Music Box"), ("kids", "Kids") };
			foreach (var (id, name) in guide)
				xml.Append($"<channel id=\"{id}\"><display-name>{name}</display-name></channel>\n");
			foreach (var (id, name) in guide)
				for (int i = 0; i < 3; i++)
					xml.Append($"<programme start=\"{T(start.AddHours(i))}\" stop=\"{T(start.AddHours(i + 1))}\" channel=\"{id}\"><title lang=\"en\">{name} show {i}</title></programme>\n");
			using var server = new ServedFolder("guide.xml", xml.Append("</tv>\n").ToString());
			string root = server.Root + "/";
			int Served() { lock (server.Requests) return server.Requests.Count; }
			var data = Path.Combine(Path.GetTempPath(), "relations-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(data);
			var m3u = data + "-list.m3u";
			File.WriteAllText(m3u, $"#EXTM3U url-tvg=\"{root}guide.xml\"\n#EXTINF:-1,Sport 1 HD\nhttp://127.0.0.1:9/1.ts\n" +
				"#EXTINF:-1,Music-Box\nhttp://127.0.0.1:9/2.ts\n#EXTINF:-1,Kids TV\nhttp://127.0.0.1:9/3.ts\n");
			try
			{
				// the playlist is taken as a source: its guide is read (no channel matches it by name yet)
				var epg = Path.Combine(data, "EPG");
				var (exitCode, output, s) = GuideHostTests.RunHost(data, m3u, null,
					("Up", null), ("Enter", x => x.Contains("left side: IPTV_Properties")),
					("click #Button_OK", _ => Directory.Exists(epg) && Directory.GetFiles(epg, "Epg-*.dat").Length > 0));
				Assert.True(exitCode == 0, output);

				// Settings → the source → Relations: the commands
				int before = 0;
				(exitCode, output, s) = GuideHostTests.RunHost(data, null, null,
					("click #Settings", x => x.Contains("#CustomM3uList")), ("click #CustomM3uList", x => x.Contains("#Relations channels with guide channels")),
					("click #Relations channels with guide channels", x => x.Contains("#Strict auto set")),
					("click #Strict auto set", x => x.Contains("Music-Box  guide::music.box::Music Box")),
					("click #Relation reset", x => !x.Contains("guide::")),
					("click #Not strict auto set", x => x.Contains("Kids TV  guide::kids::Kids")),
					// the guide is read again for the new relations
					("F11", _ => { before = Served(); return true; }), ("F11", _ => Served() > before),
					("click #Time offset table", x => x.Contains("Kids TV  0:00")),
					("click #Offset for all", null),
					("click #Relations table", x => x.Contains("Kids TV  guide::kids::Kids")));
				Assert.True(exitCode == 0, output);
				Assert.DoesNotContain("UI thread:", output);
				Assert.Contains("Sport 1 HD  00", s[2]);
				Assert.Contains("Sport 1 HD  00", s[3]);
				Assert.Contains("Sport 1 HD  \n", s[4].Replace("\r", ""));
				Assert.Contains("Sport 1 HD  guide::sport.one::Sport 1", s[5]);
				Assert.Contains("#Offset for all", s[8]);
				Assert.Contains("Music-Box  0:00", s[9]);

				// after a restart the first channel plays with the events of its guide channel
				if (NoPCL.API.Owner == null)
					NoPCLImp.NoPLCImpementation.Init(null);
				var ini = new Tools.NetIniFile(new NoPCLImp.PclFileImp(Path.Combine(data, "ProgTV.ini")), true, null);
				ini.WriteInt("Controls", "SetLastChannelOnStart", 3);
				ini.WriteString("Tooltips", "Disabled", "c");
				(exitCode, output, s) = GuideHostTests.RunHost(data, null, null,
					("Enter", x => x.Contains("- Sport 1 HD")), ("Enter", x => x.Contains("Sport 1 show 1")));
				Assert.True(exitCode == 0, output);
				Assert.Contains("CaptionLabel: Sport 1 HD", s[1]);
				Assert.Contains("Sport 1 show 1", s[1]);
			}
			finally
			{
				try { Directory.Delete(data, true); File.Delete(m3u); } catch { }
			}
		}
	}
}
