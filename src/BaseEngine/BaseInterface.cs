/*
 * Declares the data carriers passed between the playback engine and its callers: stream URLs,
 * channel and graph descriptions, signal, buffer and traffic statistics, and registration and
 * option blocks. It also holds a few thin static wrappers that forward mosaic and CI menu commands
 * to the global platform API object. AdditionStreamUrlCollection turns a flat, level-numbered list
 * of stream URLs into a tree with MakeTree, then answers whether that tree offers any real choice.
 * GraphID is the value type that addresses a playback graph, with reserved numbers for the current
 * graph, no graph, all graphs and the media player. Most classes are plain public fields with no
 * validation, so callers fill and read them directly.
 */
using System;
using System.Collections.Generic;
using System.Text;

using BaseTypes;

namespace BaseEngine
{

    /// <summary>
    /// One selectable stream link; m_Level is the nesting depth that MakeTree reads to fill
    /// m_Childs and m_Owner.
    /// </summary>
    public class AdditionStreamUrl
    {

        public ushort m_ID;
        public string m_Caption;
        public string m_Url;
        public bool m_IsSupportedForPlayback;
        public bool m_IsRecordPossible;
        public bool m_IsDownloadPossible;
        public bool m_Is3D;
        public bool m_IsRadio;
        public bool m_bIsDefault;

        public int m_BitrateBPS;
        public int m_VideoWidth;
        public int m_VideoHeight;
        public string m_FormatData; //codec, resolution, etc
        public string m_TransportFormat;
        public string m_RecordExt;
        public int m_Level;
        public EAdditionStreamUrlType m_LinkType;
        /// <summary>
        /// Null on leaves; MakeTree allocates it only for a node that is followed by a deeper one.
        /// </summary>
        public List<AdditionStreamUrl> m_Childs;
        /// <summary>
        /// Set by MakeTree to the node's direct parent; stays null for top-level entries.
        /// </summary>
        public AdditionStreamUrl m_Owner;
        public int m_GuiTag;
    }

    /// <summary>
    /// Holds the top-level entries after MakeTree, the chosen entry and the playlist URL; the
    /// constructor starts with an empty list and no selection.
    /// </summary>
    public class AdditionStreamUrlCollection
    {
        public List<AdditionStreamUrl> m_SubChannels;
        public AdditionStreamUrl m_Current;
        public string m_M3uUrl;

        /// <summary>
        /// Follows a chain of single children downward and returns true as soon as some node has
        /// two or more children; A→[B]→[C, D] gives true, while A→[B]→[C] gives false.
        /// </summary>
        private bool IsMoreOneItemPressent(AdditionStreamUrl sub)
        {
            if (sub.m_Childs == null || sub.m_Childs.Count == 0)
                return false;

            if (sub.m_Childs.Count > 1)
                return true;

            return IsMoreOneItemPressent(sub.m_Childs[0]);
        }

        public AdditionStreamUrlCollection()
        {
            m_Current = null;
            m_M3uUrl = null;
            m_SubChannels = new List<AdditionStreamUrl>();
        }

        /// <summary>
        /// Linear search over the top level only; children under m_Childs are not examined, and the
        /// first match wins when IDs repeat.
        /// </summary>
        public AdditionStreamUrl FindByID(UInt16 id)
        {
            foreach (AdditionStreamUrl sub in this.m_SubChannels)
            {
                if (sub.m_ID == id)
                    return sub;
            }
            return null;
        }

        /// <summary>
        /// True when the top level holds two or more entries, or when its single entry leads
        /// through single children to a node with several; an empty collection gives false.
        /// </summary>
        public bool IsMoreOneItemPressent()
        {
            if (this.m_SubChannels.Count > 1)
                return true;

            if (this.m_SubChannels.Count == 0)
                return false;

            return IsMoreOneItemPressent(this.m_SubChannels[0]);
        }


