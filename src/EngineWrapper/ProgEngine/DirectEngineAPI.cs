/*
 * Connects a native playback engine to the managed app. The static callbacks in
 * DirectEngineApiBackApi receive raw ints and native pointers to strings or buffers. They turn
 * these into managed strings, GraphID and record IDs, enums and byte arrays, then forward them to
 * the single static Owner. The two UI-recording callbacks are the exception and go to
 * UiRecoringStreamsManager instead. DirectEngineAPIConvert does the pointer-to-string reading for
 * most callbacks, and EmptyDirectEngineAPI implements IEnginePlatformApi with members that do
 * nothing or return fixed values.
 */
using BaseTypes;
using TALSALIA.Engines;
using TALSALIA.Engines.ProgEngine;
using TALSALIA.Scheduler;
using ProgSharedRes;
using System;
using System.Runtime.InteropServices;

namespace EngineWrapper.ProgEngine
{

    /// <summary>
    /// Both helpers read a null-terminated native string and differ only in the encoding they
    /// assume.
    /// </summary>
    class DirectEngineAPIConvert
    {
        /// <summary>
        /// A zero pointer gives "" rather than null. Callbacks that need null to mean "absent" must
        /// test the pointer themselves, as several below do. Otherwise the text is read as UTF-16
        /// up to the first null character.
        /// </summary>
        static internal string MyPtrToString(IntPtr handle)
        {
            if (handle != System.IntPtr.Zero)
                return Marshal.PtrToStringUni(handle);
            else
                return "";
        }

        /// <summary>
        /// Same contract as MyPtrToString, but the bytes are decoded as UTF-8: zero gives "",
        /// anything else is read up to the first zero byte.
        /// </summary>
        static internal string MyPtrToStringUTF(IntPtr handle)
        {
            if (handle != System.IntPtr.Zero)
                return Marshal.PtrToStringUTF8(handle);
            else
                return "";
        }

    }

    /// <summary>
    /// Every static method here has a delegate type in this class with the same parameter list.
    /// Each method converts its native arguments and calls Owner, except OnUiRecordStartStop and
    /// OnUiRecordTraffic. Owner must be assigned before the engine raises any callback that uses
    /// it, because with Owner null those calls throw NullReferenceException.
    /// </summary>
    public class DirectEngineApiBackApi
    {
        /// <summary>
        /// Shared by all callbacks; a single receiver for the whole process, replaced only by
        /// assigning this field again.
        /// </summary>
        public static IDirectEngineApiBackApiOwner Owner;
        /// <summary>
        /// All five ints pass through unchanged; nothing wraps the graph id into a GraphID on this
        /// path.
        /// </summary>
        public static void OnVideoSize(int graphid, int w, int h, int ratioX, int ratioY) { Owner.OnVideoSize(graphid, w, h, ratioX, ratioY); }

        /// <summary>
        /// Unlike most callbacks, the graph id stays a plain int here, and param is forwarded as a
        /// raw 64-bit value.
        /// </summary>
        public static void OnGraphEvent(int eventID, int graphID, ulong param) => Owner.OnGraphEvent(eventID, graphID, param);
        /// <summary>
        /// Only the graph id is wrapped into a GraphID; state, buffer level and peer count reach
        /// the owner as plain ints.
        /// </summary>
        public static void OnChangeTunerState(int graphID, int state, int bufferLevel, int peers) => Owner.OnChangeTunerState(new BaseEngine.GraphID(graphID), state, bufferLevel, peers);

        /// <summary>
        /// Both strings go through MyPtrToString, so a zero pointer arrives at the owner as "", not
        /// null.
        /// </summary>
        public static void OnNotSupportedChannel(IntPtr url, IntPtr type, int operation, bool permanent) => Owner.OnNotSupportedChannel(DirectEngineAPIConvert.MyPtrToString(url), DirectEngineAPIConvert.MyPtrToString(type), operation, permanent);

        /// <summary>
        /// A zero handle becomes null, so the owner can tell "no properties" apart from an empty
        /// property text.
        /// </summary>
        public static void OnMediaProperties(int graphID, IntPtr mtHandle) { var s = (mtHandle == IntPtr.Zero) ? null : DirectEngineAPIConvert.MyPtrToString(mtHandle); Owner.OnMediaProperties(new BaseEngine.GraphID(graphID), s); }

