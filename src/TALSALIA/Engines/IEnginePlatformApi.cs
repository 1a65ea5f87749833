/*
 * Defines the contract that each platform back end of the engine implements. Abstract members must
 * be overridden, while most virtual ones default to an unsupported answer (false, null, 0,
 * IntPtr.Zero, a no-op or ParamsNotCorrect), so a back end may leave them out and callers must
 * cope with those answers. Most data crosses as text that callers convert with JniTextConvertor or
 * split by hand, and graphs and devices are named by GraphID and DeviceID. The static
 * g_EnginePlatformApi holds the wrapper most recently given to an EnginePlatformApiCPCImp
 * constructor.
 */
using System;
using System.Collections.Generic;


namespace TALSALIA.Engines
{
    namespace ProgEngine
    {

        /// <summary>
        /// OS-dependent api-wrapper
        /// ProgDVB.Native
        /// Built-in-Engine (used by EPlatform on windows and by browser)
        /// </summary>
        public abstract class IEnginePlatformApi
        {
            /// <summary>
            /// Overwritten by every EnginePlatformApiCPCImp constructor, whichever instance is the
            /// default.
            /// </summary>
            public static IEnginePlatformApi g_EnginePlatformApi;

            /// <summary>
            /// EnginePlatformApiCPCImp.IsPossible and GetNotNetDevices check this before relying on
            /// the back end.
            /// </summary>
            public abstract bool IsPossible();
            public abstract void EnAPI_EnableLog(string logPath, int loglevel);
            /// <summary>
            /// EnginePlatformApiCPCImp.PreinitIfNeed calls this at most once per instance.
            /// bNoGraphMode, bRestartApplication, bEnableCrashReport and bServiceMode are all
            /// false, and isProgDVB and asyncThreadMode are derived from the platform.
            /// </summary>
            public abstract bool EnAPI_Preinit(bool bNoGraphMode, string configPath, bool bRestartApplication, bool bEnableCrashReport, bool bServiceMode, int customMode, string customParams, bool isProgDVB, bool asyncThreadMode);
            /// <summary>
            /// First step of EnginePlatformApiCPCImp.Start; returning false skips applying settings
            /// and starting devices.
            /// </summary>
            public abstract bool EnAPI_Start(bool notBeforeSetChannel);
            public abstract bool EnAPI_UnregistrationBackApi();
            public abstract void EnAPI_UiCommandResult(int cmd, string s);
            /// <summary>
            /// May return null, in which case GetAboutEngineInfo2 supplies an empty
            /// AboutEngineInfo.
            /// </summary>
            public abstract string GetAboutEngineInfo();
            public abstract void EnAPI_Stop();
            public abstract void EnAPI_Engine_OnAppState(BaseEngine.EApplicationState state);
            public abstract void EnAPI_UIThreadCall();
   
            //прагматика: 
            //Graph 0-никогда не будет заполнен
            //Если он не заполнен, то нужно сначала вызвать EnAPI_Graph_Open   а уже потом делать остальные
            public abstract IntPtr EnAPI_Graph_SetSurfaceOrParentWnd(BaseEngine.GraphID id, BaseEngine.VideoSurface.VideoSurfaceWrapper v, string debugStr);
            public abstract void EnAPI_Graph_Video_MoveWindow(BaseEngine.GraphID id, int x, int y, int w, int h, bool needToForeground);

            //deprecated
            public abstract void EnAPI_SetDisplaySize(int w, int h);

            public abstract BaseEngine.GraphID EnAPI_SetChannel(BaseEngine.GraphID graphID, string chParams, string provParams, string extFields, long utcStartTime, BaseEngine.ESetChildChannelMode setmode, int forcePlaybackMode, int IDOfSetChannelOperation, out bool isChannelChanged);

            //file playback
            public abstract bool EnAPI_PlaybackFile(string fname, bool isTest, TimeSpan startTime, TimeSpan chapterStart, TimeSpan chapterDuration);

            /// <summary>
            /// Set transponder to scanners
            /// Return (estimated) time for switching
            /// </summary>
            public abstract TimeSpan EnAPI_SetTransponder(string trInfo, string provParams, string EpgChannel);
            public abstract bool EnAPI_SetSubtitles(bool en, int pid, bool isTeletext);
            public abstract bool EnAPI_SetAudioPid(BaseEngine.GraphID graphID, int type, int pid);