        /// <summary>
        /// Rebuilds, in place, a flat list ordered as a pre-order walk into a tree. Every run of
        /// entries deeper than an entry is moved into that entry's m_Childs and removed from the
        /// list, and the same is then done recursively to the child list. Levels [A0, B1, C2, D1,
        /// E0] leave [A, E] at the top, with A holding [B, D] and B holding [C]. The loop bound
        /// re-reads nodes.Count, which shrinks as entries are removed.
        /// </summary>
        public static void MakeTree(List<AdditionStreamUrl> nodes)
        {
            for (int t = 0; t < nodes.Count - 1; t++)
            {
                int pi = nodes[t].m_Level;
                // Only a strictly deeper next entry starts a child run; an equal or shallower
                // level leaves the entry as a leaf.
                if (pi < nodes[t + 1].m_Level)
                {
                    nodes[t].m_Childs = new List<AdditionStreamUrl>();
                    int d;
                    for (d = t + 1; (d < nodes.Count) && (nodes[d].m_Level > pi); d++)
                    {
                        nodes[t].m_Childs.Add(nodes[d]);
                        // All descendants first point at this entry; the recursive call below
                        // reassigns grandchildren to their own direct parent.
                        nodes[d].m_Owner = nodes[t];
                        // d is stepped back after removal so the entry that slid into index d is
                        // examined instead of skipped.
                        nodes.RemoveAt(d--);
                    }
                    MakeTree(nodes[t].m_Childs);

                }

            }
        }

    }

    /// <summary>
    /// Contract for a channel scanner: Create prepares it for a provider and mode, ScanTransponder
    /// tunes one transponder, GetChannels and UpdateChannel read results, and Abort stops the work
    /// in progress.
    /// </summary>
    public abstract class EngineScannerApi
    {
        public abstract bool Create(ProviderParams p, EScannerMode searchMode);

        public abstract bool ScanTransponder(TransponderInfo tr);

        public abstract List<Channel> GetChannels(int fromIndex, ref bool _lock, TransponderInfo currentTr);

        public abstract List<DeliverySystemInfo> GetDeliverySystemInfoList();

        public abstract void Abort();

        public abstract bool UpdateChannel(Channel channel, ref Channel0 new_channel);


        public delegate void OnAfterScanTransponderHandler(bool _lock);

        /// <summary>
        /// Raises AfterScanTransponder with the lock result; with no subscribers nothing happens.
        /// </summary>
        public void DoAfterScanTransponder(bool signal_locked)
        {
            if (this.AfterScanTransponder != null)
                this.AfterScanTransponder(signal_locked);
        }






        /// <summary>
        /// Drops every subscriber of AfterScanTransponder; an override that skips the base call
        /// leaves them attached.
        /// </summary>
        public virtual void Destroy()
        {
            this.AfterScanTransponder = null;
        }


        public event OnAfterScanTransponderHandler AfterScanTransponder;


    }

    /// <summary>
    /// The field initializers read the folder helper and the customization manager's static values
    /// each time an instance is built.
    /// </summary>
    public class EngineInitParams
    {

        public string configPath = Tools.MyFolders.GetDataPath().GetPath();
        public TALSALIA.Customization.EEngineCustomMode CustomMode = TALSALIA.Customization.CpcEnginesCustomManager.EngineCustomMode | TALSALIA.Customization.CpcEnginesCustomManager.EngineModeMask;
        public string CustomParams = TALSALIA.Customization.CpcEnginesCustomManager.EngineCustomModeParams;


        /// <summary>
        /// Protected, so instances come from Default or from a derived class.
        /// </summary>
        protected EngineInitParams()
        {
        }

        public static EngineInitParams Default
        {
            // Returns a new object on each read, so changing its fields never affects later
            // callers.
            get { return new EngineInitParams(); }
        }

    }

    public class BaseEngineSetChannelParams
    {
        /// <summary>
        /// Defaults to graph 0, the current graph.
        /// </summary>
        public GraphID GraphID = BaseEngine.GraphID.Current();
        public Channel Channel;
        public List<ProviderParams> ProviderParams;
        public ESetChildChannelMode Mode;
        /// <summary>
        /// MinValue and Zero serve as the unset values for the start time and the file offset.
        /// </summary>
        public DateTime UtcStartTime = DateTime.MinValue;
        public TimeSpan FileStartPosition = TimeSpan.Zero;
        public EPlayerWay ForcePlaybackWay;
        public bool IsChannelChanged;

