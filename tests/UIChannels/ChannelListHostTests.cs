using Xunit;

namespace Tests.UIChannels
{
    /// <summary>
    /// The channel list as a person uses it: the Linux host, keys on standard input, the screen as text.
    /// </summary>
    public class ChannelListHostTests
    {
        /// <summary>Each text is found in the output after the one before it.</summary>
        static void InOrder(string output, params string[] texts)
        {
            int at = 0;
            foreach (var t in texts)
            {
                int i = output.IndexOf(t, at);
                Assert.True(i >= 0, "not found after " + at + ": " + t + "\n" + output);
                at = i + t.Length;
            }
        }

        [Fact]
        public void AnM3uGivenAtStartBecomesAListWhoseFoldersOpenAndWhoseChannelsPlayAndSwitchByKeysAndNumbers()
        {
            // the program offers the file as a list of channels; OK, then OK in the source's properties
            var (data, m3u, output) = ImportedList.Make(ThreeChannels);
            Assert.DoesNotContain("UI thread:", output);
            InOrder(output, "#Do you wish use this file like list of channels", "left side: IPTV_Properties", m3u);

            // the next start shows the channel lists (the start option "channel list")
            // the list: its folders by group-title; the folder News; the back arrow (Up from the first row, Enter)
            // goes up to the list; Down, Down, Enter: News again; Enter plays the channel, then channel + and channel -
            (int exitCode, output, _) = HostSession.Run(data, null, ("Enter", "- News"), ("Down", HostSession.ScreenEnd), ("Enter", "- 2. Chan Two"), ("Up", HostSession.ScreenEnd), ("Enter", "LeftMenuCaptionView: #CustomM3uList"),
                ("Down", HostSession.ScreenEnd), ("Down", HostSession.ScreenEnd), ("Enter", "LeftMenuCaptionView: News"), ("Enter", "CaptionLabel: 1. Chan One"),
                ("ChannelUp", "CaptionLabel: 2. Chan Two"), ("ChannelDown", "CaptionLabel: 1. Chan One"),
                ("3", "#Playback_AskSearchByNumber"), ("Enter", "- 3. Chan Three"), ("Enter", "left side: None  right side: Video2"));
            Assert.True(exitCode == 0, output);
            Assert.DoesNotContain("UI thread:", output);
            InOrder(output,
                "left side: ChannelList_TvRadio", "- #CustomM3uList",
                // the list: its folders by group-title
                "- Music", "- News",
                // the folder News
                "LeftMenuCaptionView: News", "- 1. Chan One", "- 2. Chan Two",
                // the back arrow (Up from the first row, Enter) goes up to the list; Down, Down, Enter: News again
                "LeftMenuCaptionView: #CustomM3uList", "- Music", "LeftMenuCaptionView: News",
                // Enter played the channel: the video panel and the OSD with its name
                "right side: Video2", "CaptionLabel: 1. Chan One",
                // channel + and channel -
                "CaptionLabel: 2. Chan Two",
                "CaptionLabel: 1. Chan One",
                // the first digit shows the hint; after its OK the number 3 has found the channel of the
                // other folder and Enter plays it
                "#Playback_AskSearchByNumber", "- 3. Chan Three", "left side: None  right side: Video2", "CaptionLabel: 3. Chan Three");
            Assert.DoesNotContain("left side: Menu", output);
            ImportedList.Delete(data);
        }

        [Fact]
        public void AnAdultChannelPickedInTheListAsksThePasswordOverItRefusesAWrongOneAndPlaysWithTheRightOne()
        {
            var (data, _, _) = ImportedList.Make(ThreeChannels, "[ParentControl]\nPassword=1234\n");
            try
            {
                // Chan One marked adult from its long-press menu (the password asked over the menu)
                var (exitCode, output, _) = HostSession.Run(data, null, ("Enter", "- News"), ("Down", HostSession.ScreenEnd), ("Enter", "- 2. Chan Two"),
                    ("long Enter", "#Adult channel"), ("click #Adult channel", "#Parent Password"), ("click #Parent Password", HostSession.ScreenEnd),
                    ("type 1234", "NativeEntry: [1234_]"), ("Enter", HostSession.ScreenEnd));
                Assert.True(exitCode == 0, output);

                // the next start: Chan One picked in the list asks the password over the list, its box in focus
                using var h = new HostSession(data);
                h.WaitFor(HostSession.ScreenEnd);
                h.Steps(("Enter", "- News"), ("Down", HostSession.ScreenEnd), ("Enter", "- 2. Chan Two"));
                foreach (var (password, plays) in new[] { ("9999", false), ("1234", true) })
                {
                    Assert.Contains("- 1. Chan One", h.Send("Enter", x => x.Contains("#Parent Password\n[focus]\nNativeEntry: [_]"), "F11"));
                    h.Send("type " + password, "NativeEntry: [" + password + "_]");
                    var s = h.Send("Enter", x => !x.Contains("#Parent Password") && (!plays || x.Contains("CaptionLabel: 1. Chan One")), "F11");
                    Assert.Equal(plays, s.Contains("right side: Video2"));
                }
                h.QuitClean();
            }
            finally
            {
                ImportedList.Delete(data);
            }
        }