        /// <summary>
        /// The EPG text arrives as "" when its pointer is zero; every numeric field, including the
        /// UTC time, passes through unchanged.
        /// </summary>
        public static void OnAddEpgEvent(int sid, ulong TransponderID, uint devID, int tid, int nid, int content, long utcTime, int duataion, IntPtr text) => Owner.OnAddEpgEvent(sid, TransponderID, devID, tid, nid, content, utcTime, duataion, DirectEngineAPIConvert.MyPtrToString(text));
        /// <summary>
        /// Any nonzero value counts as locked: 1 or -1 become true, and only 0 becomes false.
        /// </summary>
        public static void OnAfterScanTransponder(int signal_locked) => Owner.OnAfterScanTransponder(signal_locked != 0);
        /// <summary>
        /// The graph id and record id are combined into one RecordProcessID. A zero file-name
        /// pointer becomes null. state and finalAction are cast to enums without a range check, so
        /// an unknown number reaches the owner as an undefined enum value.
        /// </summary>
        public static void OnUpdateRecordState(int graphid, int recordID, IntPtr fnameOrNull, int state, int finalAction) => Owner.OnUpdateRecordState(new BaseEngine.RecordProcessID(new BaseEngine.GraphID(graphid), recordID), (fnameOrNull != IntPtr.Zero) ? DirectEngineAPIConvert.MyPtrToString(fnameOrNull) : null, (BaseEngine.ERecordUpdateType)state, (ESchedulerCommand)finalAction);
        public static void OnTextSubtitles(int graphID, int charsPerLine, IntPtr line3) 
        {
            // Any exception from the owner, including one from Owner being null, is caught and
            // dropped, so it never unwinds back into the native caller.
            try
            {
                Owner.OnTextSubtitles(new BaseEngine.GraphID(graphID), charsPerLine, (line3 == IntPtr.Zero) ? null : DirectEngineAPIConvert.MyPtrToString(line3));
            }
            catch { }
        }
        public static void OnBitmapSubtitles(int graphID, IntPtr bmp, int dataSize, bool ext, bool last, float left, float top, float right, float bottom, int displayWidth, int displayHeight)
        {
            // A zero bitmap pointer is reported as null parameters rather than as an empty bitmap.
            if (bmp == IntPtr.Zero)
            {
                Owner.OnBitmapSubtitles(new BaseEngine.GraphID(graphID), null);
            }
            else
            {
                // NativeBitmap points into engine memory that stays valid only until the owner
                // call below returns.
                var param = new BaseEngine.BitmapSubtitlesParams
                {
                    NativeBitmap = bmp,
                    DataSize = dataSize,
                    ext = ext,
                    last = last,
                    Left = left,
                    Top = top,
                    Right = right,
                    Bottom = bottom,
                    DisplayWidth = displayWidth,
                    DisplayHeight = displayHeight,
                };
                Owner.OnBitmapSubtitles(new BaseEngine.GraphID(graphID), param);
                // The bitmap is released only after the owner returns, so the owner must copy
                // whatever it needs during the call. Freeing first would hand the owner a dangling
                // pointer.
                DirectEngineAPI.FreeBitmap(bmp);
                // Clears the reference so the parameters object no longer points at released
                // memory if the owner kept it.
                param.NativeBitmap = null;
            }
        }

        /// <summary>
        /// Zero becomes null, matching OnMediaProperties, rather than the "" that MyPtrToString
        /// alone would give.
        /// </summary>
        public static void OnUpdateDynamicUrl(int graphID, IntPtr l3) { var s = (l3 == IntPtr.Zero) ? null : DirectEngineAPIConvert.MyPtrToString(l3); Owner.OnUpdateDynamicUrl(new BaseEngine.GraphID(graphID), s); }
        /// <summary>
        /// Both GraphID wrapping and the three counters are passed straight through; the
        /// negative-value convention in framesOrMinus is left to the owner.
        /// </summary>
        public static void OnPlaybackFinished(int graphid, int framesOrMinus, int durationMS, int scale100ms) => Owner.OnPlaybackFinished(new BaseEngine.GraphID(graphid), framesOrMinus, durationMS, scale100ms);

        /// <summary>
        /// The data text is "" when the pointer is zero; cmd and uiParam pass through unchanged.
        /// </summary>
        public static void OnOnUiCommand(int cmd, uint uiParam, IntPtr data) => Owner.OnOnUiCommand(cmd, uiParam, DirectEngineAPIConvert.MyPtrToString(data));

