using System.Diagnostics;
using Xunit;

namespace Tests.UIOsd
{
    /// <summary>
    /// The OSD of the running program (Linux host, LibVLC): channel info after a channel switch,
    /// the volume panel after a volume change and mute, the pause state of a file.
    /// </summary>
    public class OsdHostTests
    {
        /// <summary>A video of `seconds` (16x16, 5 frames a second) in YUV4MPEG2, which LibVLC plays.</summary>
        static byte[] Video(int seconds)
        {
            var m = new MemoryStream();
            m.Write("YUV4MPEG2 W16 H16 F5:1 Ip A1:1 C420jpeg\n"u8);
            for (int i = 0; i < seconds * 5; i++)
            {
                m.Write("FRAME\n"u8);
                m.Write(Enumerable.Repeat((byte)(i * 7), 256).Concat(Enumerable.Repeat((byte)128, 128)).ToArray());
            }
            return m.ToArray();
        }

        /// <summary>A stream server on this machine: every path answers the video.</summary>
        static System.Net.HttpListener Serve(byte[] body, out string url)
        {
            var probe = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            probe.Start();
            int port = ((System.Net.IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var l = new System.Net.HttpListener();
            l.Prefixes.Add(url = "http://127.0.0.1:" + port + "/");
            l.Start();
            Task.Run(() =>
            {
                while (l.IsListening)
                {
                    try
                    {
                        var c = l.GetContext();
                        c.Response.ContentLength64 = body.Length;
                        c.Response.OutputStream.Write(body, 0, body.Length);
                        c.Response.Close();
                    }
                    catch (Exception) { }
                }
            });
            return l;
        }

        /// <summary>
        /// Starts the host with the hook on the data folder and the file, types the lines one at a
        /// time (each after the screen of the one before), waits for the hook's end, then quits.
        /// </summary>
        static (int exitCode, string output) RunHost(string data, string file, string hookFile, params string[] lines)
        {
            var psi = HostProcess.StartInfo("/data", data, file);
            psi.Environment["DOTNET_STARTUP_HOOKS"] = typeof(OsdHostTests).Assembly.Location;
            psi.Environment["UIOSD_RUN"] = hookFile;
            var output = new System.Text.StringBuilder();
            using var p = new Process { StartInfo = psi };
            p.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            p.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            p.Start();
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
            string Out() { lock (output) return output.ToString(); }
            int Screens() => Out().Split("==== screen").Length - 1;
            void WaitScreens(int n) { for (int i = 0; i < 400 && Screens() < n; i++) Thread.Sleep(50); }
            WaitScreens(1);
            foreach (var l in lines)
            {
                int n = Screens();
                p.StandardInput.WriteLine(l);
                WaitScreens(n + 1);
                Thread.Sleep(150);
            }
            for (int i = 0; i < 1800 && !Out().Contains("osd done"); i++)
                Thread.Sleep(50);
            p.StandardInput.WriteLine("quit");
            p.StandardInput.Close();
            Assert.True(p.WaitForExit(60000), "the host did not end");
            p.WaitForExit();
            return (p.ExitCode, Out());
        }

        [Fact]
        public void TheOsdShowsTheChannelAfterASwitchTheVolumeAndMuteAndThePauseOfAFile()
        {
            var video = Video(80);
            using var server = Serve(video, out string url);
            var data = Path.Combine(Path.GetTempPath(), "uiosd-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            // no sound card here: LibVLC's silent audio output
            File.WriteAllText(Path.Combine(data, "ProgTV.win.ini"), "[LibVLC]\nAudioDevice=adummy\n");
            // the shortest time the channel info stays (the pause step waits for it to hide)
            File.WriteAllText(Path.Combine(data, "ProgTV.ini"), "[UI]\nChannelInfoWindowDelay=2000\n");
            var m3u = data + "-list.m3u";
            File.WriteAllText(m3u, "#EXTM3U\n#EXTINF:-1 tvg-chno=\"1\",Chan One\n" + url + "one.y4m\n" +
                "#EXTINF:-1 tvg-chno=\"2\",Chan Two\n" + url + "two.y4m\n");
            var clip = data + "-clip.y4m";
            File.WriteAllBytes(clip, video);
            try
            {
                // the list given at start is imported (the question answered OK); the hook then plays
                var (exitCode, output) = RunHost(data, m3u, clip, "Enter");
                Assert.True(exitCode == 0, output);
                string Line(string step) => output.Split('\n').FirstOrDefault(l => l.StartsWith("osd " + step + ":"))?.Trim() ?? "";
                Assert.True(Line("channel").StartsWith("osd channel: TvChannelInfo") && Line("channel").Contains("| 1. Chan One"), output);
                Assert.True(Line("channel+").StartsWith("osd channel+: TvChannelInfo") && Line("channel+").Contains("| 2. Chan Two"), output);
                Assert.True(Line("channel+").Contains("| V: 16x16 5 fps"), output);
                Assert.True(Line("format").Contains("#Information") && Line("format").Contains("| V: 16x16 5 fps"), output);
                var level = output.Split('\n').First(l => l.StartsWith("osd level ")).Substring(10).Trim();
                Assert.True(Line("volume").StartsWith("osd volume: Volume") && Line("volume").EndsWith("| volume " + level), output);
                Assert.True(Line("mute").StartsWith("osd mute: Volume") && Line("mute").EndsWith("| volume " + level + " muted"), output);
                // the Info key's action: the channel info with the tool bar
                Assert.True(Line("info").StartsWith("osd info: TvChannelInfo_WithToolbar") && Line("info").Contains("| 2. Chan Two"), output);
                Assert.True(Line("file").Contains("| " + Path.GetFileName(clip)), output);
                // the pause of the file shows its info again (a file has a limited duration)
                Assert.True(Line("pause").StartsWith("osd pause: TvChannelInfo") && Line("pause").Contains("| " + Path.GetFileName(clip)), output);
                Assert.True(Line("play").StartsWith("osd play: TvChannelInfo"), output);
                Assert.Equal(new[] { "osd paused True", "osd paused False" }, output.Split('\n').Select(l => l.Trim()).Where(l => l.StartsWith("osd paused ")));
                Assert.DoesNotContain("UI thread:", output);
            }
            finally
            {
                try { Directory.Delete(data, true); File.Delete(m3u); File.Delete(clip); } catch { }
            }
        }
    }
}