        [Fact]
        public void DigitAndLetterKeysTypeIntoTheFocusedBoxSoTwoDigitsPlayChannelTenAndLettersSearch()
        {
            var (data, _, _) = ImportedList.Make("#EXTM3U\n" + string.Concat(Enumerable.Range(1, 10).Select(i =>
                $"#EXTINF:-1 tvg-chno=\"{i}\",{(i < 10 ? "Chan " + i : "Zulu")}\nhttp://127.0.0.1:9/{i}.ts\n")), hintsOff: "c");
            try
            {
                // 1 opens the number box with its digit, the key 0 is typed into it: channel 10 plays;
                // then C and H over the video: the search box holds both and finds the channels named so
                using var h = new HostSession(data);
                h.WaitFor(HostSession.ScreenEnd);
                h.Steps(("1", "NativeEntry: [1_]"), ("0", "NativeEntry: [10_]"));
                h.Send("F11", x => !x.Contains("- 1. Chan 1"), "F11");
                h.Send("Enter", x => x.Contains("right side: Video2") && x.Contains("CaptionLabel: 10. Zulu"), "F11");
                h.Steps(("C", "NativeEntry: [c_]"), ("H", "NativeEntry: [ch_]"));
                Assert.Contains("- 9. Chan 9", h.Send("F11", x => !x.Contains("- 10. Zulu"), "F11"));
                h.QuitClean();
            }
            finally
            {
                ImportedList.Delete(data);
            }
        }

        internal const string ThreeChannels = "#EXTM3U\n#EXTINF:-1 tvg-chno=\"1\" group-title=\"News\",Chan One\nhttp://127.0.0.1:9/one.ts\n" +
            "#EXTINF:-1 tvg-chno=\"2\" group-title=\"News\",Chan Two\nhttp://127.0.0.1:9/two.ts\n" +
            "#EXTINF:-1 tvg-chno=\"3\" group-title=\"Music\",Chan Three\nhttp://127.0.0.1:9/three.ts\n";
    
        /// <summary>An M3U list of three channels in two folders, given at start; the next starts show the channel lists.</summary>
        static (string data, string m3u, string output) Imported() => ImportedList.Make("#EXTM3U\n#EXTINF:-1 tvg-chno=\"1\" group-title=\"News\",Alpha\nhttp://127.0.0.1:9/1.ts\n" +
            "#EXTINF:-1 tvg-chno=\"2\" group-title=\"News\",Bravo\nhttp://127.0.0.1:9/2.ts\n" +
            "#EXTINF:-1 tvg-chno=\"3\" group-title=\"Sport\",Golf\nhttp://127.0.0.1:9/3.ts\n", "[ChList]\nShowMostPopular=1\n");