        public BaseEngineSetChannelParams(ESetChildChannelMode m = ESetChildChannelMode.Normal)
        {
            this.Mode = m;
        }
    }

    public class MediaChannelStatus
    {
        public bool m_bCrypted;
        public bool m_bNoKey;
        public bool m_bTrafficPressent;
    }

    public class GraphDescription
    {
        public enum EType
        {
            Blank = 0,
            FileVideo,
            FileAudio,
            FileTs,
            DsChannel,
            BackgroundRecord,
            Background2
        };

        public GraphID m_GraphID;
        public string m_Caption;
        public EType m_Type;
        public ChannelID m_ChannelID;
        /// <summary>
        /// True only for FileVideo, FileAudio, FileTs and DsChannel.
        /// </summary>
        public bool IsNotBackgroundPlayback
        {
            get
            {
                return
                    m_Type != EType.BackgroundRecord &&
                    m_Type != EType.Background2 &&
                    m_Type != EType.Blank;
            }

        }

    }

    public class GraphDescriptionList
    {
        public GraphDescription[] m_List;
        /// <summary>
        /// Starts at -1, so IsInvalid is true until a graph is assigned.
        /// </summary>
        public GraphID m_CurrentGraphID = GraphID.Invalid();
        public int m_MaxGraphsCount;
        public int m_MainDisplayLeft;
        public int m_MainDisplayTop;
        public int m_MainDisplayRight;
        public int m_MainDisplayBottom;

    }

    public class ChannelTextInfo
    {
        public string m_Name;
        public string m_Genre;
        public string m_WebSite;
        public string m_Description;
        public int m_BitrateBPS;
        public int m_AudioPresentOrMinus;
        public int m_VideoPresentOrMinus;
        public bool m_bFirstMarkOnChannel;
        public bool m_bTimeShiftOverNetModule;
        public long m_ContectSize;
        public TimeSpan m_ContectDuration;
        public bool m_bIsHtmlLink;
        public bool m_bNotHttpRedirect;
        public bool m_bIsTsTransport;
        public GraphID m_GraphID;
        public Channel0 m_Channel0;


        /// <summary>
        /// Any non-zero content size or duration gives true; both zero gives false.
        /// </summary>
        public bool IsClip()
        {
            return m_ContectSize != 0 || m_ContectDuration != TimeSpan.Zero;
        }
    }

    /// <summary>
    /// Base implementation with no teletext support: every method does nothing and the getters
    /// return null or false, so derived classes override what they provide.
    /// </summary>
    public class TeletextApi
    {
        public enum ECodePage
        {
            Unknow = 0,
            Czech = 1,
            Danish = 2,
            Estonian = 3,
            French = 4,
            German = 5,
            Italian = 6,
            Lithuanian = 7,
            Polish = 8,
            Portuguese = 9,
            Romaian = 10,
            Russian = 11,
            Slovak = 12,
            Swedish = 13,
            Turkish = 14,
            Arabic = 15,

            PSEVDO_CODEPAGE = 0xA500
        }

        public virtual void EnableParser(bool enable, ECodePage cp)
        {
        }

        public virtual void SetCodePage(ECodePage cp)
        {
        }

        public virtual string GetPage(int page, int subpage, ref int numberOfUpdate)
        {
            return null;
        }

        public virtual bool GetPresentPageArray(bool[] ar)
        {
            return false;
        }

        public virtual bool GetPresentSubPageArray(int page, bool[] ar)
        {
            return false;
        }

        public virtual bool GetTeletextState(
            UInt32 requestMinNumberOfUpdate,
            ref UInt32 lastNumberOfUpdate,
            List<int> pages,
            List<int> subpages,
            ref int totalcount
            )
        {
            return false;
        }
    }

    public class SignalInfo
    {
        /// <summary>
        /// Negative, so a field holding it is passed over by QualityOrLevel and LevelOrQuality.
        /// </summary>
        public const int NO_VALUE = -1000000;

