using System.Diagnostics;
using Xunit;

namespace Tests.UIChannels
{
    /// <summary>
    /// The channel list as a person uses it: the Linux host, keys on standard input, the screen as text.
    /// </summary>
    public class ChannelListHostTests
    {
        /// <summary>
        /// Starts the host on the data folder (and the file), waits for its first screen, then types
        /// the lines one at a time, as a person does.
        /// </summary>
        static (int exitCode, string output) RunHost(string data, string file, params string[] lines)
        {
            var psi = HostProcess.StartInfo(file == null ? new[] { "/data", data } : new[] { "/data", data, file });
            var output = new System.Text.StringBuilder();
            using var p = new Process { StartInfo = psi };
            p.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            p.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            p.Start();
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
            for (int i = 0; i < 600; i++)
            {
                lock (output)
                    if (output.ToString().Contains("==== screen"))
                        break;
                Thread.Sleep(50);
            }
            foreach (var l in lines.Append("quit"))
            {
                Thread.Sleep(1200);
                p.StandardInput.WriteLine(l);
            }
            p.StandardInput.Close();
            Assert.True(p.WaitForExit(60000), "the host did not end");
            p.WaitForExit();
            lock (output)
                return (p.ExitCode, output.ToString());
        }

        /// <summary>
        /// Starts the host on the data folder; each step types its line, then waits until the output
        /// after it shows the step's text (the screen is printed on input only, so VolumeUp is typed
        /// meanwhile, or the tap again while its view is not shown yet). Returns the output, and the
        /// output of each step whose text was seen (null from the first not seen in 60 s).
        /// </summary>
        static (int exitCode, string output, string[] steps) RunSteps(string data, params (string line, string until)[] steps)
        {
            var psi = HostProcess.StartInfo("/data", data);
            var output = new System.Text.StringBuilder();
            var seen = new string[steps.Length];
            using var p = new Process { StartInfo = psi };
            p.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            p.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            p.Start();
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
            string After(int from) { lock (output) return output.ToString().Substring(from); }
            int Length() { lock (output) return output.Length; }
            var until = DateTime.UtcNow.AddSeconds(60);
            while (DateTime.UtcNow < until && !After(0).Contains("==== screen"))
                Thread.Sleep(50);
            for (int i = 0; i < steps.Length; i++)
            {
                int from = Length();
                p.StandardInput.WriteLine(steps[i].line);
                until = DateTime.UtcNow.AddSeconds(60);
                while (!After(from).Contains(steps[i].until) && DateTime.UtcNow < until && !p.HasExited)
                {
                    Thread.Sleep(400);
                    // a view that is not shown yet is tapped again
                    p.StandardInput.WriteLine(After(from).TrimEnd().EndsWith("no such view: " + steps[i].line.Substring(steps[i].line.IndexOf(' ') + 1)) ? steps[i].line : "VolumeUp");
                }
                if (!After(from).Contains(steps[i].until))
                    break;
                seen[i] = After(from);
            }
            p.StandardInput.WriteLine("quit");
            p.StandardInput.Close();
            Assert.True(p.WaitForExit(60000), "the host did not end");
            p.WaitForExit();
            lock (output)
                return (p.ExitCode, output.ToString(), seen);
        }

        /// <summary>Each text is found in the output after the one before it.</summary>
        static void InOrder(string output, params string[] texts)
        {
            int at = 0;
            foreach (var t in texts)
            {
                int i = output.IndexOf(t, at);
                Assert.True(i >= 0, "not found after " + at + ": " + t + "\n" + output);
                at = i + t.Length;
            }
        }

