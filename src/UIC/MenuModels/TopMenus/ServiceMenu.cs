/*
 * Builds the service top menu for a window from the state at the moment it is built. It adds
 * record, clip and download commands for the current graph, one entry per known record status,
 * then screenshot, guide, EPG and scheduler, teletext, VOD, mosaic and module entries. Which
 * entries appear depends on the provider function bit mask, the current channel and the current
 * playback graph; some entries are added but disabled, such as VOD and mosaic while any recording
 * runs. Click delegates capture values read at build time, such as the RecordPossibility or an EPG
 * event, so each menu reflects the moment it was created.
 */
using BaseEngine;
using BaseTypes;
using TALSALIA.Engines;
using TALSALIA.Engines.MultiChannel;
using TALSALIA.Scheduler;
using ChList;
using EPG;
using EPG.Data;
using ExchangeHub;
using NoPCL;
using Providers;
using System;
using System.Web;
using Tools;
using UIC.Actions;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.Managers;
using UIC.MenuModels.PlaybackMenusSubs;
using UIC.OptionsElements;
using UIC.PlatformDepended;
using TALSALIA.Engines;

namespace UIC.MenuModels.TopMenus
{
    public class ServiceMenu
    {
        /// <summary>
        /// Adds the sections in a fixed order with separator marks between them: record commands,
        /// record statuses, screenshot, guide/EPG/scheduler/teletext, VOD/mosaic, then modules.
        /// </summary>
        static public UicMenuItemList Create(AppWindows.AppWindow wnd)
        {
            UicMenuItemList uicMenu = new UicMenuItemList(wnd);
            // The provider function mask is read once; each test below checks (mask & flag) ==
            // flag, so an entry appears only when that particular bit is set.
            var availableFunctions = ProvidersManager._m.GetAllAvailableFunctions();


            // May be null; the guide, teletext and mosaic checks below each handle a null channel.
            BaseTypes.Channel currentCh = CurrentChannelStore.UI_GetCurrent_Channel();

            AddRecordCommands(uicMenu, true);

            uicMenu.AddSeparatorMark();

            if (true)
            {
                // One item per record status, labelled with the file name after MyFolders has
                // stripped the record path where it applies; the click opens the parameter dialog
                // for the record process ID captured in that iteration.
                foreach (RecordStatus rec in RecordIdCollection._m.GetStatusAll())
                {
                    string name = MyFolders.RemoveRecordPathIfNeed(rec.m_FileName);
                    var item = uicMenu.AddProcItem(name, delegate ()
                    {
                        Actions.MenuHotKeysActions.UicRecordInfoMenuHotKeyAction.ShowRecordParamsDialog( rec.m_RecordProcessID);
                    });
                    item.MenuLogos = UicMenuItem.EMenuLogos.Record;
                }
            }


            bool isPlayback = Main.IsAnyPlayback();
            var item1 = uicMenu.AddActionItem(EAction.Screenshot);
            // AddActionItem can return null here, so the enable flag is set only when an item was
            // created; the screenshot is enabled only while a playback is running.
            if (item1 != null)
            {
                item1.bEnabled = isPlayback;
            }




            uicMenu.AddSeparatorMark();

            // The guide is hidden only for local-file channels; with no current channel it is
            // still shown.
            if (currentCh == null || currentCh.m_TunerType != ETunerType.LocalFiles)
            {
                uicMenu.AddActionItem(EAction.Guide);
            }

            uicMenu.AddMenuHotkeyAction(Actions.MenuHotKeysActions.Shortcuts.UpdateAndScanEpg);
            uicMenu.AddMenuHotkeyAction(Actions.MenuHotKeysActions.Shortcuts.Scheduler);
            {
                MediaProperties mp = Main.CurrentGraph_GetMediaInfo();
                // && binds tighter than ||, so this reads as (media info present and reporting
                // teletext) or the provider teletext bit set. The item also needs the program
                // engine running, and it is enabled only when the channel has MPEG data with a
                // teletext PID above zero.
                if (mp != null && mp.m_IsTeletextPresent || (availableFunctions & Providers.AvailableFunctions.Teletext) == Providers.AvailableFunctions.Teletext)
                {
                    if (Main.IsProgEngineWorking)
                    {
                        var it = uicMenu.AddActionItem(EAction.Teletext);
                        it.bEnabled = currentCh != null && currentCh.Mpeg != null && currentCh.Mpeg.GetTeletextPid() > 0;
                    }
                }

            }
            uicMenu.AddSeparatorMark();

            if ((availableFunctions & Providers.AvailableFunctions.VOD) == Providers.AvailableFunctions.VOD)
            {
                var it = uicMenu.AddMenuHotkeyAction(Actions.MenuHotKeysActions.Shortcuts.Vod);
                // VOD stays listed but is disabled while any recording is running.
                it.bEnabled = !RecordProcessID.IsAnyRecording();
            }

            // Mosaic needs both the provider bit and a current channel; like VOD it is disabled
            // during any recording.
            if ((availableFunctions & Providers.AvailableFunctions.Mosaic) == Providers.AvailableFunctions.Mosaic && currentCh != null)
            {
                var itm = uicMenu.AddMenuHotkeyAction(Actions.MenuHotKeysActions.Shortcuts.Mosaic);
                if (itm != null)
                {
                    itm.bEnabled = !RecordProcessID.IsAnyRecording();
                }
            }

            uicMenu.AddSeparatorMark();

            if ((availableFunctions & Providers.AvailableFunctions.Modules) == Providers.AvailableFunctions.Modules)
            {
                UpdateModuleList(uicMenu);
            }

            return uicMenu;
        }