        [Fact]
        public void PlayedChannelsFillMostPopularAndHistoryWhichOpenAtTheirOwnTopAndWhoseMenuClearsTheHistory()
        {
            var (data, m3u, _) = Imported();
            try
            {
                // Alpha, Golf, Alpha again, by their numbers
                var (exitCode, output, steps) = HostSession.Run(data, null, ("1", "#Playback_AskSearchByNumber"), ("Enter", "- 1. Alpha"), ("Enter", "left side: None"),
                    ("3", "- 3. Golf"), ("Enter", "left side: None"), ("1", "- 1. Alpha"), ("Enter", "left side: None"));
                Assert.True(exitCode == 0, output);

                // the next start shows the folder News of the list: its Alpha plays; the most popular list from the main menu
                (exitCode, output, steps) = HostSession.Run(data, null, ("Enter", "left side: None"), ("Menu", "#Main menu"), ("click #Main menu", "#Action_ChannelList"),
                    ("click #Action_ChannelList", "#ChannelListCaption_MostPopular"), ("click #ChannelListCaption_MostPopular", "LeftMenuCaptionView: #ChannelListCaption_MostPopular"));
                Assert.True(exitCode == 0, output);
                Assert.DoesNotContain("Exception", output);
                // the most played first, the channel never played left out; the list's own caption (not the folder News)
                var popular = steps[^1].Split("==== screen")[^1];
                InOrder(popular, "LeftMenuCaptionView: #ChannelListCaption_MostPopular", "- 1. Alpha", "- 3. Golf");
                Assert.DoesNotContain("Bravo", popular);

                // the history: the channels just played, the newest first; its menu clears it, and the first list shows
                (exitCode, output, steps) = HostSession.Run(data, null, ("Enter", "left side: None"), ("Menu", "#Main menu"), ("click #Main menu", "#Action_ChannelList"),
                    ("click #Action_ChannelList", "#History"), ("click #History", "LeftMenuCaptionView: #History"), ("Menu", "#Button_Clear"),
                    ("click #Button_Clear", "LeftMenuCaptionView: #ChannelListCaption_MostPopular"));
                Assert.True(exitCode == 0, output);
                Assert.DoesNotContain("Exception", output);
                InOrder(steps[4].Split("==== screen")[^1], "LeftMenuCaptionView: #History", "- 1. Alpha", "- 3. Golf");
            }
            finally
            {
                ImportedList.Delete(data);
            }
        }

        [Fact]
        public void ASearchFromTheMostPopularListFindsAChannelOfAnotherListOnlyWithSearchInAllLists()
        {
            var (data, m3u, _) = Imported();
            try
            {
                // Alpha plays (the most popular list then holds it alone); the next starts: that list from the main menu, the letter G
                var (exitCode, output, steps) = HostSession.Run(data, null, ("1", "#Playback_AskSearchByNumber"), ("Enter", "- 1. Alpha"), ("Enter", "left side: None"));
                Assert.True(exitCode == 0, output);
                var toPopularAndG = new[] { ("Enter", "left side: None"), ("Menu", "#Main menu"), ("click #Main menu", "#Action_ChannelList"),
                    ("click #Action_ChannelList", "#ChannelListCaption_MostPopular"), ("click #ChannelListCaption_MostPopular", "LeftMenuCaptionView: #ChannelListCaption_MostPopular"),
                    ("G", "NativeEntry: [g_]") };

                // the option is on (its default): Golf of the imported list is found
                (exitCode, output, steps) = HostSession.Run(data, null, toPopularAndG.Append(("F11", "- 3. Golf")).ToArray());
                Assert.True(exitCode == 0, output);

                // the option off: only the most popular list is searched, and it has no Golf
                new Tools.NetIniFile(new NoPCLImp.PclFileImp(Path.Combine(data, "ProgTV.win.ini")), true, null).WriteBool("UI", "SearchInAllLists", false);
                (exitCode, output, steps) = HostSession.Run(data, null, toPopularAndG.Append(("F11", "- #ChannelList_Empty")).ToArray());
                Assert.True(exitCode == 0, output);
                Assert.DoesNotContain("Golf", steps[^1]);
            }
            finally
            {
                ImportedList.Delete(data);
            }
        }