        public int m_LevelOrBufferingPercent;
        public int m_LevelMDecibelOrMinus2;
        public int m_QualityOrMinus;
        public int m_bSignalLockedOrMinus;
        public int m_bSignalPresentOrMinus;
        /// <summary>
        /// -1 until a peer count is reported.
        /// </summary>
        public int m_Peers = -1;
        public bool m_bErrorMessagePresent;
        public long m_TrafficCounter; //overflow int!
        public ENetworkConnectionStatus m_NetworkStatus;
        public long m_DroppedTraffic;
        public int m_TrafficSpeedCurrent; //overflow int!
        public int m_TrafficSpeedMiddle; //overflow int!
        public float m_SNR;
        public float m_MinSNR;
        public float m_BER;

        /// <summary>
        /// Prefers quality when it is non-negative, otherwise falls back to level or buffering
        /// percent, and clamps a negative fallback to 0. Quality -1 with level 55 gives 55; both
        /// negative gives 0.
        /// </summary>
        public int QualityOrLevel
        {
            get
            {
                if (m_QualityOrMinus >= 0)
                    return m_QualityOrMinus;
                else if (m_LevelOrBufferingPercent < 0)
                    return 0;

                return m_LevelOrBufferingPercent;
            }
        }

        /// <summary>
        /// Mirror of QualityOrLevel with the order reversed: level or buffering percent first, then
        /// quality, then 0.
        /// </summary>
        public int LevelOrQuality
        {

            get
            {
                if (m_LevelOrBufferingPercent >= 0)
                    return m_LevelOrBufferingPercent;

                else if (m_QualityOrMinus < 0)
                    return 0;

                return m_QualityOrMinus;
            }
        }


    }

    public class MediaProperties
    {
        public int m_VideoPid;
        public int m_Width;
        public int m_Height;
        public string m_FrameRate;
        public Ratio m_AspectRatio;
        public int m_VideoBitrate;

        public int m_AudioBitrate; //old
        public string m_AudioFormat;
        public string m_VideoFormat;
        public int m_VideoProfile;
        public int m_VideoLevel;
        public string m_VideoPixelFormat;

        public string m_VideoRenderer;
        public string m_AudioRenderer;

        public int m_WidthAfterCut;
        public int m_HeightAfterCut;
        public string m_Transport;
        public bool m_bTSModeTransport;

        // Audio components
        public int m_AudioPid;
        public int m_AudioChannels;
        public int m_AudioBitsPerSample;
        public int m_AudioSampleRate;

        // Subtitles
        public int m_SubtitlesPid;
        public int m_SubtitlesType;  // Subtitle type (0 - DVB, 1 - Teletext)
        public int m_AudioStreams;   // Number audio streams

        public bool m_IsTeletextPresent;
        public bool m_IsSubtitlesPresent;
    }


    public class AboutEngineInfo
    {
        public ERegistrationState m_RegistrationState;
        public ELicenseType m_LicenseType;
        public int m_EngineApiVersion;
        public int m_TrialDays;
        public int m_EngineVersion;

        public bool m_bRelease;
        /// <summary>
        /// DvbDECADE
        /// </summary>
        public bool m_bProgDVBActived;
        public bool m_bProgTvActived;
        public string m_ExtName = "";

    }


    public class PluginMenuItem
    {
        public string m_Caption;
        public bool m_bChecked;
        public bool m_bDefault;
        public bool m_bSeparator;
        public bool m_bDisabled;
        public int m_ID;
        public List<PluginMenuItem> m_SubItems;
        /// <summary>
        /// Static, so one counter is shared by every menu item.
        /// </summary>
        public static int m_ShowWindowCounter;
    }

    public class ModuleInfo
    {
        public string Name;
        public string ID;
        public bool bEnabled;
        public int Version;

        /// <summary>
        /// Case-insensitive prefix test that is true only when ID starts with the given text; a
        /// null ID throws from ToLower.
        /// </summary>
        public bool IsMediaServer()
        {
            return (this.ID.ToLower().IndexOf("progmediaserver") == 0);
        }

        /// <summary>
        /// Same prefix test with a different prefix.
        /// </summary>
        public bool IsProgStreamer()
        {
            return (this.ID.ToLower().IndexOf("progstreamer") == 0);
        }
    }