        /// <summary>
        /// Reads UTF-16 directly instead of using MyPtrToString, with the same rule: zero gives "".
        /// </summary>
        public static void OnRemoteControlKey(IntPtr key) { var s = (key == IntPtr.Zero) ? "" : Marshal.PtrToStringUni(key); Owner.OnRemoteControlKey(s); }
        /// <summary>
        /// The flags word packs several values into one int. Bits 0–1 hold an audio value minus
        /// one, bits 2–6 are five booleans, and bits 7–8 hold a video value minus one.
        /// </summary>
        public static void OnChannelTextInfo(IntPtr channel, IntPtr name, IntPtr genre, IntPtr website, IntPtr desr, int flags, int bitrate, long contentSize, long durationMS, int graphID)
        {
            // Worked example: flags = 134 (binary 1000 0110). Then 134 & 3 = 2, so audio becomes
            // 1. 134 & 4 = 4, so the first mark is true. Bits 8, 16, 32 and 64 are clear. 134 &
            // 384 = 128, and 128 >> 7 = 1, so video becomes 0. When both bits of a pair are zero,
            // the field becomes -1.
            var s = new BaseEngine.ChannelTextInfo
            {
                m_AudioPresentOrMinus = ((flags & 3) - 1),
                m_bFirstMarkOnChannel = ((flags & 4)!=0),
                m_bIsHtmlLink = ((flags & 8) != 0),
                m_bIsTsTransport = ((flags & 16) != 0),
                m_bNotHttpRedirect = ((flags & 32) != 0),
                m_bTimeShiftOverNetModule = ((flags & 64) != 0),
                m_VideoPresentOrMinus = (((flags & 384)>>7) - 1),
                m_BitrateBPS = bitrate,
                m_ContectDuration = TimeSpan.FromMilliseconds(durationMS),
                m_ContectSize = contentSize,
                m_GraphID = new BaseEngine.GraphID(graphID),
                m_Channel0 = null,
                m_Name = (name != IntPtr.Zero) ? DirectEngineAPIConvert.MyPtrToString(name) : "",
                m_Genre = (genre != IntPtr.Zero) ? DirectEngineAPIConvert.MyPtrToString(genre) : "",
                m_WebSite = (website != IntPtr.Zero) ? DirectEngineAPIConvert.MyPtrToString(website) : "",
                m_Description = (desr != IntPtr.Zero) ? DirectEngineAPIConvert.MyPtrToString(desr) : "",
            };
            // A zero channel pointer becomes null, whereas zero name, genre, website or
            // description pointers become "" inside the record.
            Owner.OnChannelTextInfo(s, (channel == IntPtr.Zero) ? null : DirectEngineAPIConvert.MyPtrToString(channel));
        }
        public static void OnMPOpenUrl(int graphID, int setChID, IntPtr hurl) 
        {
            // Zero becomes null, so the owner sees no URL rather than an empty one.
            var s = (hurl == IntPtr.Zero) ? null : DirectEngineAPIConvert.MyPtrToString(hurl);
            Owner.OnMPOpenUrl(new BaseEngine.GraphID(graphID), setChID, s); 
        }
        /// <summary>
        /// The mode stays a plain int here and is not cast to any enum before reaching the owner.
        /// </summary>
        public static void OnChangePlaybackMode(int graphID, int setChID, int mode) => Owner.OnChangePlaybackMode(new BaseEngine.GraphID(graphID), setChID, mode);
        /// <summary>
        /// Forwards only the async flag; what the owner does with it is left entirely to
        /// Owner.UiCall.
        /// </summary>
        public static void UiCall(bool async) => Owner.UiCall(async);
        /// <summary>
        /// One delegate type per static callback, with the same parameter types and order, so each
        /// method can be wrapped in a delegate of matching signature. Parameter names may differ,
        /// but types and order must not.
        /// </summary>
        public delegate void OnVideoSizeHandler(int graphid, int w, int h, int ratioX, int ratioY);
        public delegate void OnGraphEventHandler(int eventID, int graphID, ulong param);
        public delegate void OnChangeTunerStateHandler(int graphID, int state, int bufferLevel, int peers);
        public delegate void OnNotSupportedChannelHandler(IntPtr url, IntPtr type, int operation, bool permanent);
        public delegate void OnMediaPropertiesHandler(int graphID, IntPtr mtHandle);
        public delegate void OnAddEpgEventHandler(int sid, ulong TransponderID, uint devID, int tid, int nid, int content, long utcTime, int duataion, IntPtr javaText);
        public delegate void OnAfterScanTransponderHandler(int signal_locked);
        public delegate void OnUpdateRecordStateHandler(int graphid, int recordID, IntPtr fnameOrNull, int state, int finalAction);
        public delegate void OnTextSubtitlesHandler(int graphID, int charsPerLine, IntPtr line3);
        public delegate void OnBitmapSubtitlesHandler(int graphID, IntPtr bmp, int dataSize, bool ext, bool last, float left, float top, float right, float bottom, int displayWidth, int displayHeight);
        public delegate void OnUpdateDynamicUrlHandler(int graphID, IntPtr line);
        public delegate void OnPlaybackFinishedHandler(int graphid, int framesOrMinus, int durationMS, int scale100ms);
        public delegate void OnOnUiCommandHandler(int cmd, uint uiParam, IntPtr data);
        public delegate void OnRemoteControlKeyHandler(IntPtr key);
        public delegate void OnChannelTextInfoHandler(IntPtr channel, IntPtr name, IntPtr genre, IntPtr website, IntPtr desr, int flags, int bitrate, long contentSize, long durationMS, int graphID);
        public delegate void OnMPOpenUrlHandler(int graphID, int setChID, IntPtr line);
        public delegate void OnChangePlaybackModeHandler(int graphID, int setChID, int mode);
        public delegate void UiCallHandler(bool async);
        public delegate void OnMosaicImageHandler(int result, IntPtr strChID, IntPtr hBmp);
        public delegate void OnRequestRecreateOfSurfaceHandler(int grID);
        public delegate void OnOnChangeSpdifOverPcmModeHandler(bool spdif);