        [Fact]
        public void AGroupingAndASortChosenInOneOkOfTheListPropertiesShowTheGroupsWithTheirChannelsSorted()
        {
            // two folders whose channels stand out of name order in the source
            var (data, m3u, _) = ImportedList.Make("#EXTM3U\n#EXTINF:-1 group-title=\"News\",Zulu\nhttp://127.0.0.1:9/1.ts\n#EXTINF:-1 group-title=\"News\",Alpha\nhttp://127.0.0.1:9/2.ts\n" +
                "#EXTINF:-1 group-title=\"Sport\",Yankee\nhttp://127.0.0.1:9/3.ts\n#EXTINF:-1 group-title=\"Sport\",Bravo\nhttp://127.0.0.1:9/4.ts\n");
            try
            {
                // the list's properties (its menu): no grouping, OK; the list shows its channels as in the source;
                // the properties again: grouping by folder and sort by name, in one OK; the list shows its folders
                var (exitCode, output, steps) = HostSession.Run(data, null, ("Enter", "- News"), ("Menu", "#Properties"), ("click #Properties", "left side: ChannelList_Properties"),
                    ("click #GroupBy", "#GroupBy_None"), ("click #GroupBy_None", "Label: #GroupBy_None"), ("click #Button_OK", "left side: Menu"), ("Back", "- Zulu\n- Alpha\n- Yankee\n- Bravo"),
                    ("Menu", "#Properties"), ("click #Properties", "left side: ChannelList_Properties"), ("click #GroupBy", "#GroupBy_None"), ("click #Folder", "Label: #Folder"),
                    ("click #Sort By", "#SortBy_Name"), ("click #SortBy_Name", "Label: #SortBy_Name"), ("click #Button_OK", "left side: Menu"), ("Back", "- News\n- Sport"));
                Assert.True(exitCode == 0, output);
                Assert.DoesNotContain("UI thread:", output);

                // the next start: each folder's channels by name (Up from the first row, Enter goes up to the list)
                (exitCode, output, steps) = HostSession.Run(data, null, ("Enter", "- News"), ("Enter", "LeftMenuCaptionView: News"), ("Up", HostSession.ScreenEnd), ("Enter", "LeftMenuCaptionView: #CustomM3uList"),
                    ("Down", HostSession.ScreenEnd), ("Down", HostSession.ScreenEnd), ("Enter", "LeftMenuCaptionView: Sport"));
                Assert.True(exitCode == 0, output);
                Assert.DoesNotContain("UI thread:", output);
                InOrder(steps[1], "LeftMenuCaptionView: News", "- Alpha\n- Zulu\n");
                InOrder(steps[^1], "LeftMenuCaptionView: Sport", "- Bravo\n- Yankee\n");
            }
            finally
            {
                ImportedList.Delete(data);
            }
        }

        [Fact]
        public void ASortAndASecondSourceChosenInOneOkOfTheListPropertiesShowBothSourcesChannelsSorted()
        {
            // a list whose channels stand out of name order; a second list given at the next start
            var (data, _, _) = ImportedList.Make("#EXTM3U\n#EXTINF:-1,Zulu\nhttp://127.0.0.1:9/1.ts\n#EXTINF:-1,Alpha\nhttp://127.0.0.1:9/2.ts\n");
            var second = data + "-second.m3u";
            File.WriteAllText(second, "#EXTM3U\n#EXTINF:-1,Yankee\nhttp://127.0.0.1:9/3.ts\n#EXTINF:-1,Bravo\nhttp://127.0.0.1:9/4.ts\n");
            try
            {
                using (var h = new HostSession(data, second))
                {
                    h.WaitFor("#Do you wish use this file like list of channels");
                    h.Send("Enter", "left side: IPTV_Properties");
                    h.Send("click #Button_OK", HostSession.ScreenEnd);
                    Assert.True(h.Quit() == 0, h.Output);
                }

                // the first list, its properties: sort by name and the other source's box (the second), in one OK
                var (exitCode, output, steps) = HostSession.Run(data, null, ("Enter", "LeftMenuCaptionView: #CustomM3uList"), ("Menu", "#Properties"), ("click #Properties", "left side: ChannelList_Properties"),
                    ("click #Sort By", "#SortBy_Name"), ("click #SortBy_Name", "Label: #SortBy_Name"), ("Down", HostSession.ScreenEnd), ("Down", HostSession.ScreenEnd),
                    ("Enter", "[focus]\nFocusableCaptionLabel: #CustomM3uList\nCheckImageView: [x]"), ("click #Button_OK", "left side: Menu"), ("Back", "- Alpha\n- Bravo\n- Yankee\n- Zulu"));
                Assert.True(exitCode == 0, output);
                Assert.DoesNotContain("UI thread:", output);

                // the next start: the same order
                (exitCode, output, steps) = HostSession.Run(data, null, ("Enter", "- Alpha\n- Bravo\n- Yankee\n- Zulu"));
                Assert.True(exitCode == 0, output);
            }
            finally
            {
                ImportedList.Delete(data);
                File.Delete(second);
            }
        }

        /// <summary>One second of a tone.</summary>
        static byte[] Wav(int hz)
        {
            var m = new MemoryStream();
            using var w = new BinaryWriter(m);
            int data = 8000;
            w.Write("RIFF"u8.ToArray()); w.Write(36 + data); w.Write("WAVEfmt "u8.ToArray());
            w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(8000); w.Write((short)1); w.Write((short)8);
            w.Write("data"u8.ToArray()); w.Write(data);
            for (int i = 0; i < data; i++)
                w.Write((byte)(128 + 60 * Math.Sin(2 * Math.PI * hz * i / 8000)));
            w.Flush();
            return m.ToArray();
        }