    public class Mosaic
    {

        public enum EResult
        {
            OK,
            Error,
            Crypted,
            Impossible
        }

        /// <summary>
        /// Packs every channel into one text message and hands it to the platform API together with
        /// the mosaic size. Each channel contributes its channel text, its provider text and its
        /// extra-field text. All pieces, within and between channels, are joined by the same
        /// four-bar separator, so two channels give c0||||p0||||e0||||c1||||p1||||e1. DiseqItems is
        /// indexed in step with Channels, so it needs at least as many entries.
        /// </summary>
        public static bool Request(
            int width,
            int height,
            List<Channel> Channels,
            List<ProviderParams> DiseqItems)
        {
            TALSALIA.Engines.ProgEngine.IEnginePlatformApi api = TALSALIA.Engines.ProgEngine.IEnginePlatformApi.g_EnginePlatformApi;

            int max = Channels.Count;

            StringBuilder jni_text = new StringBuilder();

            for (int t = 0; t < max; t++)
            {
                if (t > 0)
                    jni_text.Append("||||");

                jni_text.Append(TALSALIA.Engines.ProgEngine.JniTextConvertor.JniFromChannel(Channels[t]));
                jni_text.Append("||||");
                jni_text.Append(TALSALIA.Engines.ProgEngine.JniTextConvertor.ProviderParamsToJni(DiseqItems[t], 0));
                jni_text.Append("||||");
                jni_text.Append(TALSALIA.Engines.ProgEngine.JniTextConvertor.ChannelExtFieldsParamsToJni(DiseqItems[t], Channels[t], TimeSpan.Zero));

            }

            return api.EnApi_MosaicRequest(width, height, max, jni_text.ToString());
        }


        public static void Terminate()
        {
            TALSALIA.Engines.ProgEngine.IEnginePlatformApi api = TALSALIA.Engines.ProgEngine.IEnginePlatformApi.g_EnginePlatformApi;
            // A zero size, zero count and empty text are sent to stop the mosaic; the result is
            // ignored.
            api.EnApi_MosaicRequest(0, 0, 0, "");
        }
    }

    public class BuffersStatus
    {

        public class TranponderBufferStatus
        {

            public class RecordFileInfo
            {

                public RecordProcessID m_RecordCursorID;
                public DateTime m_UtcStartTime;
                public string m_FileName;
                public long m_Size;//no xp x64!
            };

            public class OpenChannel
            {

                public GraphID m_GraphID;
                public int m_SID;
                public List<RecordFileInfo> m_RecordInfos;
                public int m_BufferUsage10000;
                public DateTime m_UtcStartTime;
            };


            public long m_TransponderDeviceID;
            public List<OpenChannel> m_OpenChannels;
            public int m_BufferUsage10000;
            public long m_TimeShiftBufferSize;
            public int m_BufferingSizeInKBytes;
            public DateTime m_UtcStartTime;

            public int m_CacheSize;
            public int m_CacheUsage100;
            public int m_CacheErrors;

            public Channel m_TransponserParams;

        };

        public List<TranponderBufferStatus> m_Transponders;
        public bool m_bPerChannelMode;
        public bool m_bIsSyncRecord;
        public int m_CurrentTransponder;


    }

    public class InputTrafficInformation
    {

        public class Socket
        {

            public enum EType
            {
                None = -1,
                Packet184 = 0,
                Packet920,
                PSISection,
                PESSection,
                TS,
                RawTS,
            }

            public class Stream
            {
                public int m_UniqID;
                public EType m_Type;
                public string m_Caption; // VIDEO, AUDIO, IP, SUBTITLES, DATA
            }

            public int m_Pid;
            public EType m_Type;
            public long m_TraficCount;
            public List<Stream> m_Streams;
        };



        public int m_MaxFilterCount;
        public List<Socket> m_Sockets;
        public Socket m_RawTs_Before;
        public Socket m_RawTs_After;
        public long m_AudioTraffic;
        public long m_VideoTraffic;
        public long m_ChannelTraffic;
        public long m_DroppedChannelTraffic;
        public long m_TotalTraffic;
        public string m_TransportType;
        public bool m_bHtmlSource;