        /// <summary>
        /// result is cast to Mosaic.EResult without a check, and a zero channel-id pointer gives
        /// "". hBmp is forwarded raw and is not released here, unlike the bitmap in
        /// OnBitmapSubtitles.
        /// </summary>
        public static void OnMosaicImage(int result, IntPtr strChID, IntPtr hBmp) { Owner.OnMosaicImage((BaseEngine.Mosaic.EResult)result, DirectEngineAPIConvert.MyPtrToString(strChID), hBmp); }
        public static void OnRequestRecreateOfSurface(int grID) => Owner.OnRequestRecreateOfSurface(new BaseEngine.GraphID(grID));
        public static void OnOnChangeSpdifOverPcmMode(bool spdif) => Owner.OnOnChangeSpdifOverPcmMode(spdif);

        /// <summary>
        /// These two delegates return values, so their bool and int results go back to the native
        /// caller.
        /// </summary>
        public delegate bool OnUiRecordStartStopHandler(int recordID, IntPtr fnameOrNull, IntPtr mine);
        public delegate int OnUiRecordTrafficHandler(int recordID, IntPtr data, int size);

        /// <summary>
        /// A zero file name means stop: StopRecording runs and true is returned regardless.
        /// Otherwise the manager's start result is returned, with a zero mine pointer read as "".
        /// </summary>
        public static bool OnUiRecordStartStop(int recordID, IntPtr fnameOrNull, IntPtr mine)
        {
            if (fnameOrNull == IntPtr.Zero)
            {
                UiRecoringStreamsManager.StopRecording(recordID);
                return true;
            }
            else
            {
                return UiRecoringStreamsManager.StartRecording(recordID, DirectEngineAPIConvert.MyPtrToString(fnameOrNull), DirectEngineAPIConvert.MyPtrToString(mine));
            }
        }
        /// <summary>
        /// Copies size bytes out of the native buffer into a new managed array before handing it
        /// on. This way the manager never depends on the native buffer after return. The manager's
        /// int result goes back unchanged.
        /// </summary>
        public static int OnUiRecordTraffic(int recordID, IntPtr dataIntPtr, int size)
        {
            // size must not be negative: new byte[-1] throws OverflowException. Zero gives an
            // empty array.
            var data = new byte[size];
            Marshal.Copy(dataIntPtr, data, 0, size);
            return UiRecoringStreamsManager.ReceiveTRaffic(recordID, data);
        }
    }


