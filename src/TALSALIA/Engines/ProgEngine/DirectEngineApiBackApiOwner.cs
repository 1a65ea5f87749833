/*
 * Receives the engine's callbacks through IDirectEngineApiBackApiOwner and passes them on to the
 * application. Most calls go to the shared EngineBackApi at
 * EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi._BackApi, or to static events on
 * StaticEngineEvents and CI. Numeric graph events arrive through OnGraphEvent. Command codes
 * arrive through OnOnUiCommand with a packed uint parameter and a text parameter; it decodes
 * comma-separated or "||||"-separated strings into channel IDs, channels, CI menus and SID maps
 * before raising events. The epg and channel-list requests reply through
 * OsWrapper.EnAPI_UiCommandResult, reusing the same command code, and work that must run on the UI
 * thread goes through PlatformDepended.Sync.
 */
using BaseEngine;
using static BaseEngine.CI;
using static BaseEngine.Mosaic;
using BaseTypes;
using TALSALIA;
using EPG.Data;
using TALSALIA.Customization;
using TALSALIA.Engines.ProgEngine;
using TALSALIA.Scheduler;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Versioning;
using System.Text;
using Tools;
using static BaseEngine.Graph;

namespace TALSALIA.Engines.ProgEngine
{
    /// <summary>
    /// Call from engine
    /// </summary>
    [SupportedOSPlatform("windows")]
    public class DirectEngineApiBackApiOwner : IDirectEngineApiBackApiOwner
    {
        // asynchrone calls
        public const int GE_InitRender = 1;
        /// <summary>
        /// Compared against eventID in OnGraphEvent; an eventID that matches none of these codes
        /// falls through the switch and is ignored.
        /// </summary>
        public const int GE_AfterChangeGraph = 2;
        public const int GR_RequestDownloadClipInPlaceOfRecord = 3;
        public const int GE_SendSubChannels = 4;
        public const int GE_UpdateSecondScreenState = 5;
        public const int GE_BeforeStopOldChannelOnGraph = 6;

        //----------------------------------------------------- untm commands
        private const Byte CMD_RequestEpg = 1;
        /// <summary>
        /// Compared against cmd in OnOnUiCommand. CMD_RequestEpg and CMD_RequestChannelList are
        /// also passed back as the command code of EnAPI_UiCommandResult, so their values identify
        /// the reply.
        /// </summary>
        private const Byte CMD_RequestActions = 2;
        private const Byte CMD_RequestChannelList = 3;
        private const Byte CMD_TimeShift_Overfill = 4;
        private const Byte CMD_PositionerDelay = 5;
        private const Byte CMD_AceStream_Start = 6;
        private const Byte CMD_DVBDeviceBusy = 7;
        private const Byte CMD_NewChannelsAfterScan = 20;
        private const Byte CMD_PmtParser_UpdateChannel = 21;
        private const Byte CMD_PatParser_SidList = 22;
        private const Byte CMD_AsyncAction_NotUsed = 129;
        private const Byte CMD_AsyncAskAccessAuthentication = 130;
        private const Byte CMD_AsyncSetChannel = 131;
        private const Byte CMD_AyncCI_Menu = 132;
        private const Byte CMD_AyncCI_Status = 133;
        private const Byte CMD_AyncCI_RequestInput = 134;

        /// <summary>
        /// Handled in the same OnOnUiCommand switch as the codes above.
        /// </summary>
        private const Byte CMD_ScannerResult = 23;

        public void OnVideoSize(int graphid, int w, int h, int ratioX, int ratioY)
        {
            // Goes straight to the VideoSurface engine events, not through _BackApi.
            BaseEngine.VideoSurface.EngineEvents.DoVideoSize(graphid, w, h, ratioX, ratioY);
        }

