using System.Diagnostics;
using Xunit;

namespace Tests.Host
{
    /// <summary>
    /// The program as a person starts it: the Linux host, keys on standard input, the screen as text.
    /// </summary>
    public class StartTests
    {
        static (int exitCode, string output) RunHost(params string[] lines)
        {
            var data = Path.Combine(Path.GetTempPath(), "host-test-" + Guid.NewGuid().ToString("N"));
            var psi = HostProcess.StartInfo("/data", data);
            using var p = Process.Start(psi);
            var err = p.StandardError.ReadToEndAsync();
            foreach (var l in lines)
                p.StandardInput.WriteLine(l);
            p.StandardInput.Close();
            var output = p.StandardOutput.ReadToEndAsync();
            Assert.True(p.WaitForExit(90000), "the host did not end");
            return (p.ExitCode, output.Result + err.Result);
        }

        [Fact]
        public void WithNoChannelsTheStartOpensTvSourcesWhereKeysOpenASourceAndQuitEnds()
        {
            var (exitCode, output) = RunHost("Down", "Down", "Enter", "quit");
            Assert.True(exitCode == 0, output);
            var screens = output.Split("==== screen").Skip(1).ToArray();
            Assert.Equal(4, screens.Length);
            Assert.Contains("left side: TvSources", screens[0]);
            string Focused(string screen) => screen.Substring(screen.IndexOf("[focus]"), 120);
            Assert.NotEqual(Focused(screens[0]), Focused(screens[1]));
            Assert.Contains("left side: IPTV_Properties", screens[3]);
            Assert.DoesNotContain("UI thread:", output);
        }

        [Fact]
        public void SettingsOptionsListsTheOptionsPagesAndOpensOne()
        {
            var (exitCode, output) = RunHost("Home", "Down", "Down", "Down", "Down", "Down", "Enter", "Down", "Enter", "Down", "Enter", "quit");
            Assert.True(exitCode == 0, output);
            var screens = output.Split("==== screen");
            Assert.Contains("#Options_UserInterface", screens[^2]);
            Assert.Contains("left side: Options_ChannelList", screens[^1]);
        }
    }
}