            public abstract string EnAPI_Graph_GetChannel(BaseEngine.GraphID graphID);
            /// <summary>
            /// Takes a plain int graph id; a null reply makes EnAPI_Graph_GetSubChannels2 return
            /// null.
            /// </summary>
            public abstract string EnAPI_Graph_GetSubChannels(int graphID);
            public abstract void EnAPI_StopChannel(BaseEngine.GraphID graphID);
            public abstract BaseEngine.Graph.EPauseResult EnAPI_Graph_Pause(BaseEngine.GraphID graphID);
            public abstract bool EnAPI_Graph_IsPaused(BaseEngine.GraphID graphID);
            public virtual IntPtr EnAPI_Graph_GetTimeshiftIconUtc(DateTime st){ return IntPtr.Zero;}
            public virtual void EnAPI_Graph_UpdatePmtAgain(BaseEngine.GraphID graphID){}
            public virtual bool EnAPI_Graph_SetECMPid(BaseEngine.GraphID graphID, int pid){return false;}

            public abstract string EnAPI_Graph_CreateScreenShot(BaseEngine.GraphID graphID, string fname);
    
            public abstract string EnAPI_GetMemoryReport();
            /// <summary>
            /// Text form of the state. EnginePlatformApiCPCImp forwards only the typed
            /// GraphPlaybackInfo form below.
            /// </summary>
            public abstract string EnAPI_ThGetAllState(ref string criticalMessage);

            public abstract BaseEngine.TimeShiftStatus GetTimeShiftState();

            public abstract string GetErrorMessageText();

    
            public abstract GraphPlaybackInfo EnAPI_ThGetAllState2(ref string criticalMessage);
            public abstract string EnAPI_ThGetState(uint graphOfDevID, EStateMode sm);
            /// <summary>
            /// Members up to UtcStartTime take the implicit values 0 to 11, and GetPTS is set to
            /// 14, so 12 and 13 have no name here.
            /// </summary>
            public enum EStateMode
            {
                CriticalMessage, //plain text
                MediaParamsShort, //old style
                MediaParamsLong, //new style
                Timeshift, //key-value
                TunerStateForGraph,
                TunerStateForDevice,
                PlaybackFileName,
                MediaChannelStatus,
                BuffersInfo, //buffers information
                IsSyncRecording,
                InpurtTraffic,
                UtcStartTime,
                GetPTS = 14,
            }

            //when uiTunerEx.NetworkConnectionStatus changed
            public abstract void EnAPI_SetNetworkConnectionStatusFromUI(BaseTypes.DeviceID devID, BaseEngine.ENetworkConnectionStatus status);

            //time shift 
            public abstract bool EnAPI_Graph_ChangePosition(BaseEngine.GraphID graphID, int seconds, bool isOffset, int generation);

            public abstract void EnAPI_MediaPlayerPlusPlayState(int bufferingOrMinusForPlay);

            //recording to file
            public abstract string EnAPI_Record_ThStart(BaseEngine.GraphID graphID, string filename, bool isManual, int durationSecondsOrMinus, int finishAction, bool useUiReceiver);
            public abstract void EnAPI_Record_ThStop(BaseEngine.GraphID graphID, int recordID);
            public abstract string EnAPI_Record_GetPossibility(BaseEngine.GraphID graphID);
            /// <summary>
            /// A recording is named by its graph plus record ID;
            /// EnginePlatformApiCPCImp.GetRecordState converts this text.
            /// </summary>
            public abstract string EnAPI_Record_GetState(BaseEngine.GraphID graphID, int recordID);
            public abstract bool EnAPI_Record_SetClipParameters(BaseEngine.RecordProcessID id, string fname, DateTime endTime, int finishaction);
            /// <summary>
            /// The default reports failure, so a back end that does not override it refuses the
            /// mode.
            /// </summary>
            public virtual bool EnAPI_SetSyncRecordMode(bool en) { return false; }

            /// <summary>
            /// Selects what EnAPI_Graph_SetObject and EnAPI_Graph_GetObject carry in their IntPtr;
            /// the type of that value depends on the member, as noted beside each one.
            /// </summary>
            public enum EObjectType
            {
                AnyRecordID, //RecordProcessID
                ManualRecordID, //RecordProcessID
                Tag,//string
                IsVideoWindowPresentTmp,   // bool always return true
                DeviceID, // OSWrapperDeviceID
            }
            public abstract void EnAPI_Graph_SetObject(BaseEngine.GraphID graphid, EObjectType objectType, IntPtr v);
            public abstract IntPtr EnAPI_Graph_GetObject(BaseEngine.GraphID graphid, EObjectType objectType);

          