    /// <summary>
    /// Holds no state. Every member either does nothing or returns a fixed value. Most bool methods
    /// return true, but EnAPI_Graph_Close and EnAPI_Scanner_HardwareBlindSearch return false.
    /// String results are "" or null depending on the method.
    /// </summary>
    public class EmptyDirectEngineAPI : IEnginePlatformApi
    {
        public override void EnAPI_EnableLog(string logPath, int loglevel) { }

        public override bool EnAPI_Preinit(bool bNoGraphMode, string configPath, bool bRestartApplication, bool bEnableCrashReport, bool bServiceMode, int customMode, string customParams, bool isProgDVB, bool asyncThreadMode) { return true; }

        public override bool EnAPI_Start(bool notBeforeSetChannel) { return true; }
        public override bool EnAPI_UnregistrationBackApi() { return true; }
        public override void EnAPI_UiCommandResult(int cmd, string s) { }
        public override string GetAboutEngineInfo() { return null; }
        public override void EnAPI_Stop() { }
        public override void EnAPI_Engine_OnAppState(BaseEngine.EApplicationState state) { }
        public override void EnAPI_UIThreadCall() { }

        public override nint EnAPI_Graph_SetSurfaceOrParentWnd(BaseEngine.GraphID id, BaseEngine.VideoSurface.VideoSurfaceWrapper v, string debugStr) { return IntPtr.Zero; }
        public override void EnAPI_Graph_Video_MoveWindow(BaseEngine.GraphID id, int x, int y, int w, int h, bool needToForeground) { }
        public override void EnAPI_SetDisplaySize(int w, int h) { }
        /// <summary>
        /// Reports that nothing changed and returns GraphID.Invalid(), so callers get no usable
        /// graph.
        /// </summary>
        public override BaseEngine.GraphID EnAPI_SetChannel(BaseEngine.GraphID graphID, string chParams, string provParams, string extFields, long utcStartTime, BaseEngine.ESetChildChannelMode setmode, int forcePlaybackMode, int IDOfSetChannelOperation, out bool isChannelChanged) { isChannelChanged = false; return BaseEngine.GraphID.Invalid(); }
        public override bool EnAPI_PlaybackFile(string fname, bool isTes, TimeSpan startTimet, TimeSpan chapterStart, TimeSpan chapterDuration) { return true; }
        public override TimeSpan EnAPI_SetTransponder(string trInfo, string provParams, string EpgChannel) { return TimeSpan.Zero; }
        public override bool EnAPI_SetSubtitles(bool en, int pid, bool isTeletext) { return true; }
        public override bool EnAPI_SetAudioPid(BaseEngine.GraphID graphID, int type, int pid) { return true; }
        public override string EnAPI_Graph_GetChannel(BaseEngine.GraphID graphID) { return null; }
        public override string EnAPI_Graph_GetSubChannels(int graphID) { return ""; }
        public override void EnAPI_StopChannel(BaseEngine.GraphID graphID) { }
        /// <summary>
        /// Always Error, although EnAPI_Graph_IsPaused below reports true.
        /// </summary>
        public override BaseEngine.Graph.EPauseResult EnAPI_Graph_Pause(BaseEngine.GraphID graphID) { return BaseEngine.Graph.EPauseResult.Error; }
        public override bool EnAPI_Graph_IsPaused(BaseEngine.GraphID graphID) { return true; }
        public override string EnAPI_Graph_CreateScreenShot(BaseEngine.GraphID graphID, string fname) { return ""; }
        public override IntPtr EnAPI_Graph_GetTimeshiftIconUtc(DateTime st) { return IntPtr.Zero; }
        public override void EnAPI_Graph_UpdatePmtAgain(BaseEngine.GraphID graphID) { }
        public override bool EnAPI_Graph_SetECMPid(BaseEngine.GraphID graphID, int pid) { return true; }
        public override bool EnAPI_SetSyncRecordMode(bool en) { return true; }
        public override string EnAPI_GetMemoryReport() { return ""; }
        public override string EnAPI_ThGetAllState(ref string criticalMessage) { return ""; }
        public override GraphPlaybackInfo EnAPI_ThGetAllState2(ref string criticalMessage) { return new GraphPlaybackInfo(); }

