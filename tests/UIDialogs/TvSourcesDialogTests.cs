using System.Diagnostics;
using Xunit;

namespace Tests.UIDialogs
{
    /// <summary>
    /// The TV sources screen of the running program (the Linux host): each source's properties
    /// panel, OK and Cancel.
    /// </summary>
    public class TvSourcesDialogTests
    {
        static (int exitCode, string output) RunHost(string data, IEnumerable<string> lines)
        {
            var psi = HostProcess.StartInfo("/data", data);
            using var p = Process.Start(psi);
            var err = p.StandardError.ReadToEndAsync();
            var output = p.StandardOutput.ReadToEndAsync();
            foreach (var l in lines)
                p.StandardInput.WriteLine(l);
            p.StandardInput.Close();
            Assert.True(p.WaitForExit(90000), "the host did not end");
            return (p.ExitCode, output.Result + err.Result);
        }

        /// <summary>The host's answers so far: a screen, or a line saying a command did nothing.</summary>
        static int Answers(System.Text.StringBuilder output)
        {
            lock (output)
            {
                var o = output.ToString();
                return new[] { "==== screen", "no text box in focus", "no such view", "unknown key", "no file picker open" }.Sum(a => (o.Length - o.Replace(a, "").Length) / a.Length);
            }
        }

        /// <summary>
        /// Runs the host and types each step's lines as a person does, one at a time (what the
        /// program posts to the UI thread runs before the next key); after a step its check runs.
        /// </summary>
        internal static (int exitCode, string output) RunHostPaced(string data, params (string[] lines, Action check)[] steps) =>
            RunHostPaced(new[] { "/data", data }, steps);

        /// <summary>the same, with these launch parameters</summary>
        internal static (int exitCode, string output) RunHostPaced(string[] args, params (string[] lines, Action check)[] steps)
        {
            var psi = HostProcess.StartInfo(args);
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
                    if (output.ToString().Contains("Sp.MA Started"))
                        break;
                Thread.Sleep(50);
            }
            Exception failed = null;
            foreach (var (lines, check) in steps)
            {
                foreach (var l in lines)
                {
                    // as a person types: the next key once the screen of this one is shown, so what
                    // the program posts to the UI thread meanwhile runs before it
                    int shown = Answers(output);
                    p.StandardInput.WriteLine(l);
                    for (int i = 0; i < 100 && Answers(output) == shown; i++)
                        Thread.Sleep(50);
                }
                try { check?.Invoke(); }
                catch (Exception ex) { failed = ex; break; }
            }
            p.StandardInput.WriteLine("quit");
            p.StandardInput.Close();
            Assert.True(p.WaitForExit(60000), "the host did not end");
            p.WaitForExit();
            if (failed != null)
                lock (output)
                    throw new Xunit.Sdk.XunitException(failed.Message + "\n" + output);
            lock (output)
                return (p.ExitCode, output.ToString());
        }

        /// <summary>Waits up to 10 s for the file to hold the text.</summary>
        internal static void WaitForText(string file, string text)
        {
            for (int i = 0; i < 100 && !(File.Exists(file) && File.ReadAllText(file).Contains(text)); i++)
                Thread.Sleep(100);
            Assert.Contains(text, File.Exists(file) ? File.ReadAllText(file) : "");
        }

        internal static string NewDataFolder() => Path.Combine(Path.GetTempPath(), "uidlg-test-" + Guid.NewGuid().ToString("N"));

        static string[] Screens(string output) => output.Split("==== screen").Skip(1).ToArray();

        static string Mode(string screen) => screen.Substring(screen.IndexOf("left side: ") + 11).Split(' ')[0];

