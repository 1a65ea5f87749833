using Xunit;

namespace Tests.UIDialogs
{
    /// <summary>
    /// The TV sources screen of the running program (the Linux host): each source's properties
    /// panel, OK and Cancel.
    /// </summary>
    public class TvSourcesDialogTests
    {
        /// <summary>Waits up to 10 s for the file to hold the text.</summary>
        internal static void WaitForText(string file, string text)
        {
            for (int i = 0; i < 100 && !(File.Exists(file) && File.ReadAllText(file).Contains(text)); i++)
                Thread.Sleep(100);
            Assert.Contains(text, File.Exists(file) ? File.ReadAllText(file) : "");
        }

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
            var data = HostSession.NewDataDir();
            try
            {
                using var h = HostSession.Start(data);
                // per source: its row, its panel, back in the TV sources
                foreach (var r in rows)
                {
                    h.SendEach(Enumerable.Repeat("Down", r.row).ToArray());
                    Assert.Equal(r.mode, Mode(h.Send("Enter", "====")));
                    Assert.Equal("TvSources", Mode(h.Send("click #Button_Cancel", "====")));
                }
                // no source was switched on
                Assert.DoesNotContain("[x]", h.LastScreen);
                h.QuitClean();
            }
            finally
            {
                try { Directory.Delete(data, true); } catch (IOException) { }
            }
        }

        [Fact]
        public void AnM3uSourceIsAddedEditedWithCancelAndWithOkAndRemoved()
        {
            var data = HostSession.NewDataDir();
            var m3u = Path.Combine(Path.GetTempPath(), "uidlg-" + Guid.NewGuid().ToString("N") + ".m3u");
            var other = Path.Combine(Path.GetTempPath(), "uidlg-other.m3u");
            File.WriteAllText(m3u, "#EXTM3U\n#EXTINF:-1,Chan One\nhttp://127.0.0.1:9/one.ts\n#EXTINF:-1,Chan Two\nhttp://127.0.0.1:9/two.ts\n");
            var m3u2 = Path.ChangeExtension(m3u, ".2.m3u");
            File.WriteAllText(m3u2, "#EXTM3U\n#EXTINF:-1,Chan Three\nhttp://127.0.0.1:9/three.ts\n");
            var tree = Path.Combine(data, "DiseqTree.ini");
            try
            {
                using var h = HostSession.Start(data);
                // the playlist source: its properties, the URL box's menu, Edit, the URL; OK, then OK of the TV sources
                h.SendEach("Down", "Down", "Enter", "Enter", "Enter", "type " + m3u, "click #Button_OK", "click #Button_OK");
                WaitForText(tree, "Url=" + m3u);
                // the channel base is written after the source's settings, once the list is imported
                var channels = Path.Combine(data, "Channels");
                h.WaitFor(o => Directory.Exists(channels) && Directory.GetFiles(channels, "ChBase-*.chb").Length > 0);
                var chBase = Directory.GetFiles(channels, "ChBase-*.chb");
                Assert.Single(chBase);
                WaitForText(chBase[0], "Chan Two");
                // Settings, TV sources, the source: another URL, Cancel
                h.SendEach("click #Settings", "click #TV Sources", "Down", "Down", "Enter", "Enter", "Enter", "type " + other, "click #Button_Cancel");
                Assert.Contains("Url=" + m3u, File.ReadAllText(tree));
                Assert.DoesNotContain(other, File.ReadAllText(tree));
                // the source again: the other list, OK, OK of the TV sources
                h.SendEach("Down", "Down", "Enter", "Enter", "Enter", "type " + m3u2, "click #Button_OK", "click #Button_OK");
                WaitForText(tree, "Url=" + m3u2);
                WaitForText(Directory.GetFiles(Path.Combine(data, "Channels"), "ChBase-*.chb")[0], "Chan Three");
                // the source again (the settings menu is still open): disable it, confirm (the panel goes back to the TV sources); OK of the TV sources
                h.SendEach("click #TV Sources", "Down", "Down", "Enter", "click #Disable of a source");
                h.Send("Enter", "left side: TvSources", "Shift");
                h.Send("click #Button_OK", "====");
                for (int i = 0; i < 50 && File.ReadAllText(tree).Contains("Url="); i++)
                    Thread.Sleep(100);
                Assert.DoesNotContain("Url=", File.ReadAllText(tree));
                var output = h.QuitClean();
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

        /// <summary>
        /// The video folder source saved with a folder that is missing: at the next start, the folder
        /// now there, it gets its list; its folder changed to another in TV sources, OK, OK, it gets the
        /// other folder's files, and that file plays.
        /// </summary>
        [Fact]
        public void AFolderSourceSavedWithAMissingFolderGetsItsListOnceTheFolderIsThereAndWhenItsFolderChanges()
        {
            var data = HostSession.NewSilentDataDir();
            string one = data + "-one", two = data + "-two", channels = Path.Combine(data, "Channels");
            bool Saved(string clip) => Directory.GetFiles(channels, "ChBase-*.chb").Any(f => File.ReadAllText(f).Contains(clip));
            try
            {
                using (var h = new HostSession(data))
                {
                    h.WaitFor("left side: TvSources");
                    h.SendEach("click #My Video folder", "click _", "type " + one, "click #Button_OK");
                    h.Send("click #Button_OK", "#Action_ChannelList");
                    h.QuitClean();
                }
                Directory.CreateDirectory(one);
                Directory.CreateDirectory(two);
                foreach (var f in new[] { Path.Combine(one, "first.mkv"), Path.Combine(two, "clip_a.mkv"), Path.Combine(two, "clip_b.mp4") })
                    File.WriteAllBytes(f, ServedFolder.Video(5));
                using var h2 = new HostSession(data);
                h2.WaitFor(_ => Saved("first"), "F11");
                h2.Send("Ctrl, T", "left side: TvSources");
                h2.SendEach("click #My Video folder", "click " + one + "_", "type " + two, "click #Button_OK", "click #Button_OK");
                h2.WaitFor(_ => Saved("clip_b"), "F11");
                h2.Send("click #Action_ChannelList", "#My Video folder");
                h2.Send("click #My Video folder", "- clip_b");
                h2.Send("Enter", "CaptionLabel: clip_a", "F11");
                Assert.Contains("right side: Video2", h2.LastScreen);
                h2.QuitClean();
            }
            finally
            {
                foreach (var d in new[] { data, one, two })
                    try { Directory.Delete(d, true); } catch (IOException) { }
            }
        }
    }
}
