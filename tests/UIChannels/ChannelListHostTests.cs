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
    }
}