        public void OnGraphEvent(int eventID, int graphID, ulong param)
        {
            // For most events param is ignored. GR_RequestDownloadClipInPlaceOfRecord reads it as
            // a flag, and GE_UpdateSecondScreenState passes all 64 bits on to be unpacked.
            switch (eventID)
            {
                case GE_InitRender: BaseEngine.VideoSurface.EngineEvents.AsyncRaiseAfterInitPlayback(new GraphID((int)graphID)); break;
                case GE_AfterChangeGraph:
                    // Passes true as fromProgDVBEngine; DoAfterChangeGraph may raise the event on
                    // a worker task, depending on GlobalCPC.CpcPlatform.
                    EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi._BackApi.DoAfterChangeGraph(true, new GraphID((int)graphID)); break;
                case GR_RequestDownloadClipInPlaceOfRecord:
                    // Any nonzero param becomes closeGraph = true.
                    EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi._BackApi.DoRequestDownloadClipInPlaceOfRecord(new GraphID((int)graphID), param != 0); break;
                case GE_SendSubChannels:
                    EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi._BackApi.DoOnSendSubChannels(new GraphID((int)graphID)); break;
                case GE_UpdateSecondScreenState:
                    // DoUpdateSecondScreenState splits param into four 16-bit values: left, top,
                    // right and bottom.
                    EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi._BackApi.DoUpdateSecondScreenState(new GraphID((int)graphID), param); break;
                case GE_BeforeStopOldChannelOnGraph:
                    EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi._BackApi.DoBeforeStopOldChannelOnGraph(new GraphID((int)graphID)); break;
            }
        }

        public void OnChangeTunerState(GraphID graphID, int state, int bufferLevel, int peers)
        {
            // DoChangeTunerState queues the work with Task.Run, so this returns before the
            // subscribers run.
            EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi._BackApi.DoChangeTunerState(graphID, state, bufferLevel, peers);
        }

        public void OnNotSupportedChannel(string url, string type, int operation, bool permanent)
        {
            EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi._BackApi.DoNotSupportedChannel(url, type, operation, permanent);
        }

        public void OnMediaProperties(GraphID graphID, String text)
        {
            // A null text is parsed as an empty string, so JniToMediaProperties always receives a
            // string.
            MediaProperties mp = JniTextConvertor.JniToMediaProperties(text == null ? "" : text);
            StaticEngineEvents.DoMediaProperties(graphID, mp);
        }
        public void OnAddEpgEvent(int sid, ulong TransponderID, uint devID, int tid, int nid, int content, long utcTime,
            int duataion, string text)
        {
            EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi._BackApi.OnAddEpgEvent(
                sid, TransponderID, devID, tid, nid, content, utcTime,
            duataion, text);
        }

        public void OnAfterScanTransponder(bool signal_locked)
        {
            EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi._ScannerAPI.DoAfterScanTransponder(signal_locked);
        }

        public void OnUpdateRecordState(RecordProcessID id, String fnameOrNull, ERecordUpdateType state,
            ESchedulerCommand finalAction)
        {
            StaticEngineEvents.DoUpdateRecordState(id, state, fnameOrNull, finalAction);
        }

        public void OnTextSubtitles(GraphID graphID, int charsPerLine, string? lines)
        {
            // When lines is null, charsPerLine is replaced by 0, so subscribers get (0, null).
            if (lines == null)
                StaticEngineEvents.DoTextSubtitles(graphID, 0, null);
            else
                StaticEngineEvents.DoTextSubtitles(graphID, charsPerLine, lines == null ? null : lines.ToString());
        }
        public void OnBitmapSubtitles(GraphID graphID, BitmapSubtitlesParams bmp)
        {
            StaticEngineEvents.DoBitmapSubtitles(graphID, bmp);
        }

        public void OnUpdateDynamicUrl(GraphID graphID, string line)
        {
            EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi._BackApi.DoUpdateDynamicUrl(graphID, line);
        }

        public void OnPlaybackFinished(GraphID gr, int framesOrMinus, int durationMS, int scale100ms)
        {
            EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi._BackApi.OnPlaybackFinished(
                gr, framesOrMinus, durationMS, scale100ms);
        }

        /// <summary>
        /// Parses "devID,transponderID,sid". For example, "3,12345,101" gives m_DevID.All 3,
        /// m_TransponderID 12345 and m_SID 101. Any other number of parts returns a default
        /// ChannelID, and a part that TryParse rejects (including a SID over 65535) is left at 0.
        /// </summary>
        private ChannelID JniToChannelID(string strParam)
        {
            ChannelID rv = new ChannelID();
            string[] par = strParam.Split(',');
            if (par.Length == 3)
            {
                uint.TryParse(par[0], out rv.m_DevID.All);
                ulong.TryParse(par[1], out rv.m_TransponderID);
                UInt16.TryParse(par[2], out rv.m_SID);
            }
            return rv;
        }

