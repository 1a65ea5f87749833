using Xunit;

namespace Tests.UIOsd
{
    /// <summary>
    /// The OSD of the running program (Linux host, LibVLC): channel info after a channel switch,
    /// the volume panel after a volume change and mute, the pause state of a file; on the native
    /// engine's stand-in, the radio OSD's visualisation styles.
    /// </summary>
    public class OsdHostTests
    {
        [Fact]
        public void TheOsdShowsTheChannelAfterASwitchTheVolumeAndMuteAndThePauseOfAFile()
        {
            var video = ServedFolder.Video(80);
            using var server = new ServedFolder();
            server.Put("one.y4m", video);
            server.Put("two.y4m", video);
            string url = server.Root + "/";
            var data = HostSession.NewSilentDataDir();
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
                using var h = new HostSession(new Dictionary<string, string> { ["UIOSD_RUN"] = clip }, data, m3u);
                h.WaitFor("#Do you wish use this file like list of channels");
                h.Send("Enter", "osd done");
                Assert.True(h.Quit() == 0, h.Output);
                var output = h.Output;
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

        /// <summary>
        /// From the first start: the music folder source (its folder typed in), the native engine and
        /// touch controls chosen in the options; its file plays as radio, and the radio OSD's
        /// visualisation button lists "disabled" and the styles. A chosen style is shown in the radio
        /// view, another takes its place, "disabled" takes it away.
        /// </summary>
        [Fact]
        public void TheRadioViewShowsTheVisualisationStyleChosenFromItsOsd()
        {
            var data = HostSession.NewDataDir();
            var music = data + "-music";
            Directory.CreateDirectory(music);
            Tests.Host.HostSessionTests.WriteMp3(Path.Combine(music, "song.mp3"));
            try
            {
                using var h = new HostSession(data);
                h.WaitFor("left side: TvSources");
                h.Send("click #My Music folder", "left side: LocalFolderProperties");
                h.Send("click _", "====");
                h.Send("type " + music, music + "_]");
                h.Send("click #Button_OK", "left side: TvSources");
                h.Send("click #Button_OK", "#Action_ChannelList");
                h.Send("click #Settings", "#Options");
                h.Send("click #Options", "#Options_Playback");
                h.Send("click #Options_Playback", "left side: Options_Player");
                h.Send("click #Engine", "CaptionLabel: ProgDVB Engine");
                h.Send("click ProgDVB Engine", "Label: ProgDVB Engine");
                h.Send("click #Button_OK", "#Options_Controls");
                h.Send("click #Options_Controls", "#More options");
                h.Send("click #More options", "#UseTouchControlLabel");
                h.Send("click #UseTouchControlLabel", "#UseTouchControlLabel\nCheckImageView: [x]");
                h.Send("click #Button_OK", "#Options_Controls");
                h.Send("Home", "#Action_ChannelList");
                h.Send("click #Action_ChannelList", "#My Music folder");
                h.Send("click #My Music folder", "- song");
                Assert.Contains("right side: Radio", h.Send("Enter", "<IndicatorToggleSpectr>", "Shift"));
                Assert.Contains("CaptionLabel: #Subtitles_Disabled\nCaptionLabel: Modern waveform\nCaptionLabel: Mirror equalizer\nCaptionLabel: Circular spectrum\n" +
                    "CaptionLabel: Digital rain\nCaptionLabel: DNA helix\nCaptionLabel: High density neon wave\nCaptionLabel: Neon fountain\n", h.Send("click IndicatorToggleSpectr", "Neon fountain").Replace("[focus]\n", ""));
                h.Send("click Neon fountain", "AudioVisualizationItem_NeonFountain: (drawing)");
                h.Send("click IndicatorToggleSpectr", "Mirror equalizer");
                Assert.DoesNotContain("NeonFountain", h.Send("click Mirror equalizer", "AudioVisualizationItem_MirrorEqualizer: (drawing)").Split("==== screen")[^1]);
                h.Send("click IndicatorToggleSpectr", "#Subtitles_Disabled");
                Assert.DoesNotContain("AudioVisualizationItem", h.Send("click #Subtitles_Disabled", "\n====\n").Split("==== screen")[^1]);
                h.QuitClean();
            }
            finally
            {
                try { Directory.Delete(data, true); Directory.Delete(music, true); } catch { }
            }
        }
    }
}
