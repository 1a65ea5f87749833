using System.Diagnostics;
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
		/// <summary>The host's answers so far: a screen, or a line saying a command did nothing.</summary>
		static int Answers(StringBuilder output)
		{
			lock (output)
			{
				var o = output.ToString();
				return new[] { "==== screen", "no text box in focus", "no such view", "unknown key" }.Sum(a => (o.Length - o.Replace(a, "").Length) / a.Length);
			}
		}

		/// <summary>
		/// Runs the host and types each step's line once the host has answered the one before; a
		/// step with `until` then presses the unbound F11 (which only prints the screen) until the
		/// screen shows that state (at most 20 s); a line "?KEY" types KEY only while nothing has the
		/// focus. Returns each step's last screen. `walk`: the left-side mode that the tests' startup
		/// hook (tests/UIDialogs/PanelsWalkHook.cs) opens once a channel list is there.
		/// </summary>
		internal static (int exitCode, string output, string[] screens) RunHost(string data, string file, string walk, params (string line, Func<string, bool> until)[] steps)
		{
			var psi = HostProcess.StartInfo(file == null ? new[] { "/data", data } : new[] { "/data", data, file });
			if (walk != null)
			{
				psi.Environment["DOTNET_STARTUP_HOOKS"] = typeof(GuideHostTests).Assembly.Location;
				psi.Environment["UIDLG_WALK"] = walk;
				psi.Environment["UIDLG_CHANNELS"] = "1";
			}
			var output = new StringBuilder();
			using var p = new Process { StartInfo = psi };
			p.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
			p.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
			p.Start();
			p.BeginOutputReadLine();
			p.BeginErrorReadLine();
			bool Started() { lock (output) return output.ToString().Contains("Sp.MA Started"); }
			string LastScreen() { lock (output) { var o = output.ToString(); int i = o.LastIndexOf("==== screen"); return i < 0 ? "" : o.Substring(i); } }
			void Type(string l)
			{
				int shown = Answers(output);
				p.StandardInput.WriteLine(l);
				for (int i = 0; i < 200 && Answers(output) == shown; i++)
					Thread.Sleep(50);
			}
			for (int i = 0; i < 600 && !Started(); i++)
				Thread.Sleep(50);
			var screens = new List<string>();
			foreach (var (line, until) in steps)
			{
				if (!line.StartsWith("?"))
					Type(line);
				else if (!LastScreen().Contains("[focus]"))
					Type(line.Substring(1));
				var end = DateTime.UtcNow.AddSeconds(20);
				while (until != null && !until(LastScreen()) && DateTime.UtcNow < end)
				{
					Thread.Sleep(100);
					Type("F11");
				}
				screens.Add(LastScreen());
			}
			p.StandardInput.WriteLine("quit");
			p.StandardInput.Close();
			Assert.True(p.WaitForExit(60000), "the host did not end");
			p.WaitForExit();
			lock (output)
				return (p.ExitCode, output.ToString(), screens.ToArray());
		}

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
			var data = Path.Combine(Path.GetTempPath(), "uiepg-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(data);
			var m3u = data + "-list.m3u";
			File.WriteAllText(m3u, $"#EXTM3U url-tvg=\"{server.Root}/guide.xml\"\n" +
				"#EXTINF:-1 tvg-id=\"one.id\" catchup=\"shift\",One\nhttp://127.0.0.1:9/1.ts\n#EXTINF:-1,Two\nhttp://127.0.0.1:9/2.ts\n");
			try
			{
				// the playlist given at the start is taken as a source (OK in its properties): the guide of its url-tvg is read
				var epg = Path.Combine(data, "EPG");
				var (exitCode, output, s) = RunHost(data, m3u, null,
					("Up", null), ("Enter", x => x.Contains("left side: IPTV_Properties") && x.Contains("/guide.xml")),
					("click #Button_OK", _ => Directory.Exists(epg) && Directory.GetFiles(epg, "Epg-*.dat").Length > 0));
				Assert.True(exitCode == 0, output);
				Assert.True(server.Asked("GET /guide.xml"), output);
				Assert.Contains("/guide.xml", s[1]);

				// the next start shows the channel lists (hint on the first digit seen already)
				if (NoPCL.API.Owner == null)
					NoPCLImp.NoPLCImpementation.Init(null);
				var ini = new Tools.NetIniFile(new NoPCLImp.PclFileImp(Path.Combine(data, "ProgTV.ini")), true, null);
				ini.WriteInt("Controls", "SetLastChannelOnStart", 3);
				ini.WriteString("Tooltips", "Disabled", "c");
				(exitCode, output, s) = RunHost(data, null, null,
					("Enter", x => x.Contains("- One")),
					// 1: One plays; its OSD shows the event now (with its description) and the next ones
					("Enter", x => x.Contains("right side: Video2") && x.Contains("show 2")),
					// 2: the guide: the channel list beside the events of One
					("Guide", x => x.Contains("right side: EPG_List") && x.Contains("show 2")),
					// 3: the channel list takes the focus (if it has not), Right gives it to the events
					("?Down", null), ("Right", null),
					// 5: OK on the event now: its title and description
					("Enter", x => x.Contains("FocusableCaptionLabel: about show 0")),
					("Escape", x => !x.Contains("FocusableCaptionLabel: about show 0")),
					// 7: OK on the next (future) event: its short menu
					("Down", null), ("Enter", x => x.Contains("#Set a reminder")),
					// 9: a planned record is refused while unregistered
					("click #Planned record", x => x.Contains("#Registration_Invalid_or_expired_license")),
					("Escape", x => !x.Contains("#Registration_Invalid_or_expired_license")),
					// 11: a reminder for it: the reminder panel on its channel, OK
					("Enter", x => x.Contains("#Set a reminder")),
					("click #Set a reminder", x => x.Contains("#Reminder") && x.Contains("Label: One")),
					("Down", null), ("Enter", x => !x.Contains("#Reminder")),
					// 15: the guide menu: style grid with TV; the grid shows the focused event, now, then the next
					("Menu", x => x.Contains("#EpgGridStyle")), ("click #EpgGridStyle", x => x.Contains("#Epg_Grid+TV")),
					("click #Epg_Grid+TV", x => x.Contains("right side: EPG_GridLarge") && x.Contains("show 0 about show 0")),
					("Right", x => x.Contains("show 1 about show 1")),
					// 19: the event now is in One's archive (catchup): its background record is refused while unregistered
					("Left", x => x.Contains("show 0 about show 0")), ("Menu", x => x.Contains("#Options_Record")),
					("click #Options_Record", x => x.Contains("#Registration_Invalid_or_expired_license")));
				Assert.True(exitCode == 0, output);
				Assert.DoesNotContain("UI thread:", output);
				Assert.Contains("left side: None  right side: Video2", s[1]);
				foreach (var t in new[] { "CaptionLabel: One", "show 0", "about show 0", "show 1", "show 2" })
					Assert.Contains(t, s[1]);
				Assert.Equal(3, s[2].Split('\n').Count(l => l.StartsWith("- ") && l.Contains("(01:00)  show ")));
				Assert.Contains("CaptionLabel:  show 0 ", s[5]);
				Assert.Contains("#Planned record", s[8]);
				Assert.Contains("#Registration_Invalid_or_expired_license", s[9]);
				Assert.Contains("Label: One", s[12]);
				Assert.DoesNotContain("#Reminder", s[14]);
				Assert.Contains("show 0 about show 0", s[17]);
				Assert.Contains("show 1 about show 1", s[18]);
				Assert.Contains("#Registration_Invalid_or_expired_license", s[21]);
				var tasks = File.ReadAllText(Path.Combine(data, "scheduler.dat"));
				Assert.Contains("reminder", tasks);
				Assert.Contains("Name=show 1 about show 1", tasks);

				// the guide list in place of the left menu (no menu of the program opens it: the hook does):
				// the events of the last channel; OK on the next one gives its short menu
				(exitCode, output, s) = RunHost(data, null, "LeftMenuEpgList",
					("F11", x => x.Contains("left side: LeftMenuEpgList") && x.Contains("show 2")),
					("Down", null), ("Enter", x => x.Contains("#Set a reminder")));
				Assert.True(exitCode == 0, output);
				Assert.DoesNotContain("UI thread:", output);
				Assert.Equal(3, s[0].Split('\n').Count(l => l.StartsWith("- ") && l.Contains("(01:00)  show ")));
				Assert.Contains("#Planned record", s[2]);
			}
			finally
			{
				try { Directory.Delete(data, true); File.Delete(m3u); } catch { }
			}
		}
	}
}