        [Fact]
        public void AFileListPlaysOnToTheNextFileAndStartsOverAfterTheLastWithRepeat()
        {
            var data = HostSession.NewSilentDataDir();
            var music = data + "-music";
            Directory.CreateDirectory(music);
            foreach (var (name, hz) in new[] { ("a1", 300), ("b2", 400), ("c3", 500) })
                File.WriteAllBytes(Path.Combine(music, name + ".wav"), Wav(hz));
            try
            {
                // run 1: the first start offers the TV sources: the music folder source, OK
                var (exitCode, output, steps) = HostSession.Run(data, null, ("click #My Music folder", "left side: LocalFolderProperties"), ("click #Button_OK", "left side: TvSources"),
                    ("click #Button_OK", "#Action_ChannelList"));
                Assert.True(exitCode == 0, output);
                // its folder (the host has no folder dialog), and the next starts show the channel lists
                foreach (var ini in new[] { "DiseqTree.ini", "DiseqTree_back.ini" })
                {
                    var f = Path.Combine(data, ini);
                    File.WriteAllText(f, System.Text.RegularExpressions.Regex.Replace(File.ReadAllText(f), "Folder=\r?\n", "Folder=" + music + "\r\n"));
                }
                ImportedList.ChannelListsAtStart(data);

                // run 2: the TV sources (no list yet) OK; the source is searched from the channel list menu, its list opens, the first file plays; the others follow, then the first again (Repeat is on)
                (exitCode, output, steps) = HostSession.Run(data, null, ("click #Button_OK", "#Action_ChannelList"), ("click #Action_ChannelList", "#Channel search"), ("click #Channel search", "#My Music folder"),
                    ("click #My Music folder", "#My Music folder"), ("Back", "#Action_ChannelList"), ("click #Action_ChannelList", "#My Music folder"),
                    ("click #My Music folder", "- c3"), ("Enter", "right side: Radio"), ("F11", "CaptionLabel: a1"),
                    ("F11", "CaptionLabel: b2"), ("F11", "CaptionLabel: c3"), ("F11", "CaptionLabel: a1"));
                Assert.True(exitCode == 0, output);
                Assert.DoesNotContain("Exception", output);
            }
            finally
            {
                try { Directory.Delete(data, true); Directory.Delete(music, true); } catch { }
            }
        }

        [Fact]
        public void RightOnAChannelWithGuideEventsBesideTheVideoOpensItsDescriptionPanelWithTheEvents()
        {
            var start = DateTime.UtcNow.AddMinutes(-30);
            string T(int h) => start.AddHours(h).ToString("yyyyMMddHHmm00") + " +0000";
            using var server = new ServedFolder("guide.xml", "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<tv>\n<channel id=\"one.id\"><display-name>One</display-name></channel>\n" +
                $"<programme start=\"{T(0)}\" stop=\"{T(1)}\" channel=\"one.id\"><title>show 0</title></programme>\n<programme start=\"{T(1)}\" stop=\"{T(2)}\" channel=\"one.id\"><title>show 1</title></programme>\n</tv>\n");
            var (data, _, _) = ImportedList.Make($"#EXTM3U url-tvg=\"{server.Root}/guide.xml\"\n#EXTINF:-1 tvg-id=\"one.id\",One\nhttp://127.0.0.1:9/1.ts\n", hintsOff: "c",
                read: d => Directory.Exists(Path.Combine(d, "EPG")) && Directory.GetFiles(Path.Combine(d, "EPG"), "Epg-*.dat").Length > 0);
            try
            {
                // One plays; Left shows the channel list beside the video, Right on One: its panel with the two events
                var (exitCode, output, steps) = HostSession.Run(data, null, ("Enter", "- One"), ("Enter", "left side: None  right side: Video2"),
                    ("Left", "left side: ChannelList_TvRadio  right side: Video2"), ("Right", "(01:00)  show 1"));
                Assert.True(exitCode == 0, output);
                Assert.DoesNotContain("UI thread:", output);
                InOrder(steps[^1], "[focus]\n- One", "(01:00)  show 0", "(01:00)  show 1");
            }
            finally
            {
                ImportedList.Delete(data);
            }
        }
}
}
