using Xunit;

namespace Tests.UIDialogs
{
    /// <summary>
    /// The dialog panels of DlgPanelsFactory in the running program (the Linux host): the host runs
    /// with this assembly as its startup hook (PanelsWalkHook.cs), which switches the main window
    /// to each mode the way the menus do.
    /// </summary>
    public class DialogPanelsWalkTests
    {
        [Fact]
        public void APanelSavedWithoutInitParamsIsRestoredWithoutThoseOfAPanelSavedBefore()
        {
            UIC.DialogPanels.SavedBundleParams.SaveInstanceState(new UIC.UIElementModels.MyBundle(), UIC.LeftSide.ELeftSideMode.ChannelList_Properties, new UIC.DialogPanels.DlgPanelInitParams());
            var state = new UIC.UIElementModels.MyBundle();
            UIC.DialogPanels.SavedBundleParams.SaveInstanceState(state, UIC.LeftSide.ELeftSideMode.Menu, null);
            var given = new UIC.DialogPanels.DlgPanelInitParams();
            var imps = given;
            UIC.DialogPanels.SavedBundleParams.RestoreInstanceState(state, ref imps);
            Assert.Same(given, imps);
        }

        static string Ini(string data) => File.Exists(Path.Combine(data, "ProgTV.win.ini")) ? File.ReadAllText(Path.Combine(data, "ProgTV.win.ini")) : "";

        [Fact]
        public void EveryPanelOpensAndTheParentalPasswordIsSavedOnOkOnlyAndAskedForBeforeItChanges()
        {
            // Left-side panels: the window shows the mode. Popup panels: a popup opens. The TV
            // source panels are opened from the TV sources (TvSourcesDialogTests); the registration page shows
            // the unregistered state of the host's engine stand-in; the ProgDVB playback page needs the desktop app's elements.
            var panels = new[]
            {
                "Options_AppData", "Options_AudioCodecs", "Options_AudioParams", "Options_ChannelList", "Options_Codecs", "Options_Controls",
                "Options_Controls_Bind", "Options_Debug", "Options_Debug_MediaCodecs", "Options_Modules", "Options_Network", "Options_ParentControl",
                "Options_Player", "Options_ProgDvbGuide", "Options_ProgDvbOsdOptions", "Options_Record", "Options_ResetAppConfics", "Options_Scanner",
                "Options_Scheduler", "Options_Subtitles", "Options_Timeshift", "Options_Video3D", "Options_VideoCodecs", "Options_VideoColor",
                "Options_VideoGeo", "ProgDVB_ChannelList", "ProgDvb_ParentControl", "DebugInfo2", "AppRegistration", "ChannelList_TvRadio", "ChannelList_Undelete",
                "ChannelList_RemoveChannelsFromBase", "ChannelsRelationsCommandMenu", "LeftMenuEpgList", "Menu", "PresetupOnFirstStart", "VOD", "VODInfo", // a film's info opens from the VOD page
                "WaitingSavingData", "WaitingUpdateOfList", "SchedulerCommandsMenu", "TeletextMenu", "TvSources", "GlobalGuideLinks",
                "PositionerProperties", "SatPositionsProperties",
            };
            var popups = new[]
            {
                "AboutMe", "AboutMe_Credits", "AskPassword", "ParentControl", "ChFormatInfo", "DownloadInstaller", "DownloadSkin",
                "MessageBox", "NewVersionNotify", "OpenURL", "PurchasesDlg", "Rename", "UpdatingStatus", "SleepTimer", "AccessAuthentication",
            };
            // the panels that need an object get what their callers hand in: a channel (node) of the list
            // imported first, its tree, its provider, a reminder, a record, a film
            var withObject = new[]
            {
                "ChannelProperties", "ChannelProperties.file", "ChannelList_Properties", "ChannelSearching", "IPTV_Tricolor", "Options_UI", "IPTV_GenUrl", "M3U_Template", "DVBTunerProperties", "LnbProperties",
            };
            var popupsWithObject = new[] { "LearnKey", "ReminderPropertiesTask", "DoReminder", "RecordingInfoDlg", "RecordingEditDlg" };
            panels = panels.Concat(withObject).ToArray();
            popups = popupsWithObject.Concat(popups).ToArray();
            var data = HostSession.NewDataDir();
            var m3u = data + ".m3u";
            File.WriteAllText(m3u, "#EXTM3U\n#EXTINF:-1,Chan One\nhttp://127.0.0.1:9/one.ts\n");
            try
            {
                // first a list is imported through the TV sources (M3U source, its URL, OK, OK);
                // the walk waits for its channel, and ends on the parental-control page: a new password, Cancel; again: OK; again: a wrong old password.
                // The popups come first: one gives its editor the focus 200 ms after it shows, and the panels after it take it back
                using var h = new HostSession(new Dictionary<string, string>
                {
                    ["UIDLG_WALK"] = string.Join(",", popups.Concat(panels).Append("SchedulerTask").Append("Options_ParentControl")),
                    ["UIDLG_REOPEN"] = "1",
                    ["UIDLG_CHANNELS"] = "1",
                }, data);
                h.WaitFor("Sp.MA Started");
                h.SendEach("Down", "Down", "Enter", "Enter", "Enter", "type " + m3u, "click #Button_OK", "click #Button_OK");
                h.WaitFor("walk done");
                h.SendEach("Enter", "type 1234", "click #Button_Cancel");
                h.WaitFor("walk reopened 1");
                Assert.DoesNotContain("Password", Ini(data));
                h.SendEach("Enter", "type 1234", "click #Button_OK");
                h.WaitFor("walk reopened 2");
                Assert.Contains("Password=1234", Ini(data));
                h.SendEach("Enter", "type 9999", "Down", "Enter", "type 5555", "click #Button_OK");
                var output = h.QuitClean();
                foreach (var m in panels.Append("Options_ParentControl"))
                    Assert.Contains("walk " + m + ": " + m.Split('.')[0] + "\n", output);
                foreach (var m in popups)
                    Assert.Contains("walk " + m + ": popup\n", output);
                // unregistered: the scheduler task is refused (its message instead of its panel, no exception)
                Assert.DoesNotContain("walk SchedulerTask panel: SchedulerRecordTaskPropertiesDlgPanel", output);
                Assert.DoesNotContain("walk SchedulerTask: FAIL", output);
                // the page asked for the old password only once one was set, and refused the wrong one
                var third = output.Substring(output.IndexOf("walk reopened 2"));
                Assert.DoesNotContain("#PC_OldPassword", output.Substring(0, output.IndexOf("walk reopened 2")));
                Assert.Contains("#PC_OldPassword", third);
                Assert.Contains("#Password is incorrect. Access denied", third);
                Assert.Contains("Password=1234", Ini(data));
            }
            finally
            {
                try { Directory.Delete(data, true); } catch (IOException) { }
                File.Delete(m3u);
            }
        }
    }
}
