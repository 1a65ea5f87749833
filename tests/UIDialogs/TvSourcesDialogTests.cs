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
            var bin = new DirectoryInfo(Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory));
            var dir = bin;
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs", "Host")))
                dir = dir.Parent;
            var config = bin.Parent.Name;
            var dll = Path.Combine(dir.FullName, "stubs", "Host", "bin", config, "net10.0", "Host.dll");
            var psi = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
            foreach (var a in new[] { dll, "/data", data })
                psi.ArgumentList.Add(a);
            using var p = Process.Start(psi);
            var err = p.StandardError.ReadToEndAsync();
            var output = p.StandardOutput.ReadToEndAsync();
            foreach (var l in lines)
                p.StandardInput.WriteLine(l);
            p.StandardInput.Close();
            Assert.True(p.WaitForExit(90000), "the host did not end");
            return (p.ExitCode, output.Result + err.Result);
        }

        static string NewDataFolder() => Path.Combine(Path.GetTempPath(), "uidlg-test-" + Guid.NewGuid().ToString("N"));

        static string[] Screens(string output) => output.Split("==== screen").Skip(1).ToArray();

        static string Mode(string screen) => screen.Substring(screen.IndexOf("left side: ") + 11).Split(' ')[0];

        [Fact]
        public void EverySourceWithSettingsOpensItsPanelAndCancelLeavesTheSourcesAsTheyWere()
        {
            // Row of the source in the list (a fresh start) and the panel its settings open in.
            var rows = new (int row, string mode)[]
            {
                (1, "IPTV_Properties"), (2, "InternetTVProperties"), (4, "IPTV_IptvOrg"), (5, "OTTProperties"), (6, "XtreamCustom"),
                (7, "IPTV_VodList"), (8, "IPTV_VodFilesFolder"), (9, "OTTProperties"), (10, "IPTV_Properties"), (13, "IPTV_PelroFen"),
                (20, "LocalFolderProperties"), (23, "BlindSearchParams"), (24, "YoutubeProviderProperties"), (25, "DVB_OverIP"),
                (26, "Sat2IpProperties"), (27, "ProgMediaClientProperties"),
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
    }
}