        /// <summary>
        /// Derives three flags from the current graph: is_recording from its RecordPossibility, and
        /// is_Download and is_Record from the bits returned by Record.IsPossibleRecord. Stop and
        /// Start record are added only when the SwitchRecord action exists and share its GUI
        /// hotkey. Download entries follow whenever there is a graph.
        /// </summary>
        static public void AddRecordCommands(UicMenuItemList list, bool includeClip)
        {
            Graph graph = Main.GetCurrentGraph();
            // True when there is no graph or the graph reports a media channel status; only the
            // Record Clip item uses it.
            bool is_current_not_playback = graph == null || graph.GetMediaChannelStatus() != null;

            var currentCh = CurrentChannelStore.UI_GetCurrent_Channel();
                
            bool is_recording = false;
            bool is_Download = false;
            bool is_Record = false;
            RecordPossibility poss = null;

            if (graph != null)
            {
                // With an invalid graph ID all three flags stay false and poss stays null, so no
                // stop, start or plain download item is added.
                if (!graph.ID.IsInvalid)
                {
                    poss = graph.GetRecordPossibility();
                    if (poss != null)
                    {
                        is_recording = poss.m_bIsRecodingNow;
                        // poss is passed by ref, so the Download click delegate captures whatever
                        // reference this call leaves in it.
                        var r = Record.IsPossibleRecord(GraphID.Current(), ref poss);
                        is_Download = (r & Record.EPossible.Download) == Record.EPossible.Download;
                        is_Record = (r & Record.EPossible.Record) == Record.EPossible.Record;
                    }
                }
            }
            
            BaseAction act = ActionsManager._m.FintByID(EAction.SwitchRecord);
            if (act != null)
            {
                MyKeycode hk = act.GuiHotKey;
                if (is_recording)
                {
                    var it = list.AddActionItem(EAction.StopRecord);
                    it.Hotkey = hk;
                }
                
                if (is_Record)
                {
                    var it = list.AddActionItem(EAction.StartRecord);
                    // When both items are shown, the hotkey goes to Stop record and Start record
                    // gets Unknown, so the key is not bound twice; when not recording, Start
                    // record gets it.
                    it.Hotkey = is_recording ? MyKeycode.Unknown : hk;


                    if (includeClip == true)
                    {

                        AddRecordClipMenuItem(list, graph, is_recording, is_current_not_playback);

                    }

                }
            }

            if (graph != null)
            {
                var refs = AdditionStreamUrlManager.GetAdditionStreamUrlCollecttion(currentCh, graph.ID, AdditionStreamUrlManager.EFilter.OnlyVideoForPlayback);
                // More than one playback video stream also opens the download block, even when
                // is_Download is false.
                bool needChannels = refs != null && refs.IsMoreOneItemPressent();

                if (is_Download || needChannels)
                {
                    bool noneed1=false;
                    // refs is refilled with the download filter, and the sub-channel generator
                    // builds per-stream download entries into ch.
                    AdditionStreamUrlManager.GetAdditionStreamUrlCollecttion(currentCh, graph.ID, AdditionStreamUrlManager.EFilter.ForDownload, ref refs);
                    UicMenuItemList ch = new UicMenuItemList(list.OwnerAppWindow);
                    SubChannelsMenuGenerator.InitSubChannelsMenuItem(TALSALIA.Engines.Main.GetCurrentGraph(), ch, AdditionStreamUrlManager.EFilter.ForDownload, ref noneed1, null );
                    // One plain Download item appears when download is possible and no per-stream
                    // entries were built. Otherwise a
                    // single entry is renamed Download, and several go into a Download sublist.
                    if (is_Download && ch.Count == 0)
                    {
                        list.AddProcItem(TALSALIA.Loc.g.GetString("Download"), delegate ()
                        {
                            DownloadClipClick(poss);
                        });
                    }
                    else
                    {
                        // If ch is empty and plain download is not possible, nothing is added.
                        if (ch.Count > 0)
                        {
                            if (ch.Count == 1)
                            {
                                ch[0].Text = TALSALIA.Loc.g.GetString("Download");
                                list.Add(ch[0]);
                            }
                            else
                            {
                                list.AddSubList(TALSALIA.Loc.g.GetString("Download"), ch);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A RecordPossibility tag supplies the clip URL and extension; any other tag is cast to
        /// AdditionStreamUrl. Both paths ask for the record directory, download into that folder
        /// for the current channel cast to Channel0, and play the error sound when DownloadClip
        /// returns false.
        /// </summary>
        static private void DownloadClipClick(Object tag)
        {
            if (tag is RecordPossibility)
            {
                RecordPossibility rp = (RecordPossibility)tag;
                string path = TALSALIA.PlatformDepended.FileSystem.GetRecordDirectoryAndAsk();
                PclFolder f = NoPCL.API.Owner.Folder_FromPath(path);

                bool succes = ClipsDownloadManager._m.DownloadClip((Channel0)CurrentChannelStore.UI_GetCurrent_Channel(), rp.m_ClipUrl, rp.m_ClipExt, f);
                if (succes == false)
                {
                    UIC.PlatformDepended.API.UiSounds.PlayError();
                }
            }
            else
            {
                AdditionStreamUrl aurl = (AdditionStreamUrl)tag;
                string path = TALSALIA.PlatformDepended.FileSystem.GetRecordDirectoryAndAsk();
                PclFolder f = NoPCL.API.Owner.Folder_FromPath(path);

                bool succes = ClipsDownloadManager._m.DownloadClip((Channel0)CurrentChannelStore.UI_GetCurrent_Channel(), aurl.m_Url, aurl.m_RecordExt, f);
                if (succes == false)
                {
                    UIC.PlatformDepended.API.UiSounds.PlayError();
                }

            }
        }


        /// <summary>
        /// The Record Clip item is always added. It is disabled when the graph ID is invalid or
        /// is_current_not_playback is false; otherwise it gets a submenu. Both operands of | are
        /// plain bools, so evaluating both changes nothing.
        /// </summary>
        static private void AddRecordClipMenuItem(UicMenuItemList destList, Graph graph, bool is_recording, bool is_current_not_playback)
        {

            UicMenuItem a1 = new UicMenuItem(destList.OwnerAppWindow, TALSALIA.Loc.g.GetString("Record Clip"), (UicMenuItem.EventHandler)null, null);
            destList.Add(a1);
            GraphID io = graph.ID;
            if (io.IsInvalid | !is_current_not_playback)
            {
                a1.bEnabled = false;
            }
            else
            {

                var ss = new UicMenuItemList(destList.OwnerAppWindow);
                Channel ch;
                // The out parameter returns the channel the events belong to; that channel is
                // captured for the scheduler clicks below.
                var epgs = EpgInstance.MainStorage.GetEventsForClipRecoring(out ch);
                if (epgs.Count > 0)
                {

                    var now = System.DateTime.UtcNow;
                    // date starts as the UTC calendar date and is compared with each event's local
                    // date. A separator goes before the first event whose local date differs, and
                    // again at every later change of day.
                    var date = now.Date;

                    foreach (EpgEvent ev in epgs)
                    {
                        EpgEventText ete = ev.GetDefaultEpgText(EpgInstance.MainStorage.MainBaseDefaultLanguage);

                        string caption = ete.Caption + " " + ete.Description;
                        caption = MyStrings.LimitWithElipsesOnWordBoundary(caption, 80);
                        caption = MyStrings.ReplaceTechChars(caption);

                        // Entry text is start time, duration as hh:mm, then caption and
                        // description cut to 80 characters at a word boundary; a 90-minute event
                        // shows "(01:30)".
                        string name = TimeFormat.ShortTimeStringUtc(ev.UtcTimeAsDT) + $"  ({ev.DurationAsTS.Hours:d2}:{ev.DurationAsTS.Minutes:d2}) - {caption}";

                        var dt = ev.UtcTimeAsDT.ToLocalTime();
                        if (date != dt.Date)
                        {
                            date = dt.Date;
                            ss.AddSeparatorMark();
                        }


                        // An event already under way records now for the time left: end at 20:45
                        // UTC and now 20:10 gives 35 minutes. A future event becomes a scheduler
                        // item instead.
                        if (now >= ev.UtcTimeAsDT)
                        {
                            ss.AddProcItem(name, new Action(() => { ClipRecNowParamsMenuItemClick(ev.UtcEndTimeAsDT - now); }));
                        }
                        else
                        {
                            ss.AddProcItem(name, new Action(() => { ClipSchedulerParamsMenuItemClick(ch, ev); }));
                        }

                        // Checked after each addition, so the loop stops as soon as ss.Count
                        // exceeds 15.
                        if (ss.Count > 15) break;
                    }
                }
                else
                {
                    // With no EPG events, fixed immediate-record lengths are offered. Each lambda
                    // captures its own o, because foreach gives every iteration a fresh variable.
                    int[] durations = {5,15,30,60,120 };
                    foreach (int o in durations)
                    {
                            ss.AddProcItem($"{o} {TALSALIA.Loc.g.GetString("Minutes")}", new Action(() => { ClipRecNowParamsMenuItemClick(System.TimeSpan.FromMinutes(o)); }));
                    }
                }


                // This mode together with SubList makes the item open ss as its submenu.
                a1.ActionSubMenu = UIC.LeftSide.EMenuMode.RESERVED_FOR_SUBLIST_IN_PARAM2;
                a1.SubList = ss;
            }
        }


        /// <summary>
        /// Pads the event by AdditionTime on both sides: with a 5-minute pad, an event at 20:00
        /// lasting 60 minutes gives start 19:55 and duration 70 minutes. EPG parameters for the
        /// file name are looked up two seconds after the event start, and the name is built from
        /// RecordFormat, the channel, those parameters and the local start time.
        /// </summary>
        private static void ClipSchedulerParamsMenuItemClick(Channel ch, EpgEvent ev)
        {
            var si = new SchedulerItem();
            si.m_ChannelID = ch.m_ID;
            si.m_UtcStartTime = ev.UtcTimeAsDT - SchedulerOptions.AdditionTime;
            si.m_Duration = ev.DurationAsTS + SchedulerOptions.AdditionTime + SchedulerOptions.AdditionTime;
            si.m_Name = ev.GetDefaultCaption(EpgInstance.MainStorage.MainBaseDefaultLanguage);

            RecordFileNameGenerator.EpgParams ep = EpgInstance.GetEpgItemForRecord(ch.m_ID, ev.UtcTimeAsDT + TimeSpan.FromSeconds(2));

            si.m_FileName = RecordFileNameGenerator._m.Make(TALSALIA.Engines.Settings.CpcEnginesOptions.RecordFormat, ch, ep, ev.UtcTimeAsDT.ToLocalTime());

            TALSALIA.Scheduler.TALSALIAScheduler._m.AddSchedulerItem(si);


        }

        /// <summary>
        /// Records on the current graph, or on GraphID.Current() when there is none, for the given
        /// duration.
        /// </summary>
        static private void ClipRecNowParamsMenuItemClick(System.TimeSpan durationOr0)
        {
            var graph = Main.GetCurrentGraph();
            Actions.Items.StartRecord.MainStartRecordPoint(false, graph != null ? graph.ID : GraphID.Current(), "", durationOr0, ESchedulerCommand.None);
        }

        /// <summary>
        /// Flips the sleep-timer flag for this running instance of the app.
        /// </summary>
        static private void SleepTimerClick()
        {
            SleepTimerManager.bEnabledForInctanseOfApp = !SleepTimerManager.bEnabledForInctanseOfApp;
        }


        /// <summary>
        /// Adds one item per module of the current channel, labelled with its name; a null list
        /// adds nothing.
        /// </summary>
        static private void UpdateModuleList(UicMenuItemList list)
        {
            int i;
            var mods = TALSALIA.Engines.ProgEngine.EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi.Module_GetList(BaseEngine.EModuleListType.ProgDvbModule_OfCurrentChannel, out i);
            if (mods != null)
            {
                foreach (var module in mods)
                {
                    list.AddProcItem(module.Name, delegate()
                    {
                         ModuleClick(module);
                    });
                }
            }
        }


        /// <summary>
        /// Opens the module's own dialog, owned by the main window handle and bound to the current
        /// graph.
        /// </summary>
        static private void ModuleClick(ModuleInfo module)
        {
            TALSALIA.Engines.ProgEngine.EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi.OsWrapper.Module_ShowDialog(TALSALIA.PlatformDepended.Application.GetMainWinHandleForDialogs(), EModuleListType.ProgDvbModule_OfCurrentChannel, module.ID, GraphID.Current());
        }


        /// <summary>
        /// Opens the first module whose lower-cased name contains "server" and stops there; with no
        /// match, nothing happens.
        /// </summary>
        static public void DebugStartServer()
        {
            int i;
            var mods = TALSALIA.Engines.ProgEngine.EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi.Module_GetList(BaseEngine.EModuleListType.ProgDvbModule_OfCurrentChannel, out i);
            if (mods != null)
            {
                foreach (var module in mods)
                {

                    if (module.Name.ToLower().IndexOf("server") >= 0)
                    {
                        ModuleClick(module);
                        return;
                    }

                }
            }
        }


    }

}
