/*
 * Keeps the process-wide playback engine configuration in static state: the chosen engine, several
 * sub-settings objects, private backing fields and two ini handles, OsIni and CommonIni. Load2
 * must run first because it stores the ini handles, loads each sub-settings object and fills the
 * backing fields. The public property setters write through to those handles, so calling a setter
 * before Load2 would reach a null ini. Save writes the engine choice and five of the sub-settings
 * objects, then calls OsIni.Save. The engine default in Load2 and every engine requested through
 * SetValues2 pass through FixEngineTypeIfNeed.
 */
using BaseTypes;
using TALSALIA.Customization;
using NoPCLImp;
using TALSALIA.Scanner;
using Tools;
using Providers;
using TALSALIA.Engines.ProgEngine;

namespace TALSALIA.Engines.Settings
{
    public class EnginesSettings
    {
        /// <summary>
        /// Section name used for most engine keys in both ini files; the external-player keys use
        /// "EP" instead.
        /// </summary>
        public const string EngineKey = "ProgEngine";
        /// <summary>
        /// Set by Load2 and SetValues2, and written as the "Enabled" key by Save.
        /// </summary>
        public static EEngine UsedEngine = EEngine.ProgDVBEngine;
        /// <summary>
        /// Stored in the ini as its integer value, so these numbers must stay stable for existing
        /// files to load correctly.
        /// </summary>
        public enum EDeinterlaceMode
        {
            Disabled = 0,
            bwdif = 1,
            w3fdif = 2,
            yadif = 3
        };
        /// <summary>
        /// Persisted as an integer under "Enabled". Error (-1) is what
        /// GetDefaultEngineIfProgDVBEngineNotPossible returns when no engine is possible.
        /// </summary>
        public enum EEngine
        {
            MediaPlayer = 0,
            ProgDVBEngine = 1,
            ExoPlayer = 2,
            ExternalPlayer = 3,
            LibVLC = 4,
            Error = -1
        };
        public static RecordSettings Record = new RecordSettings();
        public static AVSettings AV = new AVSettings();
        public static OtherSettings Other = new OtherSettings();
        public static TimeshiftSettings TimeShift = new TimeshiftSettings();
        public static DVBEngineSettings DVBEngine = new DVBEngineSettings();
        public static LanguagesOptions Languages = new LanguagesOptions();
        public static LibVlcSettings LibVlc = new LibVlcSettings();
        public static Tools.NetIniFile CommonIni;
        public static Tools.NetIniFile OsIni;
        private static int _BufferingMS = 2000;
        private static bool _bEnableSubtitles = false;
        private static bool _bRemuxForOpenMAX = false;
        private static bool _bVideoRenderer32bppMode;
        private static bool _bSavePictureFromPreviousChannel = false;
        private static EDeinterlaceMode _DeinterlaceOfMpeg2;
        private static EDeinterlaceMode _DeinterlaceOfH264;
        public static string DebugRecordPath = "";
        private static BaseTypes.EPlayerWay _Ac3PlaybackWay;
        private static BaseTypes.EPlayerWay _VodPlaybackWay;
        private static bool _bUseEngineForExternalPlayer = false;
        private static string _ExternalPlayerPackageName;
        /// <summary>
        /// Uses a fixed priority, LibVLC, then ExoPlayer, MediaPlayer and ExternalPlayer, and
        /// returns the first one GlobalCPC reports as possible.
        /// </summary>
        public static EEngine GetDefaultEngineIfProgDVBEngineNotPossible()
        {
            if (GlobalCPC.IsLibVlcPossible)
            {
                return EEngine.LibVLC;
            }
            else if (GlobalCPC.IsExoplayerPossible)
            {
                // When Exoplayer is possible, this returns EEngine.ExoPlayer.
                return EEngine.ExoPlayer;
            }
            else if (GlobalCPC.IsMediaPlayerPossible)
            {
                return EEngine.MediaPlayer;
            }
            else if (GlobalCPC.IsExternalPossible)
            {
                return EEngine.ExternalPlayer;
            }
            // Reached when no engine is available. Callers get Error (-1), and SetValues2 can
            // store it as UsedEngine.
            return EEngine.Error;
        }
        /// <summary>
        /// Only ProgDVBEngine is checked and replaced; any other value is returned unchanged, even
        /// if that engine is not possible. Example: ProgDVBEngine on a platform without it, without
        /// LibVLC but with ExoPlayer, yields ExoPlayer.
        /// </summary>
        public static EEngine FixEngineTypeIfNeed(EEngine en)
        {
            if (en == EEngine.ProgDVBEngine && !GlobalCPC.IsProgDVBEnginePossible)
            {
                en = GetDefaultEngineIfProgDVBEngineNotPossible();
            }

            return en;
        }
        /// <summary>
        /// Each setter here updates the backing field and writes to the ini immediately. Setters
        /// with an equality check skip the write when the value is unchanged; the others always
        /// write.
        /// </summary>
        public static int BufferingMS
        {
            get { return _BufferingMS; }
            set
            {
                _BufferingMS = value;
                OsIni.WriteInt(EngineKey, "BufferingMS", _BufferingMS);
            }
        }
        public static bool bEnableSubtitles
        {
            get { return _bEnableSubtitles; }
            set
            {
                _bEnableSubtitles = value;
                // Subtitles are stored in CommonIni, whereas the other properties here use OsIni.
                CommonIni.WriteBool(EngineKey, "EnableSubtitles", _bEnableSubtitles);
            }
        }
        public static bool bRemuxForOpenMAX
        {
            get { return _bRemuxForOpenMAX; }
            set
            {
                if (_bRemuxForOpenMAX != value)
                {
                    _bRemuxForOpenMAX = value;
                    OsIni.WriteBool(EngineKey, "RemuxForOpenMAX", _bRemuxForOpenMAX);
                }
            }
        }
        public static bool bSavePictureFromPreviousChannel
        {
            get { return _bSavePictureFromPreviousChannel; }
            set
            {
                if (_bSavePictureFromPreviousChannel != value)
                {
                    _bSavePictureFromPreviousChannel = value;
                    OsIni.WriteBool(EngineKey, "SavePictureFromPrev", _bSavePictureFromPreviousChannel);
                }
            }
        }
        public static BaseTypes.EPlayerWay Ac3PlaybackWay
        {
            get { return _Ac3PlaybackWay; }
            set
            {
                _Ac3PlaybackWay = value;
                OsIni.WriteInt(EngineKey, "Ac3Playback", (int)_Ac3PlaybackWay);
            }
        }

