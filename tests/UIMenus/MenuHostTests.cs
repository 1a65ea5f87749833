using System.Text;
using Xunit;

namespace Tests.UIMenus
{
	/// <summary>
	/// The menus, hot keys, scheduler and guide of the running program on the Linux host.
	/// </summary>
	public class MenuHostTests
	{
		/// <summary>
		/// Home opens the main menu, Enter a submenu and Back returns; Help → About shows its panel,
		/// which Back closes; F1 runs the online help; Ctrl+K opens the scheduler, whose new
		/// recording task is refused while unregistered.
		/// </summary>
		[Fact]
		public void MainMenuSubmenusHelpHotKeysAndSchedulerWork()
		{
			var (exitCode, output) = HostSession.Run(HostSession.NewDataDir(), null, "Home", "Enter", "Back", "Down", "Down", "Down", "Down", "Down", "Down", "Enter",
				"Down", "Down", "Down", "Enter", "Back", "F1", "Ctrl, K", "Enter");
			Assert.True(exitCode == 0, output);
			Assert.DoesNotContain("UI thread:", output);
			var screens = output.Split("==== screen").Skip(1).ToArray();
			Assert.Equal(19, screens.Length);
			Assert.Contains("left side: Menu", screens[1]);
			foreach (var s in new[] { "#File", "#View", "#Service", "#Settings", "#Help" })
				Assert.Contains(s, screens[1]);
			// File, then Back to the main menu
			Assert.Contains("#OpenURL", screens[2]);
			Assert.Contains("#Action_Exit", screens[2]);
			Assert.DoesNotContain("#Help", screens[2]);
			Assert.Contains("#Help", screens[3]);
			Assert.DoesNotContain("#OpenURL", screens[3]);
			// Help → About, Back closes it
			Assert.Contains("#AboutMe", screens[10]);
			Assert.DoesNotContain("#File", screens[10]);
			Assert.Contains("#Credits", screens[14]);
			Assert.DoesNotContain("#Credits", screens[15]);
			// F1: the online manual opens in the browser
			Assert.Contains("[system] open ", screens[15]);
			// Ctrl+K: the scheduler
			Assert.Contains("left side: SchedulerCommandsMenu  right side: Scheduler", screens[17]);
			Assert.Contains("#Scheduler_new_task", screens[17]);
			// the recording editor is refused (licence): the licence message, no editor
			Assert.Contains("#Registration_Invalid_or_expired_license", screens[18]);
			Assert.DoesNotContain("#Time", screens[18]);
		}

		static string T(DateTime t) { return t.ToString("yyyyMMddHHmmss") + " +0000"; }

		/// <summary>
		/// A playlist given at the start, whose url-tvg names a local XMLTV file, is installed as a
		/// source; its Update reads the guide; Service → Guide shows the channel list with the
		/// guide list; a reminder for its channel is set in the scheduler and listed there.
		/// </summary>
		[Fact]
		public void GuideOfALocalXmltvFileOpensFromTheServiceMenuAndAReminderIsSet()
		{
			var data = HostSession.NewDataDir();
			var media = Path.Combine(data + "-media");
			Directory.CreateDirectory(media);
			var start = DateTime.UtcNow.AddMinutes(-30);
			var xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<tv>\n<channel id=\"one.id\"><display-name>One</display-name></channel>\n");
			for (int i = 0; i < 3; i++)
				xml.Append($"<programme start=\"{T(start.AddHours(i))}\" stop=\"{T(start.AddHours(i + 1))}\" channel=\"one.id\"><title lang=\"en\">show {i}</title></programme>\n");
			var guide = Path.Combine(media, "guide.xml");
			File.WriteAllText(guide, xml.Append("</tv>\n").ToString());
			var m3u = Path.Combine(media, "list.m3u");
			File.WriteAllText(m3u, "#EXTM3U url-tvg=\"" + guide + "\"\n#EXTINF:-1 tvg-id=\"one.id\",One\nhttp://127.0.0.1:9/1.ts\n");