            //WARNING: EngineModule NEW Devices List (for service!!!)
            ///return descriptions of devices - non net, tuner-devices and one for overall info (DE_DeviceType.Misconfigured)
            public abstract string EnAPI_Devices_GetList(BaseEngine.EModuleListType typeofList);
            public virtual bool EnAPI_Devices_ShowDialog(IntPtr wndOr0, BaseTypes.DeviceID devID){return false;}
            /// <summary>
            /// The default null makes Device_GetMisInfo2 return null.
            /// </summary>
            public virtual string EnAPI_Devices_GetMisInfo(BaseTypes.DeviceID devID){ return null; }

            /// <summary>
            /// devices is the text built by EnginePlatformApiCPCImp.StartDevices: one
            /// "DllNameID:SubID||" entry per device, with SubID in four hex digits, or an empty
            /// string.
            /// </summary>
            public abstract bool EnAPI_Devices_StartDevices(string devices);
            public abstract int EnApi_Device_StaticCheckAttributes(BaseTypes.DeviceID dev, BaseEngine.DeviceInfo.EAttributes attr);


            public virtual bool EnApi_Device_Diseq_DoCommand(BaseTypes.DeviceID devid, BaseEngine.EDiseq12PositionerCmd cmd, int param) { return false; }
            public virtual bool EnApi_Device_PlaytimeParser_PatParserScanNewChannels(BaseTypes.DeviceID devid, Dictionary<int, int> list) { return false; }
            

            public abstract void EnAPI_SetVolume_loc(int v);


            /// <summary>
            /// May return null. EnAPI_ThMediaProperties2 converts non-null text inside a try block
            /// and maps failures to null.
            /// </summary>
            public abstract string EnAPI_ThMediaProperties(BaseEngine.GraphID graphID);

            /// <summary>
            /// WPF and Android only
            /// </summary>
            public virtual IntPtr EnAPI_SendWmMessage(int msg, IntPtr wParam, IntPtr lParam) { return IntPtr.Zero; }
            public virtual bool Module_ShowDialog(IntPtr wndOr0, BaseEngine.EModuleListType type, string id, BaseEngine.GraphID graphID) { return false; }
            public virtual bool Module_Set(BaseEngine.EModuleListType type, string id) { return false; }
            public virtual bool Module_Set(BaseEngine.EModuleListType type, List<BaseEngine.ModuleInfo> list) { return false; }


            /// <summary>
            /// The default reports VRC_Supported, unlike most virtual defaults here, which report
            /// lack of support.
            /// </summary>
            public virtual BaseEngine.EVideoRenderCaps EnAPI_Video_GetRenderSupportedCaps(string renderIDor0){ return BaseEngine.EVideoRenderCaps.VRC_Supported; }
            /// <summary>
            /// Values start at 1, so default(EVideoParamID), which is 0, matches no parameter.
            /// </summary>
            public enum EVideoParamID
            {
                Zoom = 1,
                Ratio = 2,
                LetterBox = 3,
                Format3D = 4,
                Brightness = 5,
                Contrast = 6,
                Saturation = 7,
                Hue = 8,
                Parallax = 9,
                ParentControlDialogMode = 10,
                MultiChannelRendering = 11,
            }

            public virtual void EnAPI_Video_SetParam(BaseEngine.GraphID graphid, EVideoParamID paramID, int value){}
            public virtual int EnAPI_Video_GetParam(BaseEngine.GraphID graphid, EVideoParamID paramID){ return 0; }

            public enum EAPState
            {
                None,
                PresentButWaitChannel,
                Present,
            }

            public abstract void EnAPI_AP_SetSettings(bool enabled, bool equalizerEnabled, int agcPeriudMS, bool agcFirstPeriud);
            public abstract bool EnAPI_AP_Equalizer_SetBands(int master, int b0, int b1, int b2, int b3, int b4, int b5, int b6, int b7, int b8, int b9);
            public abstract EAPState EnAPI_AP_IsPressent();
            public abstract bool EnAPI_AP_Specter_Enable(bool en);
            public abstract string EnAPI_AP_Specter_GetValues(int count, int max);

            public abstract bool EnAPI_SetSettings(string rec, string av, string dvb, string ts, string other, string lng);
    

            /// <summary>
            /// Each member is a distinct bit, so members combine; for example, Amcodec | FFmpegAC3
            /// is 0x03.
            /// </summary>
            [Flags]
            public enum EEngineCodecsCaps
            {
                None = 0,
                Amcodec = 0x01,
                FFmpegAC3 = 0x02,
                FFmpegH265 = 0x4,
                FFmpegSoftware = 0x8,
                FFmpegHarware = 0x10,
            }
    
