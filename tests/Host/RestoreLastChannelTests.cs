using System.Diagnostics;
using Xunit;

namespace Tests.Host
{
    /// <summary>
    /// A later start plays the channel that played last (the default start option "last channel").
    /// </summary>
    public class RestoreLastChannelTests
    {
        /// <summary>
        /// Starts the host on the data folder (and the file), waits for its first screen, then types
        /// the lines one at a time, each after the screen of the one before.
        /// </summary>
        static (int exitCode, string output) RunHost(string data, string file, params string[] lines) => RunHost(data, file, null, lines);

        /// <summary>the same, and before it quits it waits (at most 10 s) until the condition holds</summary>
        static (int exitCode, string output) RunHost(string data, string file, Func<bool> beforeQuit, params string[] lines)
        {
            var psi = HostProcess.StartInfo(file == null ? new[] { "/data", data } : new[] { "/data", data, file });
            var output = new System.Text.StringBuilder();
            using var p = new Process { StartInfo = psi };
            p.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            p.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            p.Start();
            p.BeginOutputReadLine();
            p.BeginErrorReadLine();
            int Screens() { lock (output) return output.ToString().Split("==== screen").Length - 1; }
            void WaitScreens(int n) { for (int i = 0; i < 400 && Screens() < n; i++) Thread.Sleep(50); }
            WaitScreens(1);
            foreach (var l in lines)
            {
                int n = Screens();
                p.StandardInput.WriteLine(l);
                WaitScreens(n + 1);
                Thread.Sleep(150);
            }
            for (int i = 0; i < 200 && beforeQuit?.Invoke() == false; i++)
                Thread.Sleep(50);
            p.StandardInput.WriteLine("quit");
            p.StandardInput.Close();
            Assert.True(p.WaitForExit(60000), "the host did not end");
            p.WaitForExit();
            lock (output)
                return (p.ExitCode, output.ToString());
        }

        [Fact]
        public void TheChannelPlayedFromTheListPlaysAgainAtTheNextStart()
        {
            using var server = new ServedFolder();
            server.Put("one.wav", ServedFolder.Wav(10));
            server.Put("two.wav", ServedFolder.Wav(10));
            string url = server.Root + "/";
            var requested = server.Requests;
            var data = Path.Combine(Path.GetTempPath(), "restore-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            // no sound card here: LibVLC's silent audio output
            File.WriteAllText(Path.Combine(data, "ProgTV.win.ini"), "[LibVLC]\nAudioDevice=adummy\n");
            var m3u = data + "-list.m3u";
            File.WriteAllText(m3u, "#EXTM3U\n#EXTINF:-1 tvg-chno=\"1\" group-title=\"News\",Chan One\n" + url + "one.wav\n" +
                "#EXTINF:-1 tvg-chno=\"2\" group-title=\"Music\",Chan Two\n" + url + "two.wav\n");
            try
            {
                // run 1: the file given at start becomes a list of channels
                var (exitCode, output) = RunHost(data, m3u, "Enter", "click #Button_OK");
                Assert.True(exitCode == 0, output);
                Assert.Contains("left side: IPTV_Properties", output);

                // run 2: main menu > channel list > the list > the folder Music > its channel
                (exitCode, output) = RunHost(data, null, "Down", "Down", "Enter", "Down", "Enter", "Enter", "Enter", "Enter", "Enter");
                Assert.True(exitCode == 0, output);
                var last = output.Split("==== screen")[^1];
                Assert.True(last.Contains("right side: Video2") || last.Contains("right side: Radio"), output);

                // run 3: no keys; the first screen plays, and it is that channel's stream that is asked for
                lock (requested)
                    requested.Clear();
                bool Asked() { lock (requested) return requested.Count > 0; }
                (exitCode, output) = RunHost(data, null, Asked);
                Assert.True(exitCode == 0, output);
                Assert.DoesNotContain("UI thread:", output);
                var first = output.Split("==== screen")[1];
                Assert.True(first.Contains("right side: Video2") || first.Contains("right side: Radio"), output);
                lock (requested)
                    Assert.Equal("GET /two.wav", Assert.Single(requested.Distinct()));
            }
            finally
            {
                try { Directory.Delete(data, true); File.Delete(m3u); } catch { }
            }
        }
    }
}
