using Xunit;

namespace Tests.Host
{
    /// <summary>
    /// Playback on the native engine (its stand-in on the host, chosen in the playback options): a
    /// local audio file, and the record key on a channel it plays.
    /// </summary>
    public class NativeEngineHostTests
    {
        const string NativeEngine = "[ProgEngine]\nEnabled=1\n";

        /// <summary>
        /// An audio file given at start opens the radio view with its name; another one chosen through
        /// File → Open file takes its place, and so does the next one opened from the main menu.
        /// </summary>
        [Fact]
        public void AnAudioFileGivenAtStartOrOpenedPlaysWithItsName()
        {
            var data = HostSession.NewSilentDataDir(NativeEngine);
            foreach (var name in new[] { "song.wav", "other.wav" })
                File.WriteAllBytes(Path.Combine(data, name), ServedFolder.Wav(1));
            using var h = new HostSession(data, Path.Combine(data, "song.wav"));
            h.WaitFor(o => o.Contains(HostSession.ScreenEnd) && h.LastScreen.Contains("right side: Radio") && h.LastScreen.Contains("CaptionLabel: song.wav"), "Focus");
            foreach (var (key, name) in new[] { ("Escape", "other.wav"), ("Home", "song.wav") })
            {
                h.SendEach(key, "click #File");
                h.Send("click #OpenChannel", "file picker open");
                h.WaitFor(HostSession.ScreenEnd);
                h.Send("pick " + Path.Combine(data, name), s => s.Contains("right side: Radio") && s.Contains("CaptionLabel: " + name), "Focus");
            }
            h.QuitClean();
            try { Directory.Delete(data, true); } catch { }
        }

        /// <summary>
        /// The record key on a channel of a list runs on to the licence check, which refuses while
        /// the program is not registered.
        /// </summary>
        [Fact]
        public void TheRecordKeyOnAChannelEndsInTheLicenceRefusal()
        {
            var data = HostSession.NewSilentDataDir(NativeEngine);
            var m3u = data + "-list.m3u";
            File.WriteAllText(m3u, "#EXTM3U\n#EXTINF:-1 tvg-chno=\"1\",Chan One\nhttp://127.0.0.1:9/one.ts\n");
            using var h = new HostSession(data, m3u);
            h.WaitFor("#Do you wish use this file like list of channels");
            h.Send("Enter", "left side: IPTV_Properties");
            h.SendEach("click #Button_OK", "click #Action_ChannelList", "click #CustomM3uList");
            h.Send("Enter", "CaptionLabel: 1. Chan One", "Focus");
            h.Send("MediaRecord", "#Registration_Invalid_or_expired_license");
            h.QuitClean();
            ImportedList.Delete(data);
        }
    }
}