			using var h = new HostSession(data, m3u);
			h.WaitFor(HostSession.ScreenEnd);
			var s = h.Steps(("Up", HostSession.ScreenEnd), ("Enter", guide), ("click #Update", HostSession.ScreenEnd));
			// the list is installed as a source with the guide of its url-tvg
			Assert.Contains("left side: IPTV_Properties", s[1]);
			var epg = Path.Combine(data, "EPG");
			h.WaitFor(_ => Directory.Exists(epg) && Directory.GetFiles(epg).Any(f => Path.GetFileName(f).StartsWith("Epg-") && f.EndsWith(".dat")));
			// Service → Guide: the current list (set by the import) beside the guide list, which shows the programmes of the list's channel
			s = h.Steps(("Home", HostSession.ScreenEnd), ("Down", HostSession.ScreenEnd), ("Down", HostSession.ScreenEnd), ("Down", HostSession.ScreenEnd), ("Down", HostSession.ScreenEnd),
				("Enter", "#Action_Guide"), ("click #Action_Guide", "left side: ChannelList_TvRadio  right side: EPG_List"), ("Down", "#CustomM3uList"), ("Down", ")  show 2"));
			Assert.Contains("- One", s[^1]);
			Assert.True(s[^1].Split('\n').Count(l => l.Contains(")  show ")) >= 3, s[^1]);
			// Scheduler → Set a reminder: the channel picked in the channel selection (list → One), OK
			const string row = "PriroRel.PopupDialogs.PopupChannelSelectionDlg+ListItemModel";
			s = h.Steps(("Ctrl, K", "#Set a reminder"), ("Down", HostSession.ScreenEnd), ("Enter", "[focus]\nFocusableCaptionLabel: #Channel"),
				("Enter", "[focus]\n> " + row), ("Enter", "- " + row + "\n> " + row), ("Enter", "Label: One"),
				("Down", "[focus]\nTextButtonView: #Button_OK"), ("Enter", HostSession.ScreenEnd));
			Assert.Contains("#Reminder", s[2]);
			Assert.Contains("Label: One", s[^2]);
			Assert.DoesNotContain("#Reminder", s[^1]);
			// the scheduler list shows the day of the new task
			h.Send("Right", "EpgEventDayModel", "F11");
			Assert.True(h.Quit() == 0, h.Output);
			Assert.DoesNotContain("UI thread:", h.Output);
			Assert.Contains("reminder", File.ReadAllText(Path.Combine(data, "scheduler.dat")));
		}

		/// <summary>
		/// A films-in-folder source (made in the TV sources, its folder set in its settings file, as
		/// the folder box would): Ctrl+Shift+V opens the VOD page with the folder's films, and Enter
		/// plays the first.
		/// </summary>
		[Fact]
		public void VodPageShowsTheFilmsOfALocalFolderAndPlaysOne()
		{
			var data = HostSession.NewDataDir();
			var films = data + "-films";
			Directory.CreateDirectory(films);
			foreach (var f in new[] { "Film One.mp4", "Film Two.mkv", "notes.txt" })
				File.WriteAllText(Path.Combine(films, f), "");
			var (exitCode, output) = HostSession.Run(data, null, "click #FilesInFolder", "click #Button_OK");
			Assert.True(exitCode == 0, output);
			var ini = Path.Combine(data, "DiseqTree.ini");
			var text = File.ReadAllText(ini);
			Assert.Contains("Folder=\r\n", text);
			File.WriteAllText(ini, text.Replace("Folder=\r\n", "Folder=" + films + "\r\n"));

			string[] s;
			(exitCode, output, s) = HostSession.Run(data, null, ("Ctrl, Shift, V", "left side: VOD"), ("F11", "FocusableCaptionLabel: 2"), ("Down", HostSession.ScreenEnd), ("Enter", "right side: Video2"));
			Assert.True(exitCode == 0, output);
			Assert.DoesNotContain("UI thread:", output);
			// the two films (not the text file), the count under them
			var page = s[2].Split("==== screen")[^1];
			Assert.Equal(2, page.Split('\n').Count(l => l.TrimStart().StartsWith("> ") || l.TrimStart().StartsWith("- ")));
			Assert.Contains("FocusableCaptionLabel: 2", page);
		}

		/// <summary>
		/// View → Topmost puts the window on top and saves it; after a restart the View menu shows it checked.
		/// </summary>
		[Fact]
		public void TopmostOfTheViewMenuIsSavedAndComesBackAfterARestart()
		{
			var data = HostSession.NewDataDir();
			using (var h = HostSession.Start(data))
			{
				Assert.Contains("#Topmost\nCheckImageView: [ ]", h.SendEach("Home", "click #View"));
				h.Send("click #Topmost", "window mode: Normal, topmost");
				h.QuitClean();
			}
			Assert.Contains("Topmost=1", File.ReadAllText(Path.Combine(data, "ProgTV.win.ini")));
			using (var h = HostSession.Start(data))
			{
				Assert.Contains("#Topmost\nCheckImageView: [x]", h.SendEach("Home", "click #View"));
				h.QuitClean();
			}
		}
	}
}
