using System.Diagnostics;
using Xunit;

namespace Tests.UIChannels
{
    /// <summary>
    /// Editing the channel list through the channel's context menu (a long OK), on the Linux host.
    /// </summary>
    public class ChannelEditHostTests
    {
        /// <summary>
        /// Starts the host on the data folder (and the file), waits for its first screen, then types
        /// the lines one at a time, each once the screen answering the one before is printed.
        /// </summary>
        internal static (int exitCode, string output) RunHost(string data, string file, params string[] lines)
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
                // the next line once the host has answered this one (its screen) and the program's
                // queued work has run (a panel that a click opens takes the keys after its opening)
                int len;
                lock (output)
                    len = output.Length;
                p.StandardInput.WriteLine(l);
                for (int i = 0; i < 60 && l != "quit"; i++)
                {
                    Thread.Sleep(50);
                    lock (output)
                        if (output.Length > len && output.ToString().TrimEnd().EndsWith("===="))
                            break;
                }
                Thread.Sleep(l.StartsWith("click") ? 800 : 200);
            }
            p.StandardInput.Close();
            Assert.True(p.WaitForExit(60000), "the host did not end");
            p.WaitForExit();
            lock (output)
                return (p.ExitCode, output.ToString());
        }

        /// <summary>The part of the output after the last occurrence of the text.</summary>
        static string After(string output, string text)
        {
            int i = output.LastIndexOf(text);
            Assert.True(i >= 0, "not found: " + text + "\n" + output);
            return output.Substring(i);
        }

        [Fact]
        public void ALongOkOnAChannelOpensItsMenuWhoseFavouriteRenameAndDeleteLastAfterARestart()
        {
            var data = Path.Combine(Path.GetTempPath(), "uiche-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            var m3u = Path.Combine(data + "-list.m3u");
            File.WriteAllText(m3u, "#EXTM3U\n#EXTINF:-1 tvg-chno=\"1\" group-title=\"News\",Chan One\nhttp://127.0.0.1:9/one.ts\n" +
                "#EXTINF:-1 tvg-chno=\"2\" group-title=\"News\",Chan Two\nhttp://127.0.0.1:9/two.ts\n" +
                "#EXTINF:-1 tvg-chno=\"3\" group-title=\"Music\",Chan Three\nhttp://127.0.0.1:9/three.ts\n");
            var (exitCode, output) = RunHost(data, m3u, "Enter", "click #Button_OK");
            Assert.True(exitCode == 0, output);
            if (NoPCL.API.Owner == null)
                NoPCLImp.NoPLCImpementation.Init(null);
            var ini = new Tools.NetIniFile(new NoPCLImp.PclFileImp(Path.Combine(data, "ProgTV.ini")), true, null);
            ini.WriteInt("Controls", "SetLastChannelOnStart", 3);
            ini.WriteString("Tooltips", "Disabled", "c");

            // the list, the folder News; a long OK on Chan One: favourite, then rename; Chan Two: delete,
            // then a long OK on the row that keeps the focus opens its menu again
            (exitCode, output) = RunHost(data, null, "Enter", "Down", "Enter", "F12",
                "long Enter", "click #Favorite", "click #ChannelListCaption_Favorites",
                "long Enter", "click #Rename", "Enter", "type Chan Renamed", "click #Button_OK", "Back",
                "Down", "long Enter", "click #Delete", "Enter", "long Enter", "Back", "F12");
            Assert.True(exitCode == 0, output);
            Assert.DoesNotContain("UI thread:", output);
            Assert.Contains("#ChannelListCaption_Favorites\nCheckImageView: [x]", output.Replace("\r", ""));
            Assert.Contains("NativeEntry: [Chan One_]", output);
            Assert.Contains("left side: Menu", After(output, "#Confirmation_Delete"));
            var last = After(output, "LeftMenuCaptionView: News");
            Assert.Contains("- 1. Chan Renamed", last);
            Assert.DoesNotContain("Chan Two", last);

            // after a restart: the favourites list is there; all channels of the list: the new name, Chan Two stays deleted;
            // the back arrow twice (Up, Enter, Enter) to the list of lists, where with nothing playing "3" finds Chan Three
            // and Enter plays it
            (exitCode, output) = RunHost(data, null, "Enter", "Down", "Down", "Enter", "F12", "Up", "Enter", "Enter", "3", "Enter", "F12");
            Assert.True(exitCode == 0, output);
            Assert.Contains("- #ChannelListCaption_Favorites", output);
            last = After(output, "LeftMenuCaptionView: #All channels");
            Assert.Contains("Chan Renamed", last);
            Assert.DoesNotContain("Chan Two", last);
            // from the list (the last time it shows) on: the list of lists, the found channel, its playback
            var up = After(output, "LeftMenuCaptionView: #CustomM3uList");
            var before = output.Substring(0, output.Length - up.Length);
            Assert.DoesNotContain("right side: Video2", before);
            Assert.DoesNotContain("right side: Radio", before);
            int root = up.IndexOf("- #ChannelListCaption_Favorites"), found = up.IndexOf("- 3. Chan Three");
            Assert.True(root > 0 && found > root, up);
            Assert.Contains("CaptionLabel: 3. Chan Three", up.Substring(found));
            // on the TV panel: the playlist channel is still TV at the second restart after the import
            Assert.Contains("right side: Video2", up.Substring(found));
            Assert.DoesNotContain("right side: Radio", up);
            try { Directory.Delete(data, true); File.Delete(m3u); } catch { }
        }
    }
}