        public override BaseEngine.TimeShiftStatus GetTimeShiftState() { return new BaseEngine.TimeShiftStatus(); }
        /// <summary>
        /// default for string is null, not "".
        /// </summary>
        public override string GetErrorMessageText() { return default; }

        public override string EnAPI_ThGetState(uint graphIDOrDeviceID, EStateMode sm) { return ""; }
        public override void EnAPI_SetNetworkConnectionStatusFromUI(DeviceID devID, BaseEngine.ENetworkConnectionStatus status) { }
        public override bool EnAPI_Graph_ChangePosition(BaseEngine.GraphID graphID, int seconds, bool isOffset, int generation) { return true; }
        public override void EnAPI_MediaPlayerPlusPlayState(int bufferingOrMinusForPlay) { }
        public override string EnAPI_Record_ThStart(BaseEngine.GraphID graphID, string filename, bool isManual, int durationSecondsOrMinus, int finishAction, bool useUiReceiver) { return ""; }
        public override void EnAPI_Record_ThStop(BaseEngine.GraphID graphID, int recordID) { }
        public override string EnAPI_Record_GetPossibility(BaseEngine.GraphID graphID) { return ""; }
        public override string EnAPI_Record_GetState(BaseEngine.GraphID graphID, int recordID) { return ""; }
        public override bool EnAPI_Record_SetClipParameters(BaseEngine.RecordProcessID id, string fname, DateTime endTime, int finishaction) { return true; }
        public override string EnAPI_Devices_GetList(BaseEngine.EModuleListType listtype) { return ""; }
        public override bool EnAPI_Devices_StartDevices(string devices) { return true; }
        public override bool EnAPI_Devices_ShowDialog(IntPtr wndOr0, DeviceID devID) { return true; }
        public override string EnAPI_Devices_GetMisInfo(DeviceID devID) { return ""; }
        public override int EnApi_Device_StaticCheckAttributes(DeviceID dev, BaseEngine.DeviceInfo.EAttributes attr) { return 0; }
        public override bool EnApi_Device_Diseq_DoCommand(DeviceID devid, BaseEngine.EDiseq12PositionerCmd cmd, int param) { return true; }
        public override bool EnApi_Device_PlaytimeParser_PatParserScanNewChannels(DeviceID devid, System.Collections.Generic.Dictionary<int, int> list) { return true; }
        public override IntPtr EnAPI_SendWmMessage(int msg, IntPtr wParam, IntPtr lParam) { return IntPtr.Zero; }

        public override bool Module_ShowDialog(IntPtr wndOr0, BaseEngine.EModuleListType type, string id, BaseEngine.GraphID graphID) { return true; }
        public override bool Module_Set(BaseEngine.EModuleListType type, string id) { return true; }
        public override bool Module_Set(BaseEngine.EModuleListType type, System.Collections.Generic.List<BaseEngine.ModuleInfo> list) { return true; }
        public override void EnAPI_SetVolume_loc(int v) { }
        public override string EnAPI_ThMediaProperties(BaseEngine.GraphID graphID) { return ""; }
        public override void EnAPI_AP_SetSettings(bool enabled, bool equalizerEnabled, int agcPeriudMS, bool agcFirstPeriud) { }
        public override bool EnAPI_AP_Equalizer_SetBands(int master, int b0, int b1, int b2, int b3, int b4, int b5, int b6, int b7, int b8, int b9) { return true; }
        /// <summary>
        /// Reports None whatever the platform.
        /// </summary>
        public override IEnginePlatformApi.EAPState EnAPI_AP_IsPressent() { return IEnginePlatformApi.EAPState.None; }
        public override bool EnAPI_AP_Specter_Enable(bool en) { return true; }
        public override string EnAPI_AP_Specter_GetValues(int count, int max) { return ""; }
        public override bool EnAPI_SetSettings(string rec, string av, string dvb, string ts, string other, string lng) { return true; }
        public override void EnAPI_SetCodecs(int posibility, string codecs, bool bRemuxForOpenMAX, bool bSavePictureFromPreviousChannel) { }
        public override string EnAPI_EnumCodecs(string type) { return ""; }
        public override BaseEngine.EVideoRenderCaps EnAPI_Video_GetRenderSupportedCaps(string renderIDor0) { return BaseEngine.EVideoRenderCaps.VRC_NotSupported; }
        public override void EnAPI_Video_SetParam(BaseEngine.GraphID graphid, IEnginePlatformApi.EVideoParamID paramID, int value) { }
        public override int EnAPI_Video_GetParam(BaseEngine.GraphID graphid, IEnginePlatformApi.EVideoParamID paramID) { return 0; }
        public override bool EnAPI_ShowCodecProperties(IntPtr wndHandleOrNull, bool graph, string caption, string id) { return true; }
        public override IEnginePlatformApi.EEngineCodecsCaps EnAPI_GetEngineCodecsCaps() { return IEnginePlatformApi.EEngineCodecsCaps.None; }
        public override bool EnAPI_Graph_Select(BaseEngine.GraphID graphID) { return true; }
        public override bool EnAPI_Graph_Close(BaseEngine.GraphID graphID) { return false; }
        public override string EnAPI_GraphsGetList() { return ""; }
        public override void EnAPI_Graph_SetObject(BaseEngine.GraphID graphid, IEnginePlatformApi.EObjectType objectType, IntPtr v) { }
        public override IntPtr EnAPI_Graph_GetObject(BaseEngine.GraphID graphid, IEnginePlatformApi.EObjectType objectType) { return IntPtr.Zero; }
        public override bool EnAPI_Scanner_Create(string providerParams, BaseEngine.EScannerMode searchMode) { return true; }
        public override void EnAPI_Scanner_Destroy() { }
        public override bool EnAPI_Scanner_ScanTransponder(TransponderInfo tr) { return true; }
        public override string EnAPI_Scanner_GetChannels(int fromIndex) { return ""; }
        public override string EnAPI_Scanner_GetDeliverySystemInfo() { return ""; }
        public override bool EnAPI_Scanner_DoAbort() { return true; }
        public override string EnAPI_Scanner_UpdateChannel(string oldChannel) { return ""; }
        public override bool EnAPI_Scanner_HardwareBlindSearch(string provParam, string stepParams) { return false; }

