using System.Text;
using Xunit;

namespace Tests.UIEpg
{
	/// <summary>
	/// The programme guide in the running program (the Linux host): a playlist whose url-tvg names
	/// an XMLTV guide served on this machine, then the OSD, the guide list, its event actions and
	/// the grid.
	/// </summary>
	public class GuideHostTests
	{
		static string T(DateTime t) => t.ToString("yyyyMMddHHmmss") + " +0000";

		[Fact]
		public void AGuideFromTheUrlTvgOfAPlaylistShowsInTheOsdTheGuideListAndTheGridAndItsEventsOpenInfoMenuAndReminder()
		{
			var start = DateTime.UtcNow.AddMinutes(-30);
			start = new DateTime(start.Year, start.Month, start.Day, start.Hour, start.Minute, 0, DateTimeKind.Utc);
			var xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<tv>\n<channel id=\"one.id\"><display-name>One</display-name></channel>\n");
			for (int i = 0; i < 3; i++)
				xml.Append($"<programme start=\"{T(start.AddHours(i))}\" stop=\"{T(start.AddHours(i + 1))}\" channel=\"one.id\"><title lang=\"en\">show {i}</title><desc lang=\"en\">about show {i}</desc></programme>\n");
			// the guide server
			using var server = new ServedFolder("guide.xml", xml.Append("</tv>\n").ToString());
			var (data, m3u, output) = ImportedList.Make($"#EXTM3U url-tvg=\"{server.Root}/guide.xml\"\n" +
				"#EXTINF:-1 tvg-id=\"one.id\" catchup=\"shift\",One\nhttp://127.0.0.1:9/1.ts\n#EXTINF:-1,Two\nhttp://127.0.0.1:9/2.ts\n", hintsOff: "c",
				read: d => Directory.Exists(Path.Combine(d, "EPG")) && Directory.GetFiles(Path.Combine(d, "EPG"), "Epg-*.dat").Length > 0,
				pageShows: "/guide.xml");
			try
			{
				// the playlist given at the start is taken as a source (OK in its properties): the guide of its url-tvg is read
				Assert.True(server.Asked("GET /guide.xml"), output);
				Assert.Contains(output.Split("==== screen"), x => x.Contains("left side: IPTV_Properties") && x.Contains("/guide.xml"));

				// the next start shows the channel lists (hint on the first digit seen already)
				using (var h = new HostSession(data))
				{
					h.WaitFor(HostSession.ScreenEnd);
					h.Send("Enter", "- One", "F11");
					// One plays; its OSD shows the event now (with its description) and the next ones
					var playing = h.Send("Enter", x => x.Contains("right side: Video2") && x.Contains("show 2"), "F11");
					Assert.Contains("left side: None  right side: Video2", playing);
					foreach (var t in new[] { "CaptionLabel: One", "show 0", "about show 0", "show 1", "show 2" })
						Assert.Contains(t, playing);
					// the guide: the channel list beside the events of One
					var guide = h.Send("Guide", x => x.Contains("right side: EPG_List") && x.Contains("show 2"), "F11");
					Assert.Equal(3, guide.Split('\n').Count(l => l.StartsWith("- ") && l.Contains("(01:00)  show ")));
					// the channel list takes the focus (if it has not), Right gives it to the events
					if (!h.LastScreen.Contains("[focus]"))
						h.Send("Down", HostSession.ScreenEnd);
					h.Send("Right", HostSession.ScreenEnd);
					// OK on the event now: its title and description
					Assert.Contains("CaptionLabel:  show 0 ", h.Send("Enter", x => x.Contains("FocusableCaptionLabel: about show 0"), "F11"));
					h.Send("Escape", x => !x.Contains("FocusableCaptionLabel: about show 0"), "F11");
					// OK on the next (future) event: its short menu
					h.Send("Down", HostSession.ScreenEnd);
					Assert.Contains("#Planned record", h.Send("Enter", x => x.Contains("#Set a reminder"), "F11"));
					// a planned record is refused while unregistered
					h.Send("click #Planned record", x => x.Contains("#Registration_Invalid_or_expired_license"), "F11");
					h.Send("Escape", x => !x.Contains("#Registration_Invalid_or_expired_license"), "F11");
					// a reminder for it: the reminder panel on its channel, OK
					h.Send("Enter", x => x.Contains("#Set a reminder"), "F11");
					Assert.Contains("Label: One", h.Send("click #Set a reminder", x => x.Contains("#Reminder") && x.Contains("Label: One"), "F11"));
					h.Send("Down", HostSession.ScreenEnd);
					Assert.DoesNotContain("#Reminder", h.Send("Enter", x => !x.Contains("#Reminder"), "F11"));
					// the guide menu: style grid with TV; the grid shows the focused event, now, then the next
					h.Send("Menu", x => x.Contains("#EpgGridStyle"), "F11");
					h.Send("click #EpgGridStyle", x => x.Contains("#Epg_Grid+TV"), "F11");
					Assert.Contains("show 0 about show 0", h.Send("click #Epg_Grid+TV", x => x.Contains("right side: EPG_GridLarge") && x.Contains("show 0 about show 0"), "F11"));
					Assert.Contains("show 1 about show 1", h.Send("Right", x => x.Contains("show 1 about show 1"), "F11"));
					// the event now is in One's archive (catchup): its background record is refused while unregistered
					h.Send("Left", x => x.Contains("show 0 about show 0"), "F11");
					h.Send("Menu", x => x.Contains("#Options_Record"), "F11");
					h.Send("click #Options_Record", x => x.Contains("#Registration_Invalid_or_expired_license"), "F11");
					Assert.True(h.Quit() == 0, h.Output);
					Assert.DoesNotContain("UI thread:", h.Output);
				}
				var tasks = File.ReadAllText(Path.Combine(data, "scheduler.dat"));
				Assert.Contains("reminder", tasks);
				Assert.Contains("Name=show 1 about show 1", tasks);

				// the guide list in place of the left menu (no menu of the program opens it: the hook does):
				// the events of the last channel; OK on the next one gives its short menu
				using (var h = new HostSession(new Dictionary<string, string> { ["UIDLG_WALK"] = "LeftMenuEpgList", ["UIDLG_CHANNELS"] = "1" }, data))
				{
					var list = h.Send("F11", x => x.Contains("left side: LeftMenuEpgList") && x.Contains("show 2"), "F11");
					Assert.Equal(3, list.Split('\n').Count(l => l.StartsWith("- ") && l.Contains("(01:00)  show ")));
					h.Send("Down", HostSession.ScreenEnd);
					Assert.Contains("#Planned record", h.Send("Enter", x => x.Contains("#Set a reminder"), "F11"));
					Assert.True(h.Quit() == 0, h.Output);
					Assert.DoesNotContain("UI thread:", h.Output);
				}
			}
			finally
			{
				ImportedList.Delete(data);
			}
		}

		/// <summary>
		/// The guide list opened and left (by the hook, in one step of the UI thread) before its
		/// start-up work, posted from a worker, reaches the UI thread: that work does not start the
		/// list torn down, whose selection would stay what the guide's event menu acts on.
		/// </summary>
		[Fact]
		public void AGuideListLeftBeforeItsStartUpWorkRunsIsNotStarted()
		{
			var (data, m3u, output) = ImportedList.Make("#EXTM3U\n#EXTINF:-1,One\nhttp://127.0.0.1:9/1.ts\n", hintsOff: "c");
			try
			{
				using var h = new HostSession(new Dictionary<string, string> { ["UIEPG_LEAVE"] = "1" }, data);
				h.WaitFor("guide left:");
				Assert.True(h.Quit() == 0, h.Output);
				Assert.Contains("guide opened: EPG_List", h.Output);
				Assert.Contains("guide left: event menu none", h.Output);
				Assert.DoesNotContain("UI thread:", h.Output);
			}
			finally
			{
				ImportedList.Delete(data);
			}
		}
	}
}