        /// <summary>
        /// Every exception thrown inside the switch is caught and logged with the command code, and
        /// the result is always 0 whatever the command. An unknown cmd does nothing.
        /// </summary>
        public int OnOnUiCommand(int cmd, UInt32 param, string strParam)
        {
            try
            {
                switch (cmd)
                {
                    case CMD_AceStream_Start:
                        {
                            StaticEngineEvents.OnStartAceStream?.Invoke();
                            break;
                        }
                    case CMD_DVBDeviceBusy:
                        {
                            StaticEngineEvents.OnDVBDeviceBusy?.Invoke();
                            break;
                        }
                    case CMD_RequestEpg:
                        {
                            // A reply is sent only when the handler returns non-empty XML;
                            // otherwise the engine gets no result for CMD_RequestEpg.
                            if (StaticEngineEvents.OnRequestXmltvGuide != null)
                            {
                                string? xml = StaticEngineEvents.OnRequestXmltvGuide();
                                if (!string.IsNullOrEmpty(xml))
                                    EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi.OsWrapper.EnAPI_UiCommandResult(CMD_RequestEpg, xml);
                            }
                            break;
                        }
                    case CMD_RequestChannelList:
                        {
                            // param selects the list: 0 is the current channel list and 1 is the
                            // current channel's transponder.
                            GetUnmanagedChannelList((int)param);
                            break;
                        }
                    case CMD_AsyncAskAccessAuthentication:
                        {
                            if (StaticEngineEvents.OnAskAccessAuthentication != null)
                            {
                                // param carries the device ID; strParam is passed through
                                // unchanged.
                                StaticEngineEvents.OnAskAccessAuthentication(new DeviceID(param), strParam);
                            }
                            break;
                        }
                    case CMD_TimeShift_Overfill:
                        {
                            if (StaticEngineEvents.OnTimeshiftOverfill != null)
                            {
                                StaticEngineEvents.OnTimeshiftOverfill(new GraphID((int)param));
                            }
                            break;
                        }
                    case CMD_PositionerDelay:
                        {
                            if (StaticEngineEvents.OnRequestPositionerDelay != null)
                            {
                                // param is read as a count of seconds, e.g. 30 gives
                                // TimeSpan.FromSeconds(30).
                                StaticEngineEvents.OnRequestPositionerDelay(TimeSpan.FromSeconds((int)param));
                            }
                            break;
                        }
                    case CMD_AsyncSetChannel:
                        {
                            if (StaticEngineEvents.OnChannelChange != null)
                            {
                                // strParam uses the "devID,transponderID,sid" form parsed by
                                // JniToChannelID.
                                StaticEngineEvents.OnChannelChange(JniToChannelID(strParam));
                            }
                            break;
                        }
                    case CMD_AyncCI_Menu:
                        {
                            // Fields from MySplit, in order, are a menu flag (only "1" means
                            // true), header, subheader and bottom line, and every later field is
                            // an item. For example, ["1","Main","Sub","OK","A","B"] gives a menu
                            // with two items; fewer than four fields logs an error and raises
                            // nothing.
                            Menu menu = new Menu();
                            var ms = JniTextConvertor.MySplit(strParam);
                            if (ms.Count >= 4)
                            {
                                menu.m_bIsMenu = ms[0] == "1";
                                menu.m_Header = ms[1];
                                menu.m_SubHeader = ms[2];
                                menu.m_ButtomLine = ms[3];
                                for (int i = 4; i < ms.Count; i++)
                                {
                                    menu.m_Items.Add(ms[i]);
                                }

                                CI.OnUpdateMenu?.Invoke(menu);
                            }
                            else
                            {
                                UILog.Log("CMD_AyncCI_Menu error!");
                            }
                            break;
                        }
                    case CMD_AyncCI_Status:
                        {
                            if (CI.OnStatusText != null)
                            {
                                // param packs two numbers: param / 1000 is the first argument and
                                // param % 1000 is the ECamSlotStatus. For example, 2005 gives 2
                                // and status 5.
                                CI.OnStatusText(
                                    (int)(param / 1000),
                                    (ECamSlotStatus)(int)(param % 1000),
                                    strParam);
                            }
                            break;
                        }
                    case CMD_AyncCI_RequestInput:
                        {
                            if (CI.OnRequestInput != null)
                            {
                                // param / 10000 is the first argument, digit 4 (the thousands
                                // place) set to 1 or more gives true, and param % 1000 is the
                                // third. For example, 13456 gives (1, true, 456) and 10999 gives
                                // (1, false, 999).
                                CI.OnRequestInput(
                                    (int)(param / 10000),
                                    (param % 10000) >= 1000,
                                    (int)(param % 1000));
                            }
                            break;
                        }
                    case CMD_NewChannelsAfterScan:
                        {
                            if (StaticEngineEvents.OnPatReceiveScannedChannels != null)
                            {
                                // Records are separated by "||||"; a record that parses to null,
                                // or whose SID is 0, is dropped. The handler is still called when
                                // the resulting list is empty.
                                var lines = JniTextConvertor.MySplit(strParam, "||||");
                                List<Channel0> chs = new List<Channel0>();
                                foreach (var line in lines)
                                {
                                    Channel0 ch = JniTextConvertor.JniToChannel(line);

                                    if (ch != null && ch.m_ID.m_SID != 0)
                                        chs.Add(ch);
                                }

                                StaticEngineEvents.OnPatReceiveScannedChannels(chs);
                            }

                            break;
                        }
                    case CMD_PmtParser_UpdateChannel:
                        {
                            if (StaticEngineEvents.OnPlayTimePmtParserChannelUpdate != null)
                            {
                                var lines = JniTextConvertor.MySplit(strParam, "||||");
                                // Expects the fields channel, changed flag ("1" means true) and
                                // the channel ID text; param is the graph ID.
                                if (lines.Count >= 3)
                                {
                                    Channel0 ch = JniTextConvertor.JniToChannel(lines[0]);
                                    bool bChanged = lines[1] == "1";
                                    ChannelID id = JniToChannelID(lines[2]);

                                    StaticEngineEvents.OnPlayTimePmtParserChannelUpdate(
                                        new GraphID((int)param), ch, bChanged, id);
                                }
                                else
                                {
                                    UILog.Log("CMD_PmtParser_UpdateChannel error!");
                                }
                            }
                            break;
                        }
                    case CMD_PatParser_SidList:
                        {
                            if (StaticEngineEvents.OnPatParserSidListReceive != null)
                            {
                                var lines = JniTextConvertor.MySplit(strParam, "||||");
                                // Needs at least three fields. The channel comes from the first
                                // field and the SID pairs from the second.
                                if (lines.Count > 2)
                                {
                                    Channel0 ch = JniTextConvertor.JniToChannel(lines[0]);

                                    Dictionary<int, int> sids = new Dictionary<int, int>();
                                    var parts = lines[1].Split(',');
                                    // Reads comma-separated pairs, so "1,10,2,20" gives {1:10,
                                    // 2:20}. A trailing odd element is ignored, and a repeated key
                                    // keeps its last value.
                                    for (int i = 0; i + 1 < parts.Length; i += 2)
                                        sids[MyStrings.SafeToInt(parts[i])] = MyStrings.SafeToInt(parts[i + 1]);

                                    StaticEngineEvents.OnPatParserSidListReceive(
                                        new DeviceID(param), ch, sids);
                                }
                                else
                                {
                                    UILog.Log("CMD_PatParser_SidList error!");
                                }
                            }
                            break;
                        }
                    case CMD_ScannerResult:
                        {
                            if (StaticEngineEvents.HardwareBlindScannerReceive != null)
                            {
                                // param is the device ID; strParam is decoded by
                                // Jni2BlindStepResult.
                                var res = JniTextConvertor.Jni2BlindStepResult(strParam);

                                StaticEngineEvents.HardwareBlindScannerReceive(
                                    new DeviceID(param), res);
                            }

                            break;
                        }
                    case CMD_RequestActions:
                        {
                            break;
                        }
                }
            }
            catch (Exception ex)
            {
                // The exception is logged together with the command number; the caller still
                // receives 0.
                UILog.Log("API Back call crash! " + cmd.ToString() + " " + ex.ToString());
            }
            return 0;
        }