        /// <summary>
        /// Static arrays, shared by the whole process rather than held per instance.
        /// </summary>
        public static bool[] m_Pids_Crypted;
        public static long[] m_Pids_TrafficCounter;

    }

    public class StreamItem
    {

        /// <summary>
        /// Reverses the +100 offset stored by the index-based constructor: index 2 is stored as 102
        /// and read back as 2.
        /// </summary>
        public int IndexFromPid { get { return LngStream.m_IDorPidValue - 100; } }
        public string Text;
        public bool IsSubtitles;

        public Channel Channel;
        public ChannelLngStream LngStream;
        public AdditionStreamUrl Url;

        /// <summary>
        /// The subtitle flag comes from the given stream's type, so lngstream is read here.
        /// </summary>
        public StreamItem(Channel ch, string text, ChannelLngStream lngstream)
        {
            this.Channel = ch;
            this.Text = text;
            this.LngStream = lngstream;
            this.IsSubtitles = lngstream.m_StreamType == EStreamTypes.Subtitle;
        }

        /// <summary>
        /// URL-based item; LngStream keeps its default value and IsSubtitles is false.
        /// </summary>
        public StreamItem(Channel ch, string text, AdditionStreamUrl url)
        {
            this.Channel = ch;
            this.Text = text;
            this.Url = url;
            this.IsSubtitles = false;
        }


        /// <summary>
        /// Item for a stream known only by position. The index is shifted by 100 and narrowed to
        /// ushort before being stored, and the stream type is picked from isSubtitles.
        /// </summary>
        public StreamItem(Channel ch, string text, int index, bool isSubtitles)
        {
            this.Channel = ch;
            this.Text = text;
            this.Url = null;
            this.IsSubtitles = isSubtitles;
            LngStream = default(ChannelLngStream);
            this.LngStream.m_IDorPidValue = (ushort)(index + 100);
            this.LngStream.m_StreamType = isSubtitles ? EStreamTypes.Subtitle : EStreamTypes.Audio;




        }
    }

    public class BitmapSubtitlesParams : IDisposable
    {

        public object NativeBitmap;
        public object FrameworkBitmap;
        public int DataSize;

        public bool ext;
        public bool last;
        public float Left;
        public float Top;
        public float Right;
        public float Bottom;
        public int DisplayWidth;
        public int DisplayHeight;

        /// <summary>
        /// Disposes the framework bitmap before the native one, each only when it implements
        /// IDisposable, and clears both references so a second call does nothing.
        /// </summary>
        public void Dispose()
        {
            IDisposable id;

            id = this.FrameworkBitmap as IDisposable;
            if (id != null)
            {
                id.Dispose();
            }
            this.FrameworkBitmap = null;

            id = this.NativeBitmap as IDisposable;
            if (id != null)
            {
                id.Dispose();
            }
            this.NativeBitmap = null;
        }
    }

    public class CI
    {

        public enum ECamSlotStatus
        {
            Empty = 0,
            Inserted,
            OK,
            Unknow
        }

        ;

        public class Menu
        {

            public bool m_bIsMenu;
            public string m_Header;
            public string m_SubHeader;
            public string m_ButtomLine;
            public List<string> m_Items = new List<string>();

        }

        public delegate void OnUpdateMenuHandler(Menu menu);
        public delegate void OnStatusTextHandler(int slot, ECamSlotStatus state, string text);
        public delegate void OnRequestInputHandler(int slot, bool Blind, int length);
        /// <summary>
        /// Plain static delegate fields shared process-wide; any code can assign, combine or clear
        /// them.
        /// </summary>
        public static OnUpdateMenuHandler OnUpdateMenu;
        public static OnStatusTextHandler OnStatusText;
        public static OnRequestInputHandler OnRequestInput;



        /// <summary>
        /// Forwards the command to the global platform API with the slot; open and close pass 0 and
        /// null for the item index and text.
        /// </summary>
        public static bool OpenMenu(int slot)
        {
            return TALSALIA.Engines.ProgEngine.IEnginePlatformApi.g_EnginePlatformApi.EnAPI_CIMenuCommand(TALSALIA.Engines.ProgEngine.IEnginePlatformApi.ECIMenuCmd.OpenMenu, slot, 0, null);
        }

