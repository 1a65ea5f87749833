using Xunit;

namespace Tests.Host
{
    /// <summary>
    /// The program as a person starts it: the Linux host, keys on standard input, the screen as text.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void WithNoChannelsTheStartOpensTvSourcesWhereKeysOpenASourceAndQuitEnds()
        {
            var (exitCode, output) = HostSession.Run(HostSession.NewDataDir(), null, "Down", "Down", "Enter");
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
            var (exitCode, output) = HostSession.Run(HostSession.NewDataDir(), null, "Home", "Down", "Down", "Down", "Down", "Down", "Enter", "Down", "Enter", "Down", "Enter");
            Assert.True(exitCode == 0, output);
            var screens = output.Split("==== screen");
            Assert.Contains("#Options_UserInterface", screens[^2]);
            Assert.Contains("left side: Options_ChannelList", screens[^1]);
        }
    }
}