        /// <summary>
        /// Replies with CMD_RequestChannelList only when a handler exists and it returns at least
        /// one channel. A param other than 0 or 1, or no current UI channel for param 1, leaves
        /// nothing to send, so the engine gets no reply.
        /// </summary>
        void GetUnmanagedChannelList(int param)
        {
            if (StaticEngineEvents.OnGetChannelList == null)
                return;

            List<Channel> chs = null;
            List<string> errs = new List<string>();

            switch (param)
            {
                case 0:
                    chs = StaticEngineEvents.OnGetChannelList(ChList.Storage.ESubListType.CurrentChannelList, null, errs);
                    break;
                case 1:
                    {
                        Channel currCh = CurrentChannelStore.UI_GetCurrent_Channel();
                        if (currCh == null)
                            return;

                        chs = StaticEngineEvents.OnGetChannelList(ChList.Storage.ESubListType.Transponder, currCh, errs);
                        break;
                    }
            }

            if (chs == null || chs.Count == 0)
                return;

            // Joins the encoded channels with "||||" and no trailing separator, e.g. three
            // channels give "a||||b||||c".
            StringBuilder result = new StringBuilder();
            foreach (Channel ch in chs)
            {
                if (result.Length > 0)
                    result.Append("||||");

                result.Append(JniTextConvertor.JniFromChannel(ch));
            }

            EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi.OsWrapper.EnAPI_UiCommandResult(CMD_RequestChannelList, result.ToString());
        }