        [Fact]
        public void EverySourceWithSettingsOpensItsPanelAndCancelLeavesTheSourcesAsTheyWere()
        {
            // Row of the source in the list (a fresh start) and the panel its settings open in.
            var rows = new (int row, string mode)[]
            {
                (2, "IPTV_Properties"), (3, "InternetTVProperties"), (5, "IPTV_IptvOrg"), (6, "OTTProperties"), (7, "Xtream_IptvOrgPrototype_IPTV_Xtream"),
                (8, "IPTV_VodList"), (9, "IPTV_VodFilesFolder"), (10, "OTTProperties"), (11, "IPTV_Properties"), (14, "IPTV_PelroFen"),
                (21, "LocalFolderProperties"), (24, "BlindSearchParams"), (25, "YoutubeProviderProperties"), (26, "DVB_OverIP"),
                (27, "Sat2IpProperties"), (28, "ProgMediaClientProperties"),
            };
            var lines = new List<string>();
            foreach (var r in rows)
            {
                lines.AddRange(Enumerable.Repeat("Down", r.row));
                lines.Add("Enter");
                lines.Add("click #Button_Cancel");
            }
            lines.Add("quit");
            var data = NewDataFolder();
            var (exitCode, output) = RunHost(data, lines);
            try
            {
                Assert.True(exitCode == 0, output);
                Assert.DoesNotContain("UI thread:", output);
                var screens = Screens(output);
                // the start, then per source: its row, its panel, back in the TV sources
                int s = 1;
                foreach (var r in rows)
                {
                    s += r.row;
                    Assert.Equal(r.mode, Mode(screens[s]));
                    Assert.Equal("TvSources", Mode(screens[s + 1]));
                    s += 2;
                }
                // no source was switched on
                Assert.DoesNotContain("[x]", screens[screens.Length - 1]);
            }
            finally
            {
                try { Directory.Delete(data, true); } catch (IOException) { }
            }
        }

        [Fact]
        public void AnM3uSourceIsAddedEditedWithCancelAndWithOkAndRemoved()
        {
            var data = NewDataFolder();
            var m3u = Path.Combine(Path.GetTempPath(), "uidlg-" + Guid.NewGuid().ToString("N") + ".m3u");
            var other = Path.Combine(Path.GetTempPath(), "uidlg-other.m3u");
            File.WriteAllText(m3u, "#EXTM3U\n#EXTINF:-1,Chan One\nhttp://127.0.0.1:9/one.ts\n#EXTINF:-1,Chan Two\nhttp://127.0.0.1:9/two.ts\n");
            var m3u2 = Path.ChangeExtension(m3u, ".2.m3u");
            File.WriteAllText(m3u2, "#EXTM3U\n#EXTINF:-1,Chan Three\nhttp://127.0.0.1:9/three.ts\n");
            var tree = Path.Combine(data, "DiseqTree.ini");
            try
            {
                var (exitCode, output) = RunHostPaced(data,
                    // the playlist source: its properties, the URL box's menu, Edit, the URL; OK, then OK of the TV sources
                    (new[] { "Down", "Down", "Enter", "Enter", "Enter", "type " + m3u, "click #Button_OK", "click #Button_OK" }, () =>
                    {
                        WaitForText(tree, "Url=" + m3u);
                        var chBase = Directory.GetFiles(Path.Combine(data, "Channels"), "ChBase-*.chb");
                        Assert.Single(chBase);
                        WaitForText(chBase[0], "Chan Two");
                    }),
                    // Settings, TV sources, the source: another URL, Cancel
                    (new[] { "click #Settings", "click #TV Sources", "Down", "Down", "Enter", "Enter", "Enter", "type " + other, "click #Button_Cancel" }, () =>
                    {
                        Assert.Contains("Url=" + m3u, File.ReadAllText(tree));
                        Assert.DoesNotContain(other, File.ReadAllText(tree));
                    }),
                    // the source again: the other list, OK, OK of the TV sources
                    (new[] { "Down", "Down", "Enter", "Enter", "Enter", "type " + m3u2, "click #Button_OK", "click #Button_OK" }, () =>
                    {
                        WaitForText(tree, "Url=" + m3u2);
                        WaitForText(Directory.GetFiles(Path.Combine(data, "Channels"), "ChBase-*.chb")[0], "Chan Three");
                    }),
                    // the source again: disable it, confirm (the panel goes back to the TV sources); OK of the TV sources
                    (new[] { "click #Settings", "click #TV Sources", "Down", "Down", "Enter", "click #Disable of a source", "Enter" }, () => Thread.Sleep(700)),
                    (new[] { "click #Button_OK" }, () =>
                    {
                        for (int i = 0; i < 50 && File.ReadAllText(tree).Contains("Url="); i++)
                            Thread.Sleep(100);
                        Assert.DoesNotContain("Url=", File.ReadAllText(tree));
                    }));
                Assert.True(exitCode == 0, output);
                Assert.DoesNotContain("UI thread:", output);
                // the panel of the source showed the URL and the caption made from it
                Assert.Contains("NativeEntry: [" + m3u + "_]", output);
                Assert.Contains("NativeEntry: [" + Path.GetFileNameWithoutExtension(m3u) + "_]", output);
                Assert.Contains("#Do you want to disable of source", output);
            }
            finally
            {
                try { Directory.Delete(data, true); } catch (IOException) { }
                File.Delete(m3u);
                File.Delete(m3u2);
            }
        }
    }
}