            public abstract void EnAPI_SetCodecs(int posibility, string codecs, bool bRemuxForOpenMAX, bool bSavePictureFromPreviousChannel);
            /// <summary>
            /// EnginePlatformApiCPCImp.EnAPI_EnumCodecs reads the reply as key and value line
            /// pairs, with '!' before the selected key.
            /// </summary>
            public abstract string EnAPI_EnumCodecs(string type);
            public abstract bool EnAPI_ShowCodecProperties(IntPtr wndHandleOrNull, bool graph, string caption, string id);
            public abstract EEngineCodecsCaps EnAPI_GetEngineCodecsCaps();

            public abstract bool EnAPI_Graph_Select(BaseEngine.GraphID graphID);
            public abstract bool EnAPI_Graph_Close(BaseEngine.GraphID graphID);
            public abstract string EnAPI_GraphsGetList();

            //scanner
            public abstract bool EnAPI_Scanner_Create(string providerParams, BaseEngine.EScannerMode searchMode);
            /// <summary>
            /// ProgEngineScannerAPI.Destroy calls EnAPI_Scanner_DoAbort before this, so a running
            /// scan is stopped first.
            /// </summary>
            public abstract void EnAPI_Scanner_Destroy();
            public abstract bool EnAPI_Scanner_ScanTransponder(BaseTypes.TransponderInfo tr);
            /// <summary>
            /// Reply entries are separated by "||||" and may include "lock" markers;
            /// ProgEngineScannerAPI.GetChannels parses them.
            /// </summary>
            public abstract string EnAPI_Scanner_GetChannels(int fromIndex);
            public abstract string EnAPI_Scanner_GetDeliverySystemInfo();
            public abstract bool EnAPI_Scanner_DoAbort();
            /// <summary>
            /// Takes and returns channel text; a null or empty reply makes
            /// ProgEngineScannerAPI.UpdateChannel report no update.
            /// </summary>
            public abstract string EnAPI_Scanner_UpdateChannel(string oldChannel);
            public virtual bool EnAPI_Scanner_HardwareBlindSearch(string provParam, string stepParams){ return false; }

            public virtual bool EnAPI_CIMenuCommand(ECIMenuCmd cmd, int slot, int answer_imenu, string answer_string){ return false; }
            public virtual bool EnApi_MosaicRequest(int width, int height, int ChannelsCount, string channels) { return false; }

            /// <summary>
            /// EngineTeletextApi.SetCodePage always passes enableParser as true, while EnableParser
            /// passes the caller's flag.
            /// </summary>
            public abstract bool EnAPI_Teletext_SetSettings(bool enableParser, int codepage);
            public abstract string EnAPI_Teletext_GetPage(int page, int subpage);
            /// <summary>
            /// EngineTeletextApi.GetPresentPageArray stores mask character i at array index i +
            /// 100.
            /// </summary>
            public abstract string EnAPI_Teletext_GetPagesAccessMask(); //10-899 462 bits..."01010101010101"
            public abstract string EnAPI_Teletext_GetSubPagesAccessMask(int pagenum); //0-8 9 bits..."01010101010101"
            /// <summary>
            /// EngineTeletextApi.GetTeletextState passes a uint here and splits the reply at
            /// commas.
            /// </summary>
            public abstract string EnAPI_Teletext_GetState(long numberofupdate); //total,lastupdate, count, {page,subpage}

            //Dialogs
            public enum ECPDialogs
            {
                None,
                Reg,
                BDA,
                Proxy,
                NetworkRecommendations,
            }
            /// <summary>
            /// Defaults to null; Reg_GetStatus2 and Get_BDA map a null reply to a null result.
            /// </summary>
            public virtual string Dialogs_Get(ECPDialogs dialogID, BaseTypes.DeviceID devID){ return null; }
            public enum EDialogResult
            {
                /// <summary>
                /// OK is 0, so default(EDialogResult) reads as success.
                /// </summary>
                OK,
                OkRequestRestart,
                ParamsNotCorrect,
            }

            /// <summary>
            /// The default rejects every request, whatever the dialog or data.
            /// </summary>
            public virtual EDialogResult Dialogs_Set(ECPDialogs dialogID, BaseTypes.DeviceID devID, string data)
            {
                return EDialogResult.ParamsNotCorrect;
            }


            public abstract void CPP_SaveText(string fname, string text, bool isAppnedOrNew);
            public abstract string CPP_GetMAC();


            /// <summary>
            /// The explicit values 0 to 2 form the cmd argument of EnAPI_CIMenuCommand, whose
            /// default returns false.
            /// </summary>
            public enum ECIMenuCmd
            {
                OpenMenu = 0,
                CloseMenu = 1,
                Answer = 2,
            }
        }
    }
}