        public override bool EnAPI_Teletext_SetSettings(bool enableParser, int codepage) { return true; }
        public override string EnAPI_Teletext_GetPage(int page, int subpage) { return ""; }
        public override string EnAPI_Teletext_GetPagesAccessMask() { return ""; }
        public override string EnAPI_Teletext_GetSubPagesAccessMask(int pagenum) { return ""; }
        public override string EnAPI_Teletext_GetState(long numberofupdate) { return ""; }
        public override bool EnAPI_CIMenuCommand(IEnginePlatformApi.ECIMenuCmd cmd, int slot, int answer_imenu, string answer_string) { return true; }
        public override bool EnApi_MosaicRequest(int width, int height, int ChannelsCount, string channels) { return true; }

        /// <summary>
        /// Declared virtual rather than override, so it is a new member of this class, not an
        /// implementation of the base; it returns -1.
        /// </summary>
        public virtual int Reg_Set(IEnginePlatformApi.ECPDialogs dialogID, string data) { return -1; }
        public override string Dialogs_Get(IEnginePlatformApi.ECPDialogs dialogID, DeviceID devID) { return null; }
        /// <summary>
        /// Rejects every dialog write with ParamsNotCorrect, regardless of input.
        /// </summary>
        public override IEnginePlatformApi.EDialogResult Dialogs_Set(IEnginePlatformApi.ECPDialogs dialogID, DeviceID devID, string data) { return IEnginePlatformApi.EDialogResult.ParamsNotCorrect; }
        public override void CPP_SaveText(string fname, string text, bool isAppnedOrNew) { }

        public override string CPP_GetMAC() { return ""; }

        /// <summary>
        /// Always true, so a caller testing this instance finds it usable.
        /// </summary>
        public override bool IsPossible() { return true; }

    }

    /// <summary>
    /// Exports of the native DVB engine library that the managed side calls directly. The library
    /// is not part of this build (EmptyDirectEngineAPI stands in for the engine), so nothing here
    /// is reached: only the engine's own callbacks call these.
    /// </summary>
    static class DirectEngineAPI
    {
        /// <summary>
        /// Library name handed to DllImport; the platform loader resolves it to the actual file,
        /// adding any platform prefix or extension.
        /// </summary>
        const string LIB = "ProgEngine";

        /// <summary>
        /// Releases a subtitle bitmap that the engine handed to OnBitmapSubtitles.
        /// </summary>
        [DllImport(LIB)]
        internal static extern void FreeBitmap(IntPtr bmp);
    }
}