        public static void CloseMenu(int slot)
        {
            TALSALIA.Engines.ProgEngine.IEnginePlatformApi.g_EnginePlatformApi.EnAPI_CIMenuCommand(TALSALIA.Engines.ProgEngine.IEnginePlatformApi.ECIMenuCmd.CloseMenu, slot, 0, null);
        }

        /// <summary>
        /// Sends the reply, with the chosen item index and text, for the menu on the given slot.
        /// </summary>
        public static bool Answer(int slot, int imenu, string s)
        {
            return TALSALIA.Engines.ProgEngine.IEnginePlatformApi.g_EnginePlatformApi.EnAPI_CIMenuCommand(TALSALIA.Engines.ProgEngine.IEnginePlatformApi.ECIMenuCmd.Answer, slot, imenu, s);
        }



    }

    public class EngineRegistrationState
    {
        public enum ELongRegistrationState
        {
            sIsTrial,
            sIsRegistered,
            sInvalidLicense,
            sInvalidHardwareLicense,
            sNoMoreHwdChanges,
            sLicenseExpired,
            sIsNotRegistered
        };


        public ELongRegistrationState m_LongState;
        public ELicenseType m_LicenceType;
        public int m_TrialDays;
        public string m_HardwareID;
        public string m_Name;
        public bool m_bRequestName;

    };

    public class EngineRegistrationParams
    {
        public string m_Name;
        public string m_Key;

    };

    public class BDAOptions
    {

        public List<string> m_Modes;

        public int m_ModeIndex;
        public int m_DiseqRepeatCount2;
        public TimeSpan m_DiseqDelay;

        public bool m_IsNotStartMoreOneDeviceAtOnce;
        public bool m_IsUseTunerRequest;
        public bool m_IsUseDemultiplexor;
        public bool m_IsUseSymbolrateinKS;
        public bool m_bHybridTuner_C_T;
        public bool m_bHybridTuner_C_T_Possible;
    }

    public class ProxyParams
    {

        public bool m_bEnabled;
        public string m_Host;
        public int m_Port;

        public bool m_bAuthenticationEnabled;
        public string m_Login;
        public string m_Password;
    }

    public class NetworkRecommendations
    {

        public int m_MaxVideoWidth = 0;
        public int m_MaxVideoHeight = 0;
        public int m_MaxBitrate = 0;
    }



    /// <summary>
    /// Graph handle with reserved values: 0 is the current graph, -1 invalid, -2 all graphs and
    /// 1000000 the media player. A default(GraphID) is therefore the current graph.
    /// </summary>
    public struct GraphID : IComparable<GraphID>, IEquatable<GraphID>
    {
        private int ID;

        public int UnsafeID { get { return ID; } }

        public GraphID(int id)
        {
            this.ID = id;
        }

        public bool IsCurrent { get { return ID == 0; } }
        /// <summary>
        /// Any negative value counts as invalid, including the -2 used by ForAllGraphs.
        /// </summary>
        public bool IsInvalid { get { return ID < 0; } }
        /// <summary>
        /// Non-negative values, including the current graph and the media player, count as good.
        /// </summary>
        public bool IsGood { get { return ID >= 0; } }
        public bool IsMediaPlayer { get { return ID == 1000000; } }//1M



        public bool Equals(GraphID other)
        {
            return other.ID == ID;
        }

        /// <summary>
        /// Returns other minus this, so a positive result means other is larger, and sorting with
        /// this comparer places larger IDs first.
        /// </summary>
        public int CompareTo(GraphID other)
        {
            return other.ID - ID;
        }


        static public GraphID Current()
        {
            return new GraphID(0);
        }

        static public GraphID Invalid()
        {
            return new GraphID(-1);
        }

        static public GraphID ForAllGraphs()
        {
            return new GraphID(-2);
        }

        static public GraphID MediaPlayerGraphID()
        {
            return new GraphID(1000000);
        }
    }
}