        public void OnRemoteControlKey(string key)
        {
            StaticEngineEvents.OnRemoteControl?.Invoke(key);
        }

        public void OnChannelTextInfo(ChannelTextInfo info, string channel)
        {
            // A null channel string leaves m_Channel0 null. DoChannelTextInfo2 then raises the
            // event on a worker task.
            info.m_Channel0 = channel == null ? null : JniTextConvertor.JniToChannel(channel);
            EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi._BackApi.DoChannelTextInfo2(info);
        }

        public void OnMPOpenUrl(GraphID graphID, int setChID, string url)
        {
            // Only a ProgDvbGraph has the player manager; for any other graph, or an unknown ID,
            // the URL is dropped.
            Graph g = Main.GetGraph(graphID);
            if (g != null && g is ProgDvbGraph gg)
                gg._UIPlayerForProgEngineManager.PlayUrl(setChID, url, false);
        }

        public void OnChangePlaybackMode(GraphID graphID, int setChID, int mode)
        {
            Graph g = Main.GetGraph(graphID);
            // mode is cast directly to EPlayerWay without a range check.
            if (g != null && g is ProgDvbGraph gg)
                gg._UIPlayerForProgEngineManager.ChangePlaybackMode(setChID,(EPlayerWay)mode);
        }

        public void UiCall(bool async)
        {
            // When async is true, EnAPI_UIThreadCall is queued on the UI thread and this returns
            // at once. Otherwise the caller blocks until it has run.
            if (async)
                PlatformDepended.Sync.UIRunAsync(() =>
                {
                    EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi.OsWrapper.EnAPI_UIThreadCall();
                });
            else
                PlatformDepended.Sync.UIRunSyncAndWait(() => { EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi.OsWrapper.EnAPI_UIThreadCall(); });
        }

        //                       Mosaic

        public void OnMosaicImage(EResult result, String? chID, nint bmp)
        {
            // A null chID becomes "", which JniToChannelID turns into a default ChannelID.
            if (StaticEngineEvents.OnMosaicImageReceive != null)
                StaticEngineEvents.OnMosaicImageReceive(result, JniToChannelID(chID ?? ""), bmp);
        }

        public void OnRequestRecreateOfSurface(GraphID graphid)
        {
            // The handler runs on the UI thread and the calling thread waits until it finishes.
            PlatformDepended.Sync.UIRunSyncAndWait(() =>
            {
                if (StaticEngineEvents.OnRequestRecreateOfSurface != null)
                    StaticEngineEvents.OnRequestRecreateOfSurface(graphid);
            });
        }

        public void OnOnChangeSpdifOverPcmMode(Boolean spdif)
        {
            if (StaticEngineEvents.OnOnChangeSpdifOverPcmMode != null)
                StaticEngineEvents.OnOnChangeSpdifOverPcmMode(spdif);
        }

        public Boolean OnOnUiRecordStartStop(int recordID, string fnameOrNull, string? mineType)
        {
            return false;
        }

        public int OnOnUiRecordTraffic(int recordID, byte[] data)
        {
            return 0;
        }

        public virtual nint GetMainWinHandleForEngineStart()
        {
            // Returns IntPtr.Zero when no Application is registered.
            if (PlatformDepended.Application == null)
                return IntPtr.Zero;

            return PlatformDepended.Application.GetMainWinHandleForEngineStart();
        }
        public virtual nint GetMainWinHandleForDialogs()
        {
            if (PlatformDepended.Application == null)
                return IntPtr.Zero;

            return PlatformDepended.Application.GetMainWinHandleForDialogs();
        }

        public void PreinitIfNeed(String logPath, ELogMode logMode)
        {
            string? err = "";
            // Uses EngineInitParams.Default; err is the ref slot for the call and is not examined
            // afterwards.
            EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi.PreinitIfNeed(BaseEngine.EngineInitParams.Default, logPath, logMode, ref err);
        }
    }
}