        public static BaseTypes.EPlayerWay VodPlaybackWay
        {
            get { return _VodPlaybackWay; }
            set
            {
                _VodPlaybackWay = value;
                OsIni.WriteInt(EngineKey, "VodPlayback", (int)_VodPlaybackWay);
            }
        }

        public static bool VideoRenderer32bppMode
        {
            get { return _bVideoRenderer32bppMode; }
            set
            {
                _bVideoRenderer32bppMode = value;
                OsIni.WriteBool(EngineKey, "VideoRenderer32bppMode", _bVideoRenderer32bppMode);
            }
        }

        public static EDeinterlaceMode DeinterlaceOfMpeg2
        {
            get { return _DeinterlaceOfMpeg2; }
            set
            {
                _DeinterlaceOfMpeg2 = value;
                OsIni.WriteInt(EngineKey, "DeinterlaceOfMpeg2", (int)_DeinterlaceOfMpeg2);
            }
        }

        public static EDeinterlaceMode bDeinterlaceOfH264
        {
            get { return _DeinterlaceOfH264; }
            set
            {
                _DeinterlaceOfH264 = value;
                OsIni.WriteInt(EngineKey, "DeinterlaceOfH264", (int)_DeinterlaceOfH264);
            }
        }

        public static bool bUseEngineForExternalPlayer
        {
            get { return _bUseEngineForExternalPlayer; }
            set
            {
                if (_bUseEngineForExternalPlayer!=value)
                {
                    _bUseEngineForExternalPlayer = value;
                    // External-player keys live in the "EP" section rather than under EngineKey.
                    OsIni.WriteBool("EP", "UseEngine", _bUseEngineForExternalPlayer);
                }
            }
        }
        public static string ExternalPlayerPackageName
        {
            get { return _ExternalPlayerPackageName; }
            set
            {
                if (_ExternalPlayerPackageName != value)
                {
                    _ExternalPlayerPackageName = value;
                    OsIni.WriteString("EP", "ID", _ExternalPlayerPackageName);
                }
            }
        }
        /// <summary>
        /// The ini handles are assigned first because everything below reads from them. The engine
        /// default is computed before "Enabled" is read so that it can serve as that key's
        /// fallback.
        /// </summary>
        public static void Load2(Tools.NetIniFile osini, Tools.NetIniFile commonIni, string region2char)
        {
            OsIni = osini;
            CommonIni = commonIni;

            if (GlobalCPC.IsWinCodecsMode)
            {
                WinCodec.Load();
            }

            EEngine useenghine = CpcEnginesCustomManager.Current.GetDefault_Engine();
            useenghine = FixEngineTypeIfNeed(useenghine);

            // The stored value is used as it is; only the fallback went through
            // FixEngineTypeIfNeed. Example: if the default is ProgDVBEngine, it is not possible
            // and LibVLC is, the fallback becomes 4, but a stored 1 still yields ProgDVBEngine.
            UsedEngine = (EEngine)OsIni.ReadInt(EngineKey, "Enabled", (int)useenghine);

            _bUseEngineForExternalPlayer = OsIni.ReadBool("EP", "UseEngine", false);

            _BufferingMS = OsIni.ReadInt(EngineKey, "BufferingMS", CpcEnginesCustomManager.Current.GetDefault_BufferingMS());

            AV.Load();
            TimeShift.Load();
            Record.Load();
            DVBEngine.Load();
            Other.Load();
            Languages.Load(region2char);
            LibVlc.Load();
            // _bFirstLoad is false unless something sets it before this call. Clearing it
            // afterwards means CheckFirstLoad runs at most once each time the flag is set, and
            // only on the Windows_ProgDVB platform.
            if (GlobalCPC.CpcPlatform == ECpcPlatform.Windows_ProgDVB)
            {
                if (_bFirstLoad)
                {
                    AllSettings.CheckFirstLoad();
                }
                _bFirstLoad = false;
            }
            PlaybackWays._m.Init(OsIni);
            _bRemuxForOpenMAX = OsIni.ReadBool(EngineKey, "RemuxForOpenMAX", false);
            // Each of these values is first set to a customization or platform default, which the
            // ini read below then uses as its fallback, so a missing key keeps that default.
            _bSavePictureFromPreviousChannel = CpcEnginesCustomManager.Current.GetDefault_BoolValue(ECpcBool.SavePictureFromPrev);
            _Ac3PlaybackWay = PlatformDepended.DefaultPlaybackSettings.GetDefaultAc3Way();
            _VodPlaybackWay = PlatformDepended.DefaultPlaybackSettings.GetVODPlaybackWay();
            _bSavePictureFromPreviousChannel = OsIni.ReadBool(EngineKey, "SavePictureFromPrev", _bSavePictureFromPreviousChannel);
            _Ac3PlaybackWay = (BaseTypes.EPlayerWay)OsIni.ReadInt(EngineKey, "Ac3Playback", (int)_Ac3PlaybackWay);
            _VodPlaybackWay = (BaseTypes.EPlayerWay)OsIni.ReadInt(EngineKey, "VodPlayback", (int)_VodPlaybackWay);
            _bVideoRenderer32bppMode = OsIni.ReadBool(EngineKey, "VideoRenderer32bppMode", CpcEnginesCustomManager.Current.GetDefault_BoolValue(ECpcBool.Renderer32Bit));
            _DeinterlaceOfMpeg2 = (EDeinterlaceMode)OsIni.ReadInt(EngineKey, "DeinterlaceOfMpeg2", (int)CpcEnginesCustomManager.Current.GetDefault_Deinterlace_Mpeg2());
            _DeinterlaceOfH264 = (EDeinterlaceMode)OsIni.ReadInt(EngineKey, "DeinterlaceOfH264", (int)CpcEnginesCustomManager.Current.GetDefault_Deinterlace_H264());


            // The fallback is the current field value: false on the first load, or whatever a
            // previous Load2 or setter left.
            _bEnableSubtitles = CommonIni.ReadBool(EngineKey, "EnableSubtitles", _bEnableSubtitles);
            // Defaults to an empty string when the key is absent.
            _ExternalPlayerPackageName = OsIni.ReadString("EP", "ID", "");
        }
        /// <summary>
        /// Does nothing until Load2 has assigned OsIni. Languages and LibVlc are saved through
        /// their own methods, which this method does not call.
        /// </summary>
        public static void Save()
        {
            if (OsIni == null) return;
            OsIni.WriteInt(EngineKey, "Enabled", (int)UsedEngine);

            AV.Save();
            Record.Save();
            TimeShift.Save();
            DVBEngine.Save();
            Other.Save();
            OsIni.Save();
        }
        /// <summary>
        /// Read and cleared by Load2; nothing in this class sets it to true.
        /// </summary>
        public static bool _bFirstLoad = false;

        /// <summary>
        /// Returns true only when the fixed engine differs from UsedEngine and has been stored. It
        /// does not write the ini; Save does that. Example: with UsedEngine set to LibVLC, a
        /// request for ProgDVBEngine on a platform that cannot run it but can run LibVLC returns
        /// false.
        /// </summary>
        public static bool SetValues2(EEngine newUseEngine)
        {
            newUseEngine = FixEngineTypeIfNeed(newUseEngine);

            if (newUseEngine == UsedEngine)
            {
                return false;
            }
            UsedEngine = newUseEngine;
            return true;
        }

    }
}
