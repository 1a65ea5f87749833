using System.Text;
using Xunit;

namespace Tests.UIEpg
{
	/// <summary>
	/// The relations page of an IPTV source in the running program: a playlist whose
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
			// the playlist is taken as a source: its guide is read (no channel matches it by name yet)
			var (data, m3u, output) = ImportedList.Import($"#EXTM3U url-tvg=\"{root}guide.xml\"\n#EXTINF:-1,Sport 1 HD\nhttp://127.0.0.1:9/1.ts\n" +
				"#EXTINF:-1,Music-Box\nhttp://127.0.0.1:9/2.ts\n#EXTINF:-1,Kids TV\nhttp://127.0.0.1:9/3.ts\n",
				read: d => File.Exists(Path.Combine(d, "EPG", "EpgAliases.txt")) && File.ReadAllText(Path.Combine(d, "EPG", "EpgAliases.txt")).Contains("guide::"));
			// the events of a guide channel, once stored for the channel related to it
			bool Stored(string text)
			{
				try { return Directory.GetFiles(Path.Combine(data, "EPG"), "Epg-*.dat").Any(f => File.ReadAllText(f).Contains(text)); }
				catch (IOException) { return false; }
			}
			try
			{
				// from the channel list at the start back to the main menu → Settings → the source → Relations: the commands
				using (var h = new HostSession(data))
				{
					h.WaitFor("#ChannelList_LastImported");
					h.Send("click <TopButtonBackButton>", x => x.Contains("#Settings"), "F11");
					h.Send("click #Settings", x => x.Contains("#CustomM3uList"), "F11");
					h.Send("click #CustomM3uList", x => x.Contains("#Relations channels with guide channels"), "F11");
					Assert.Contains("Sport 1 HD  00", h.Send("click #Relations channels with guide channels", x => x.Contains("#Strict auto set"), "F11"));
					Assert.Contains("Sport 1 HD  00", h.Send("click #Strict auto set", x => x.Contains("Music-Box  guide::music.box::Music Box"), "F11"));
					Assert.Contains("Sport 1 HD  \n", h.Send("click #Relation reset", x => !x.Contains("guide::"), "F11").Replace("\r", ""));
					Assert.Contains("Sport 1 HD  guide::sport.one::Sport 1", h.Send("click #Not strict auto set", x => x.Contains("Kids TV  guide::kids::Kids"), "F11"));
					// the guide is read again for the new relations
					h.WaitFor(_ => Stored("Sport 1 show"));
					Assert.Contains("#Offset for all", h.Send("click #Time offset table", x => x.Contains("Kids TV  0:00"), "F11"));
					Assert.Contains("Music-Box  0:00", h.Send("click #Offset for all", HostSession.ScreenEnd));
					h.Send("click #Relations table", x => x.Contains("Kids TV  guide::kids::Kids"), "F11");
					Assert.True(h.Quit() == 0, h.Output);
					Assert.DoesNotContain("UI thread:", h.Output);
				}

				// after a restart the first channel plays with the events of its guide channel
				ImportedList.ChannelListsAtStart(data, "c");
				using (var h = new HostSession(data))
				{
					h.WaitFor(HostSession.ScreenEnd);
					h.Send("Enter", "- Sport 1 HD", "F11");
					var playing = h.Send("Enter", x => x.Contains("Sport 1 show 1"), "F11");
					Assert.Contains("CaptionLabel: Sport 1 HD", playing);
					Assert.True(h.Quit() == 0, h.Output);
				}

				// from the channels back to the main menu → Settings → the source → Relations, in the time offset table: its rows
				string OffsetTable(HostSession h)
				{
					h.Send("click <TopButtonBackButton>", x => x.Contains("#ChannelList_LastImported"), "F11");
					h.Send("click <TopButtonBackButton>", x => x.Contains("#Settings"), "F11");
					h.Send("click #Settings", x => x.Contains("#CustomM3uList"), "F11");
					h.Send("click #CustomM3uList", x => x.Contains("#Relations channels with guide channels"), "F11");
					h.Send("click #Relations channels with guide channels", x => x.Contains("#Time offset table"), "F11");
					return h.Send("click #Time offset table", x => x.Contains("#Relations table"), "F11");
				}
				// the channels at the start: the first one's guide offset set to 1:00 in its Properties, then Offset for all gives it to every channel
				using (var h = new HostSession(data))
				{
					h.WaitFor("- Kids TV");
					h.Send("long Enter", x => x.Contains("#Properties"), "F11");
					h.Send("click #Properties", x => x.Contains("#Guide time offset"), "F11");
					h.Send("click #Guide time offset", x => x.Contains("ListItemModel2"), "F11");
					h.SendEach(Enumerable.Repeat("Down", 21).ToArray());
					h.Send("Enter", x => x.Contains("Label: 1:00") && !x.Contains("ListItemModel2"), "F11");
					h.Send("click #Button_OK", x => x.Contains("left side: Menu"), "F11");
					h.Send("Escape", x => x.Contains("- Kids TV"), "F11");
					Assert.Contains("Sport 1 HD  1:00", OffsetTable(h));
					Assert.Contains("Kids TV  1:00", h.Send("click #Offset for all", x => x.Contains("Music-Box  1:00"), "F11"));
					h.QuitClean();
				}
				// kept after a restart
				using (var h = new HostSession(data))
				{
					h.WaitFor("- Kids TV");
					var rows = OffsetTable(h);
					Assert.All(new[] { "Sport 1 HD", "Music-Box", "Kids TV" }, c => Assert.Contains(c + "  1:00", rows));
					h.QuitClean();
				}
			}
			finally
			{
				ImportedList.Delete(data);
			}
		}
	}
}