        [Fact]
        public void AnM3uGivenAtStartBecomesAListWhoseFoldersOpenAndWhoseChannelsPlayAndSwitchByKeysAndNumbers()
        {
            var data = Path.Combine(Path.GetTempPath(), "uich-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            var m3u = Path.Combine(data + "-list.m3u");
            File.WriteAllText(m3u, "#EXTM3U\n#EXTINF:-1 tvg-chno=\"1\" group-title=\"News\",Chan One\nhttp://127.0.0.1:9/one.ts\n" +
                "#EXTINF:-1 tvg-chno=\"2\" group-title=\"News\",Chan Two\nhttp://127.0.0.1:9/two.ts\n" +
                "#EXTINF:-1 tvg-chno=\"3\" group-title=\"Music\",Chan Three\nhttp://127.0.0.1:9/three.ts\n");

            // the program offers the file as a list of channels; OK, then OK in the source's properties
            var (exitCode, output) = RunHost(data, m3u, "Enter", "click #Button_OK");
            Assert.True(exitCode == 0, output);
            Assert.DoesNotContain("UI thread:", output);
            InOrder(output, "#Do you wish use this file like list of channels", "left side: IPTV_Properties", m3u);

            // the next start shows the channel lists (the start option "channel list")
            if (NoPCL.API.Owner == null)
                NoPCLImp.NoPLCImpementation.Init(null);
            var ini = new Tools.NetIniFile(new NoPCLImp.PclFileImp(Path.Combine(data, "ProgTV.ini")), true, null);
            ini.WriteInt("Controls", "SetLastChannelOnStart", 3);
            (exitCode, output) = RunHost(data, null, "Enter", "Down", "Enter", "Up", "Enter", "Down", "Down", "Enter",
                "Enter", "F12", "ChannelUp", "F12", "ChannelDown", "F12", "3", "Enter", "Enter", "F12");
            Assert.True(exitCode == 0, output);
            Assert.DoesNotContain("UI thread:", output);
            InOrder(output,
                "left side: ChannelList_TvRadio", "- #CustomM3uList",
                // the list: its folders by group-title
                "- Music", "- News",
                // the folder News
                "LeftMenuCaptionView: News", "- 1. Chan One", "- 2. Chan Two",
                // the back arrow (Up from the first row, Enter) goes up to the list; Down, Down, Enter: News again
                "LeftMenuCaptionView: #CustomM3uList", "- Music", "LeftMenuCaptionView: News",
                // Enter played the channel: the video panel and the OSD with its name
                "right side: Video2", "CaptionLabel: 1. Chan One",
                // channel + and channel -
                "CaptionLabel: 2. Chan Two",
                "CaptionLabel: 1. Chan One",
                // the first digit shows the hint; after its OK the number 3 has found the channel of the
                // other folder and Enter plays it
                "#Playback_AskSearchByNumber", "- 3. Chan Three", "left side: None  right side: Video2", "CaptionLabel: 3. Chan Three");
            Assert.DoesNotContain("left side: Menu", output);
            try { Directory.Delete(data, true); File.Delete(m3u); } catch { }
        }
    
        /// <summary>An M3U list of three channels in two folders, given at start; the next starts show the channel lists.</summary>
        static (string data, string m3u) ImportedList()
        {
            var data = Path.Combine(Path.GetTempPath(), "uich-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            File.WriteAllText(Path.Combine(data, "ProgTV.win.ini"), "[LibVLC]\nAudioDevice=adummy\n[ChList]\nShowMostPopular=1\n");
            var m3u = data + "-list.m3u";
            File.WriteAllText(m3u, "#EXTM3U\n#EXTINF:-1 tvg-chno=\"1\" group-title=\"News\",Alpha\nhttp://127.0.0.1:9/1.ts\n" +
                "#EXTINF:-1 tvg-chno=\"2\" group-title=\"News\",Bravo\nhttp://127.0.0.1:9/2.ts\n" +
                "#EXTINF:-1 tvg-chno=\"3\" group-title=\"Sport\",Golf\nhttp://127.0.0.1:9/3.ts\n");
            var (exitCode, output) = RunHost(data, m3u, "Enter", "click #Button_OK");
            Assert.True(exitCode == 0, output);
            if (NoPCL.API.Owner == null)
                NoPCLImp.NoPLCImpementation.Init(null);
            new Tools.NetIniFile(new NoPCLImp.PclFileImp(Path.Combine(data, "ProgTV.ini")), true, null).WriteInt("Controls", "SetLastChannelOnStart", 3);
            return (data, m3u);
        }

        [Fact]
        public void PlayedChannelsFillMostPopularAndHistoryWhichOpenAtTheirOwnTopAndWhoseMenuClearsTheHistory()
        {
            var (data, m3u) = ImportedList();
            try
            {
                // Alpha, Golf, Alpha again, by their numbers
                var (exitCode, output, steps) = RunSteps(data, ("1", "#Playback_AskSearchByNumber"), ("Enter", "- 1. Alpha"), ("Enter", "left side: None"),
                    ("3", "- 3. Golf"), ("Enter", "left side: None"), ("1", "- 1. Alpha"), ("Enter", "left side: None"));
                Assert.True(exitCode == 0 && steps[^1] != null, output);

                // the next start shows the folder News of the list: its Alpha plays; the most popular list from the main menu
                (exitCode, output, steps) = RunSteps(data, ("Enter", "left side: None"), ("Menu", "#Main menu"), ("click #Main menu", "#Action_ChannelList"),
                    ("click #Action_ChannelList", "#ChannelListCaption_MostPopular"), ("click #ChannelListCaption_MostPopular", "LeftMenuCaptionView: #ChannelListCaption_MostPopular"));
                Assert.True(exitCode == 0 && steps[^1] != null, output);
                Assert.DoesNotContain("Exception", output);
                // the most played first, the channel never played left out; the list's own caption (not the folder News)
                var popular = steps[^1].Split("==== screen")[^1];
                InOrder(popular, "LeftMenuCaptionView: #ChannelListCaption_MostPopular", "- 1. Alpha", "- 3. Golf");
                Assert.DoesNotContain("Bravo", popular);

                // the history: the channels just played, the newest first; its menu clears it, and the first list shows
                (exitCode, output, steps) = RunSteps(data, ("Enter", "left side: None"), ("Menu", "#Main menu"), ("click #Main menu", "#Action_ChannelList"),
                    ("click #Action_ChannelList", "#History"), ("click #History", "LeftMenuCaptionView: #History"), ("Menu", "#Button_Clear"),
                    ("click #Button_Clear", "LeftMenuCaptionView: #ChannelListCaption_MostPopular"));
                Assert.True(exitCode == 0 && steps[^1] != null, output);
                Assert.DoesNotContain("Exception", output);
                InOrder(steps[4].Split("==== screen")[^1], "LeftMenuCaptionView: #History", "- 1. Alpha", "- 3. Golf");
            }
            finally
            {
                try { Directory.Delete(data, true); File.Delete(m3u); } catch { }
            }
        }

        [Fact]
        public void ASearchFromTheMostPopularListFindsAChannelOfAnotherListOnlyWithSearchInAllLists()
        {
            var (data, m3u) = ImportedList();
            try
            {
                // Alpha plays (the most popular list then holds it alone); the next starts: that list from the main menu, the letter G
                var (exitCode, output, steps) = RunSteps(data, ("1", "#Playback_AskSearchByNumber"), ("Enter", "- 1. Alpha"), ("Enter", "left side: None"));
                Assert.True(exitCode == 0 && steps[^1] != null, output);
                var toPopularAndG = new[] { ("Enter", "left side: None"), ("Menu", "#Main menu"), ("click #Main menu", "#Action_ChannelList"),
                    ("click #Action_ChannelList", "#ChannelListCaption_MostPopular"), ("click #ChannelListCaption_MostPopular", "LeftMenuCaptionView: #ChannelListCaption_MostPopular"),
                    ("G", "NativeEntry: [g_]") };

                // the option is on (its default): Golf of the imported list is found
                (exitCode, output, steps) = RunSteps(data, toPopularAndG.Append(("VolumeUp", "- 3. Golf")).ToArray());
                Assert.True(exitCode == 0 && steps[^1] != null, output);

                // the option off: only the most popular list is searched, and it has no Golf
                new Tools.NetIniFile(new NoPCLImp.PclFileImp(Path.Combine(data, "ProgTV.win.ini")), true, null).WriteBool("UI", "SearchInAllLists", false);
                (exitCode, output, steps) = RunSteps(data, toPopularAndG.Append(("VolumeUp", "- #ChannelList_Empty")).ToArray());
                Assert.True(exitCode == 0 && steps[^1] != null, output);
                Assert.DoesNotContain("Golf", steps[^1]);
            }
            finally
            {
                try { Directory.Delete(data, true); File.Delete(m3u); } catch { }
            }
        }

        /// <summary>One second of a tone.</summary>
        static byte[] Wav(int hz)
        {
            var m = new MemoryStream();
            using var w = new BinaryWriter(m);
            int data = 8000;
            w.Write("RIFF"u8.ToArray()); w.Write(36 + data); w.Write("WAVEfmt "u8.ToArray());
            w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(8000); w.Write((short)1); w.Write((short)8);
            w.Write("data"u8.ToArray()); w.Write(data);
            for (int i = 0; i < data; i++)
                w.Write((byte)(128 + 60 * Math.Sin(2 * Math.PI * hz * i / 8000)));
            w.Flush();
            return m.ToArray();
        }

        [Fact]
        public void AFileListPlaysOnToTheNextFileAndStartsOverAfterTheLastWithRepeat()
        {
            var data = Path.Combine(Path.GetTempPath(), "uich-" + Guid.NewGuid().ToString("N"));
            var music = data + "-music";
            Directory.CreateDirectory(data);
            Directory.CreateDirectory(music);
            File.WriteAllText(Path.Combine(data, "ProgTV.win.ini"), "[LibVLC]\nAudioDevice=adummy\n");
            foreach (var (name, hz) in new[] { ("a1", 300), ("b2", 400), ("c3", 500) })
                File.WriteAllBytes(Path.Combine(music, name + ".wav"), Wav(hz));
            try
            {
                // run 1: the first start offers the TV sources: the music folder source, OK
                var (exitCode, output, steps) = RunSteps(data, ("click #My Music folder", "left side: LocalFolderProperties"), ("click #Button_OK", "left side: TvSources"),
                    ("click #Button_OK", "#Action_ChannelList"));
                Assert.True(exitCode == 0 && steps[^1] != null, output);
                // its folder (the host has no folder dialog), and the next starts show the channel lists
                foreach (var ini in new[] { "DiseqTree.ini", "DiseqTree_back.ini" })
                {
                    var f = Path.Combine(data, ini);
                    File.WriteAllText(f, System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(f), "Folder=\r?\n", "Folder=" + music + "\r\n"));
                }
                if (NoPCL.API.Owner == null)
                    NoPCLImp.NoPLCImpementation.Init(null);
                new Tools.NetIniFile(new NoPCLImp.PclFileImp(Path.Combine(data, "ProgTV.ini")), true, null).WriteInt("Controls", "SetLastChannelOnStart", 3);

                // run 2: the TV sources (no list yet) OK; the source is searched from the channel list menu, its list opens, the first file plays; the others follow, then the first again (Repeat is on)
                (exitCode, output, steps) = RunSteps(data, ("click #Button_OK", "#Action_ChannelList"), ("click #Action_ChannelList", "#Channel search"), ("click #Channel search", "#My Music folder"),
                    ("click #My Music folder", "#My Music folder"), ("Back", "#Action_ChannelList"), ("click #Action_ChannelList", "#My Music folder"),
                    ("click #My Music folder", "- c3"), ("Enter", "right side: Radio"), ("VolumeUp", "CaptionLabel: a1"),
                    ("VolumeUp", "CaptionLabel: b2"), ("VolumeUp", "CaptionLabel: c3"), ("VolumeUp", "CaptionLabel: a1"));
                Assert.True(exitCode == 0 && steps[^1] != null, output);
                Assert.DoesNotContain("Exception", output);
            }
            finally
            {
                try { Directory.Delete(data, true); Directory.Delete(music, true); } catch { }
            }
        }
}
}
