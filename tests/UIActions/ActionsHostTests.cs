using Xunit;

namespace Tests.UIActions
{
    /// <summary>
    /// Every action and menu hot key of ActionsManager in the running program (the Linux host), run
    /// as a bound key runs it; ActionsRunHook.cs does it inside the host's process.
    /// </summary>
    public class ActionsHostTests
    {
        /// <summary>The state printed after the action (or hot key) of that name.</summary>
        static string After(string output, string prefix)
        {
            var line = output.Split('\n').FirstOrDefault(l => l.StartsWith(prefix));
            Assert.True(line != null, "no line " + prefix + "\n" + output);
            return line;
        }

        [Fact]
        public void EveryActionAndMenuHotKeyRunsAsABoundKeyDoesAndDoesWhatItsNameSays()
        {
            var data = HostSession.NewDataDir();
            Directory.CreateDirectory(data);
            var m3u = data + "-list.m3u";
            File.WriteAllText(m3u, "#EXTM3U\n#EXTINF:-1 tvg-chno=\"1\",Chan One\nhttp://127.0.0.1:9/one.ts\n#EXTINF:-1 tvg-chno=\"2\",Chan Two\nhttp://127.0.0.1:9/two.ts\n");
            try
            {
                // the list given at start: the question OK; the hook then plays both channels (which leaves the
                // source's properties, maybe before the screen after the OK is printed) and runs the actions
                using var h = new HostSession(new Dictionary<string, string> { ["UIACT_RUN"] = "1" }, data, m3u);
                h.WaitFor("==== screen");
                h.Send("Enter");
                h.WaitFor(_ => h.Output.Contains("act done"));
                var output = h.QuitClean();
                Assert.Contains("act done", output);
                Assert.DoesNotContain(": FAIL", output);
                // every action was found by its key and run
                Assert.DoesNotContain(": notrun", output);
                Assert.Contains("act start: mute=False", output);
                Assert.Contains(" ch=Chan Two ", After(output, "act start:"));

                // marks of the playing channel: disliked, then a favourite (which is never disliked), adult
                Assert.Contains("fav=0 adult=False dislike=True ch=Chan Two", After(output, "act ToggleDislike:"));
                Assert.Contains("fav=1 adult=False dislike=False ch=Chan Two", After(output, "act FavoriteStateSwitch:"));
                Assert.Contains("adult=True", After(output, "act ToggleAdultFlag:"));
                // the picture: brightness a step up and down, zoom in and out, the next ratio, the next letterbox mode
                Assert.Contains("bright=10 ", After(output, "act BrightnessPlus:"));
                Assert.Contains("bright=0 ", After(output, "act BrightnessMinus:"));
                Assert.Contains("bright=20 ", After(output, "act brightness Right:")); // Left, then Right a step up, on the panel its key shows
                Assert.Contains("zoom=105", After(output, "act ZoomIn:"));
                Assert.Contains("zoom=100", After(output, "act ZoomOut:"));
                Assert.Contains("ratio=4:3", After(output, "act SwitchRatio:"));
                Assert.Contains("lb=LBM_4x3", After(output, "act SwitchLetterBox:"));
                // sound through Engines.Audio: mute toggles, a volume step goes down and up again
                Assert.Contains("mute=True", After(output, "act Mute:"));
                Assert.Contains("vol=45", After(output, "act VolumeDown:"));
                Assert.Contains("vol=50", After(output, "act VolumeUp:"));
                // channels: + plays the first (nothing played after Stop), - the other, last channel the one before
                Assert.Contains(" ch= ", After(output, "act Stop:"));
                Assert.Contains(" ch=Chan One ", After(output, "act ChannelPlus:"));
                Assert.Contains(" ch=Chan Two ", After(output, "act ChannelMinus:"));
                Assert.Contains(" ch=Chan One ", After(output, "act LastChannel:"));
                // window modes through IUIMainApi_SwitchMode: the guide, the channel list off, the history list, Back
                Assert.Contains("right=EPG_", After(output, "act SwitchToGuide:"));
                Assert.Contains("left=None ", After(output, "act ChannelList:"));
                Assert.Contains("left=ChannelList_TvRadio", After(output, "act SwitchToHistory:"));
                Assert.Contains("list=history.tree", After(output, "act SwitchToHistory:"));
                Assert.Contains("left=None ", After(output, "act CancelAction:"));
                // the main window's mode through the platform's window: full screen, maximized, TV window; the TV window's key then goes on to full screen
                Assert.Contains("wnd=Fullscreen ", After(output, "act MainAppWindowFullscreen:"));
                Assert.Contains("wnd=Maximization ", After(output, "act MainAppWindowMaximization:"));
                Assert.Contains("wnd=TvWindow ", After(output, "act MainAppWindowTvWindow:"));
                Assert.Contains("wnd=Fullscreen ", After(output, "act MainAppWindowTvWindowFullScreenNormal:"));
                // the keys saved and loaded again: each action has the key it was bound (the window's minimize too, not the adult mark's)
                Assert.Equal("act keys loaded, not the own: ;", After(output, "act keys loaded"));
                // the exit question; sleep and power off reach the system functions
                Assert.Contains("#Show confirmation dialog on exit", After(output, "act Exit:"));
                Assert.Contains("[system] sleep", output);
                Assert.Contains("[system] power off", output);
                // recording is refused while unregistered: no record starts, the download asks for a valid licence
                Assert.Contains("records=0", After(output, "act StartRecord:"));
                Assert.Contains("records=0 text= #Caption_Error |#Registration_Invalid_or_expired_license", After(output, "act DownloadVOD:"));

                // menu hot keys: their panels open; the record info needs a running record
                Assert.Contains("popup=PopupOpenURLDlgPanel", After(output, "hot OpenURL "));
                Assert.Contains("left=TvSources", After(output, "hot SettingsTVSources "));
                Assert.Contains("left=SchedulerCommandsMenu right=Scheduler", After(output, "hot Scheduler "));
                Assert.Contains("left=VOD", After(output, "hot Vod "));
                Assert.Contains("popup=RenameDlgPanel", After(output, "hot Rename "));
                Assert.Contains("popup= ", After(output, "hot RecordInfo "));
                // undo takes the sort of the list back, redo makes it again
                Assert.Contains("undo=False redo=True", After(output, "hot Undo "));
                Assert.Contains("undo=True redo=False", After(output, "hot Redo "));
                // the list's clipboard: Cut and Paste move the channel, Copy and Paste add a copy after the focused one, Delete (confirmed) takes the focused one
                Assert.Contains(": Chan One,Chan Two;", After(output, "clip Cut:"));
                Assert.Contains(": Chan Two,Chan One;", After(output, "clip Paste after two:"));
                Assert.Contains("clip Paste after two: Chan Two,Chan Two,Chan One;", output);
                Assert.Contains(": Chan Two,Chan One;", After(output, "clip Delete:"));
            }
            finally
            {
                try { Directory.Delete(data, true); File.Delete(m3u); } catch { }
            }
        }
    }
}
