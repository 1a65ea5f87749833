using Xunit;

namespace Tests.UIChannels
{
    /// <summary>
    /// Editing the channel list through the channel's context menu (a long OK), on the Linux host.
    /// </summary>
    public class ChannelEditHostTests
    {
        /// <summary>The part of the output after the last occurrence of the text.</summary>
        static string After(string output, string text)
        {
            int i = output.LastIndexOf(text);
            Assert.True(i >= 0, "not found: " + text + "\n" + output);
            return output.Substring(i);
        }

        [Fact]
        public void ALongOkOnAChannelOpensItsMenuWhoseFavouriteRenameAndDeleteLastAfterARestart()
        {
            var (data, m3u, output) = ImportedList.Make(ChannelListHostTests.ThreeChannels, hintsOff: "c");
            int exitCode;

            // the list, the folder News; a long OK on Chan One: favourite, then rename; Chan Two: delete,
            // then a long OK on the row that keeps the focus opens its menu again
            (exitCode, output, _) = HostSession.Run(data, null, ("Enter", "- News"), ("Down", HostSession.ScreenEnd), ("Enter", "- 2. Chan Two"),
                ("long Enter", "#Favorite"), ("click #Favorite", "#ChannelListCaption_Favorites"), ("click #ChannelListCaption_Favorites", "LeftMenuCaptionView: News"),
                ("long Enter", "#Rename"), ("click #Rename", "NativeEntry: [Chan One_]"), ("Enter", HostSession.ScreenEnd), ("type Chan Renamed", "NativeEntry: [Chan Renamed_]"),
                ("click #Button_OK", HostSession.ScreenEnd), ("Back", "LeftMenuCaptionView: News"),
                ("Down", HostSession.ScreenEnd), ("long Enter", "#Delete"), ("click #Delete", "#Confirmation_Delete"), ("Enter", "[focus]\n- 1. Chan Renamed"),
                ("long Enter", "left side: Menu"), ("Back", "- 1. Chan Renamed"));
            Assert.True(exitCode == 0, output);
            Assert.DoesNotContain("UI thread:", output);
            Assert.Contains("#ChannelListCaption_Favorites\nCheckImageView: [x]", output.Replace("\r", ""));
            Assert.Contains("NativeEntry: [Chan One_]", output);
            Assert.Contains("left side: Menu", After(output, "#Confirmation_Delete"));
            var last = After(output, "LeftMenuCaptionView: News");
            Assert.Contains("- 1. Chan Renamed", last);
            Assert.DoesNotContain("Chan Two", last);

            // after a restart: the favourites list is there; all channels of the list: the new name, Chan Two stays deleted;
            // the back arrow twice (Up, Enter, Enter) to the list of lists, where with nothing playing "3" finds Chan Three
            // and Enter plays it
            (exitCode, output, _) = HostSession.Run(data, null, ("Enter", "- #All channels"), ("Down", HostSession.ScreenEnd), ("Down", HostSession.ScreenEnd),
                ("Enter", "LeftMenuCaptionView: #All channels"), ("Up", HostSession.ScreenEnd), ("Enter", "LeftMenuCaptionView: #CustomM3uList"), ("Enter", "- #ChannelListCaption_Favorites"),
                ("3", "- 3. Chan Three"), ("Enter", "CaptionLabel: 3. Chan Three"));
            Assert.True(exitCode == 0, output);
            Assert.Contains("- #ChannelListCaption_Favorites", output);
            last = After(output, "LeftMenuCaptionView: #All channels");
            Assert.Contains("Chan Renamed", last);
            Assert.DoesNotContain("Chan Two", last);
            // from the list (the last time it shows) on: the list of lists, the found channel, its playback
            var up = After(output, "LeftMenuCaptionView: #CustomM3uList");
            var before = output.Substring(0, output.Length - up.Length);
            Assert.DoesNotContain("right side: Video2", before);
            Assert.DoesNotContain("right side: Radio", before);
            int root = up.IndexOf("- #ChannelListCaption_Favorites"), found = up.IndexOf("- 3. Chan Three");
            Assert.True(root > 0 && found > root, up);
            Assert.Contains("CaptionLabel: 3. Chan Three", up.Substring(found));
            // on the TV panel: the playlist channel is still TV at the second restart after the import
            Assert.Contains("right side: Video2", up.Substring(found));
            Assert.DoesNotContain("right side: Radio", up);
            ImportedList.Delete(data);
        }

        [Fact]
        public void PropertiesFromTheEditMenuOverTheVideoShowTheChannelsPageWhoseNewNameLastsAfterARestart()
        {
            var (data, _, _) = ImportedList.Make(ChannelListHostTests.ThreeChannels, hintsOff: "c");
            // Chan One plays; over it Menu, Edit, Properties: the channel's page, a new caption, OK
            var (exitCode, output, steps) = HostSession.Run(data, null, ("Enter", "- News"), ("Down", HostSession.ScreenEnd), ("Enter", "- 2. Chan Two"),
                ("Enter", "right side: Video2"), ("Menu", "#Edit"), ("click #Edit", "#Properties"), ("click #Properties", HostSession.ScreenEnd),
                ("Enter", "NativeEntry: [Chan One_]"), ("type Chan Props", "NativeEntry: [Chan Props_]"), ("click #Button_OK", HostSession.ScreenEnd));
            Assert.True(exitCode == 0, output);
            Assert.Contains("left side: ChannelProperties", steps[6]);
            Assert.Contains("[focus]\nNativeEntry: [Chan One_]", steps[7].Replace("\r", ""));

            // after a restart: the list (its folder News, where the start returns) has the new name
            using (var h = new HostSession(data))
            {
                h.WaitFor("- 1. Chan Props");
                h.QuitClean();
            }
            ImportedList.Delete(data);
        }

        [Fact]
        public void RenameFromTheLongPressMenuTakesANameTypedInItsBoxAfterATapOnItThatLastsAfterARestart()
        {
            var (data, _, _) = ImportedList.Make(ChannelListHostTests.ThreeChannels, hintsOff: "c");
            // a long OK on Chan One, Rename; a tap on the popup's box focuses it; a new name, OK
            var (exitCode, output, steps) = HostSession.Run(data, null, ("Enter", "- News"), ("Down", HostSession.ScreenEnd), ("Enter", "- 2. Chan Two"),
                ("long Enter", "#Rename"), ("click #Rename", "NativeEntry: [Chan One_]"), ("click Chan One_", HostSession.ScreenEnd),
                ("type Chan Tapped", "NativeEntry: [Chan Tapped_]"), ("click #Button_OK", HostSession.ScreenEnd), ("Back", "- 1. Chan Tapped"));
            Assert.True(exitCode == 0, output);
            Assert.Contains("[focus]\nNativeEntry: [Chan One_]", steps[5].Replace("\r", ""));

            (exitCode, output, _) = HostSession.Run(data, null, ("Enter", "- News"), ("Down", HostSession.ScreenEnd), ("Enter", "- 1. Chan Tapped"));
            Assert.True(exitCode == 0, output);
            Assert.DoesNotContain("UI thread:", output);
            ImportedList.Delete(data);
        }
    }
}
