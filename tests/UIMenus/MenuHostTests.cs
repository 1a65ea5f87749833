using System.Diagnostics;
using System.Text;
using Xunit;

namespace Tests.UIMenus
{
	/// <summary>
	/// The menus, hot keys, scheduler and guide of the running program on the Linux host.
	/// </summary>
	public class MenuHostTests
	{
		static (int exitCode, string output) RunHost(string data, string file, params string[] lines)
		{
			var psi = HostProcess.StartInfo("/data", data);
			if (file != null)
				psi.ArgumentList.Add(file);
			using var p = Process.Start(psi);
			var err = p.StandardError.ReadToEndAsync();
			var output = new StringBuilder();
			p.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
			p.BeginOutputReadLine();
			foreach (var l in lines)
			{
				// "sleep N": once the program shows its first screen, the test waits N seconds
				// (background tasks of the program run meanwhile)
				if (l.StartsWith("sleep "))
				{
					for (int i = 0; i < 600 && !output.ToString().Contains("===="); i++)
						Thread.Sleep(100);
					Thread.Sleep(int.Parse(l.Substring(6)) * 1000);
				}
				else
					p.StandardInput.WriteLine(l);
			}
			p.StandardInput.Close();
			Assert.True(p.WaitForExit(90000), "the host did not end");
			p.WaitForExit();
			return (p.ExitCode, output + err.Result);
		}

		static string NewDataDir() => Path.Combine(Path.GetTempPath(), "host-test-" + Guid.NewGuid().ToString("N"));

		/// <summary>
		/// Home opens the main menu, Enter a submenu and Back returns; Help → About shows its panel,
		/// which Back closes; F1 runs the online help; Ctrl+K opens the scheduler, whose new
		/// recording task is refused while unregistered.
		/// </summary>
		[Fact]
		public void MainMenuSubmenusHelpHotKeysAndSchedulerWork()
		{
			var (exitCode, output) = RunHost(NewDataDir(), null, "Home", "Enter", "Back", "Down", "Down", "Down", "Down", "Down", "Down", "Enter",
				"Down", "Down", "Down", "Enter", "Back", "F1", "Ctrl, K", "Enter", "quit");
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
			var data = NewDataDir();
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

			var (exitCode, output) = RunHost(data, m3u, "Up", "Enter", "click #Update", "sleep 3", "Home", "Down", "Down", "Down", "Down", "Enter", "click #Action_Guide",
				"sleep 1", "Down", "sleep 1", "Down", "sleep 1",
				"Ctrl, K", "Down", "Enter", "Down", "Enter", "Down", "Down", "Enter", "Down", "Down", "Enter", "Down", "Down", "Enter", "sleep 1", "Right", "quit");
			Assert.True(exitCode == 0, output);
			Assert.DoesNotContain("UI thread:", output);
			var screens = output.Split("==== screen").Skip(1).ToArray();
			Assert.Equal(28, screens.Length);
			// the list is installed as a source with the guide of its url-tvg
			Assert.Contains("left side: IPTV_Properties", screens[2]);
			Assert.Contains(guide, screens[2]);
			Assert.Contains(Directory.GetFiles(Path.Combine(data, "EPG")), f => Path.GetFileName(f).StartsWith("Epg-") && f.EndsWith(".dat"));
			// Service → Guide: the current list (set by the import) beside the guide list
			Assert.Contains("#Action_Guide", screens[9]);
			Assert.Contains("left side: ChannelList_TvRadio  right side: EPG_List", screens[10]);
			Assert.Contains("#CustomM3uList", screens[11]);
			// the guide list shows the programmes of the list's channel
			Assert.Contains("- One", screens[12]);
			Assert.True(screens[12].Split('\n').Count(l => l.Contains(")  show ")) >= 3, screens[12]);
			// Scheduler → Set a reminder: the channel picked in the channel selection (list → One), OK
			Assert.Contains("#Reminder", screens[15]);
			Assert.Contains("Label: One", screens[25]);
			Assert.DoesNotContain("#Reminder", screens[26]);
			Assert.Contains("reminder", File.ReadAllText(Path.Combine(data, "scheduler.dat")));
			// the scheduler list shows the day of the new task
			Assert.Contains("EpgEventDayModel", screens[27]);
		}

		/// <summary>
		/// A films-in-folder source (made in the TV sources, its folder set in its settings file, as
		/// the folder box would): Ctrl+Shift+V opens the VOD page with the folder's films, and Enter
		/// plays the first.
		/// </summary>
		[Fact]
		public void VodPageShowsTheFilmsOfALocalFolderAndPlaysOne()
		{
			var data = NewDataDir();
			var films = data + "-films";
			Directory.CreateDirectory(films);
			foreach (var f in new[] { "Film One.mp4", "Film Two.mkv", "notes.txt" })
				File.WriteAllText(Path.Combine(films, f), "");
			var (exitCode, output) = RunHost(data, null, "click #FilesInFolder", "click #Button_OK", "quit");
			Assert.True(exitCode == 0, output);
			var ini = Path.Combine(data, "DiseqTree.ini");
			var text = File.ReadAllText(ini);
			Assert.Contains("Folder=\r\n", text);
			File.WriteAllText(ini, text.Replace("Folder=\r\n", "Folder=" + films + "\r\n"));

			(exitCode, output) = RunHost(data, null, "Ctrl, Shift, V", "sleep 2", "Down", "Enter", "quit");
			Assert.True(exitCode == 0, output);
			Assert.DoesNotContain("UI thread:", output);
			var screens = output.Split("==== screen").Skip(1).ToArray();
			Assert.Equal(4, screens.Length);
			Assert.Contains("left side: VOD", screens[1]);
			// the two films (not the text file), the count under them
			Assert.Equal(2, screens[2].Split('\n').Count(l => l.TrimStart().StartsWith("> ") || l.TrimStart().StartsWith("- ")));
			Assert.Contains("FocusableCaptionLabel: 2", screens[2]);
			Assert.Contains("right side: Video2", screens[3]);
		}
	}
}
