using Xunit;
using static Tests.HostSession;

namespace Tests.UIDialogs
{
    /// <summary>Rows of the options pages on the Linux host: number rows and the key binding rows.</summary>
    public class OptionRowsHostTests
    {
        /// <summary>The proxy port row shows the port and takes it typed; it is kept after a restart.</summary>
        [Fact]
        public void TheProxyPortIsShownAndSetByTyping()
        {
            var data = HostSession.NewDataDir();
            Directory.CreateDirectory(data);
            var (exitCode, output) = Run(data, null, "Home", "click #Settings", "click #Options", "click #Network", "click #Proxy",
                "click #Port", "3", "1", "2", "8", "click #Button_OK");
            Assert.True(exitCode == 0, output);
            Assert.Contains("CaptionLabel: #Port\nCaptionLabel: 8080\n", output.Replace("\r", ""));
            (exitCode, output) = Run(data, null, "Home", "click #Settings", "click #Options", "click #Network");
            Assert.True(exitCode == 0, output);
            Assert.Contains("CaptionLabel: #Port\nCaptionLabel: 3128\n", output.Replace("\r", ""));
            try { Directory.Delete(data, true); } catch { }
        }

        /// <summary>OK on the audio page with the LibVLC engine keeps the stored "AGC only by first period" flag.</summary>
        [Fact]
        public void OkOnTheAudioPageKeepsTheAgcFirstPeriodFlagOfAnotherEngine()
        {
            var data = HostSession.NewSilentDataDir("\n[ProgEngine]\nEnabled=4\n");
            File.WriteAllText(Path.Combine(data, "ProgTV.ini"), "[AudioProcessor]\nAgcOnlyFirstPeriud=1\n");
            var (exitCode, output) = Run(data, null, "Home", "click #Settings", "click #Options", "click #Options_Audio", "click #Button_OK");
            Assert.True(exitCode == 0, output);
            Assert.Contains("AgcOnlyFirstPeriud=1", File.ReadAllText(Path.Combine(data, "ProgTV.ini")));
            try { Directory.Delete(data, true); } catch { }
        }

        /// <summary>Out of Windows codecs mode the options root offers no Codecs page (its codecs are not loaded).</summary>
        [Fact]
        public void TheOptionsRootOffersNoCodecsPageOutOfCodecsMode()
        {
            var data = HostSession.NewDataDir();
            var (exitCode, output) = Run(data, null, "Home", "click #Settings", "click #Options");
            Assert.True(exitCode == 0, output);
            Assert.Contains("CaptionLabel: #Color\nCaptionLabel: #Options_Playback\n", output.Replace("\r", ""));
            try { Directory.Delete(data, true); } catch { }
        }

        /// <summary>Each row of the key binding page names its action beside its keys.</summary>
        [Fact]
        public void EachBindRowNamesItsAction()
        {
            var data = HostSession.NewDataDir();
            Directory.CreateDirectory(data);
            var (exitCode, output) = Run(data, null, "Home", "click #Settings", "click #Options", "click #Options_Controls", "click #Options_Bind_Keys");
            Assert.True(exitCode == 0, output);
            Assert.Contains("left side: Options_Controls_Bind", output);
            Assert.Contains("CaptionLabel: #Action_Guide\nDescriptionLabel: Guide\n", output.Replace("\r", ""));
            try { Directory.Delete(data, true); } catch { }
        }
    }
}
