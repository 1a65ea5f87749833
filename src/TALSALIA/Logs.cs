/*
 * Collects the platform abstraction layer that shared code calls through. Static slots in
 * PlatformDepended hold per-platform implementations of the file system, device info,
 * playback-engine creation, audio, scheduling, billing, dialogs and UI sync. A few slots start out
 * holding do-nothing base instances, so callers can use them before a platform assigns its own.
 * Loc reads "key=value" localization text through PlatformDepended.Localization, picks the file
 * from a region code when settings name none, and falls back to a lazily loaded default-language
 * map and then to "#key". LogsManager.Init rotates earlier log files into prevN folders and then
 * creates the startup and UI logs that UILog writes through.
 */
using NoPCL;
using System.Text;
using Tools;
using static TALSALIA.PlatformDepended;
using static NoPCL.API;

namespace TALSALIA
{
    public class PlatformDepended
    {
        public class DefImplementation
        {
            /// <summary>
            /// Fixed-value IDefaultPlaybackSettings: all four answers are captured by the
            /// constructor and never change afterwards.
            /// </summary>
            public class DefaultPlaybackSettings : IDefaultPlaybackSettings
            {
                BaseTypes.EPlayerWay _playerWay;
                BaseTypes.EPlayerWay _VodPlayerWay;
                BaseTypes.EPlayerWay _Ac3PlayerWay;

                bool _IsSavePictureFromPrevChannel;

                public DefaultPlaybackSettings(BaseTypes.EPlayerWay w, BaseTypes.EPlayerWay vod, BaseTypes.EPlayerWay ac3,
                    bool isSavePictureFromPrevChannel)
                {
                    _playerWay = w;
                    _VodPlayerWay = vod;
                    _Ac3PlayerWay = ac3;
                    _IsSavePictureFromPrevChannel = isSavePictureFromPrevChannel;
                }

                /// <summary>
                /// Ignores codecClass and leaves codecName untouched, so every codec class gets the
                /// same way that was passed as w.
                /// </summary>
                public BaseTypes.EPlayerWay GetPlaybackMode(Engines.Settings.EChannelCodecClass codecClass, ref string? codecName)
                {
                    return _playerWay;
                }

                public BaseTypes.EPlayerWay GetVODPlaybackWay()
                {
                    return _VodPlayerWay;
                }

                public BaseTypes.EPlayerWay GetDefaultAc3Way()
                {
                    return _Ac3PlayerWay;
                }

                public bool IsSavePictureFromPrevChannel()
                {
                    return _IsSavePictureFromPrevChannel;
                }
            }
        }

        /// <summary>
        /// This slot has no initializer, so it is null until platform startup code assigns it.
        /// Chromecast, SchedulerPlatformApi and AppBilling instead start with base instances whose
        /// members return false, 0 or empty values.
        /// </summary>
        public static IDefaultPlaybackSettings DefaultPlaybackSettings;
        public static IChromecast Chromecast = new IChromecast();

        /// <summary>
        /// These slots stay null until assigned. Of the code shown, only Loc.ReadLocalizationText
        /// checks Localization for null, logging instead of throwing.
        /// </summary>
        public static IPlatformDeviceInfo? PlatformDeviceInfo;
        public static ISystemFunctions? SystemFunctions;
        public static IApplicationFunctions? Application;
        public static IFileSystem? FileSystem;
        public static IPlaybackEnginesCreator? EnginesCreator;
        public static IAudioPlatformApi? AudioPlatformApi;
        public static ISchedulerPlatformApi? SchedulerPlatformApi = new ISchedulerPlatformApi();
        public static ISync? Sync;
        public static ILocalization? Localization;
        public static IDialogs? Dialogs;
        public static IAppBilling? AppBilling = new IAppBilling();

        /// <summary>
        /// Platforms must implement the root-folder, default-folder and logs-folder members. Each
        /// virtual member defaults to a null, empty or no-op answer, so a platform without that
        /// feature reports it as unavailable.
        /// </summary>
        public abstract class IFileSystem
        {
            public abstract string[] GetRootFolders();
            public enum EFolderType { Record, Music, Video, AudioBooks }
            public abstract string GetDefaultFolder(EFolderType eFolderType);
            public abstract string GetDefaultLogsFolder();
            /// <summary>
            /// Makes sure the record path exists via MyFolders, then returns the first entry of
            /// GetRecordDirectories, or null for an empty list. With the base GetRecordDirectories
            /// the list always holds exactly the settings' RecordPath, so null can only come from
            /// an override.
            /// </summary>
            public virtual string? GetRecordDirectoryAndAsk()
            {
                Tools.MyFolders.CheckAndCreateRecordPath();
                List<string> ls = GetRecordDirectories();
                if (ls.Count > 0)
                    return ls[0];
                return null;
            }
            public virtual List<string> GetRecordDirectories()
            {
                return new List<string>() { Engines.Settings.EnginesSettings.Record.RecordPath };
            }

            public virtual PclFolder GetDefaultChannelLogoFolder()
            {
                return new NoPCLImp.PclFolderImp("");
            }
            /// <summary>
            /// The base returns null, meaning no platform stream is available; callers must handle
            /// null before writing.
            /// </summary>
            public virtual Stream? OpenStreamForEngineRecord(string fname, string mineType)
            {
                return null;
            }
            public virtual Stream? OpenStreamForReadFromContentFile(string fname)
            {
                return null;
            }

            public virtual void RequestExternalStoragePermissionsIfNeed()
            {
            }

            public virtual void RequestMusicPermissionsIfNeed(Action afterGrantedAction)
            {
            }

            /// <summary>
            /// The base resolves the user's documents folder through
            /// Environment.SpecialFolder.MyDocuments and wraps it via Owner.Folder_FromPath.
            /// </summary>
            public virtual PclFolder GetDefaultAppDataFolder()
            {
                return Owner.Folder_FromPath(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments));
            }

            public virtual string? GetDefaultScreenshotFolder()
            {
                return null;
            }

            public virtual Dictionary<string, string> GetMediaStoreApiFiles(string[] mask)
            {
                return new Dictionary<string, string>();
            }

            public virtual Dictionary<string, string> GetMediaStoreApiFolders()
            {
                return new Dictionary<string, string>();
            }

            public virtual Dictionary<string, string> GetMediaStoreLogoFiles()
            {
                return new Dictionary<string, string>();
            }

            public virtual string GetDefaultMediaStoreRecordFolder()
            {
                return "";
            }

            public virtual string? TryFindProgDVBFolder()
            {
                return null;
            }
        }

        /// <summary>
        /// Platforms must implement AC3 support, codec capabilities and the model ID. The virtual
        /// members default to "not supported" or empty results.
        /// </summary>
        public abstract class IPlatformDeviceInfo
        {
            public virtual bool IsMediaCodecsPossible(){ return false; }
            public virtual string GetSerialNumber() { return ""; }
            /// <summary>
            /// Reads the MAC through the native OS wrapper of the default engine platform API.
            /// Returns an empty string while that global API is not set yet.
            /// </summary>
            public virtual string GetMAC() {
                var api = Engines.ProgEngine.EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi;
                if (api != null)
                    return api.OsWrapper.CPP_GetMAC();
                return "";
            }
            public abstract bool IsAc3PossibleForProgEngine();
            /// <summary>
            /// In the base, both the return value and the out flag are false.
            /// </summary>
            public virtual bool IsGsm(out bool isGsm){isGsm=false;return false;}
            public abstract Engines.ProgEngine.ECodecPossible GetCodecsPossible();
            public abstract string GetDeviceModelID();
            public virtual void AddOSInfo(StringBuilder sb, bool verbose){}
            /// <summary>
            /// The base reports no external players: it returns an empty map and sets currentPkg to
            /// an empty string.
            /// </summary>
            public virtual Dictionary<string, string> GetExtPlayersListPkgToCaption(out string currentPkg)
            {
                currentPkg = "";
                return new Dictionary<string, string>();
            }

            public virtual void GetCodecsText(string header, StringBuilder sb, bool NeedAudio)
            {
            }

            public virtual List<string>? GetCodecList(Engines.Settings.EChannelCodecClass type, bool onlySupporttedByEngine)
            {
                return null;
            }

            public virtual List<string> GetFontList()
            {
                 return new List<string>();
            }
        }

        /// <summary>
        /// Not abstract, so PlatformDepended can create it as the default Chromecast slot. Every
        /// base member reports the feature as unavailable or does nothing.
        /// </summary>
        public class IChromecast
        {
            public virtual bool IsPossible()
            {
                return false;
            }
            /// <summary>
            /// The base adds nothing to list and returns 0.
            /// </summary>
            public virtual int GetDevicesList(List<Engines.ChromecastDeviceInfo> list) { return 0; }
            public virtual bool IsEnabled()
            {
                return false;
            }
            public virtual void SetEnabled(bool v)
            {
            }

            public virtual void CastClick(bool longPress)
            {
            }

            public virtual int AllowedDevicesCount()
            {
                return 0;
            }

        }

        public abstract class IPlaybackEnginesCreator
        {
            public abstract Engines.SystemPlayers.BaseUIPlayerImplementation IMediaPlayerPlusOwner_CreatePlayerImplementation(Engines.SystemPlayers.MediaPlayerPlus.MediaPlayerOwnerForEngine owner);
            /// <summary>
            /// Logs the requested type, adjusts graphID and clears the external-player return flag.
            /// It then builds a ProgDvbEngine2 for three engine types and returns null for every
            /// other type.
            /// </summary>
            public virtual BaseEngine.IBaseEngine? Engines_CreatePlaybackEngine(BaseEngine.GraphID graphID, Engines.EPlaybackEngineType way, ref string? error)
            {
                Engines.Log.WriteLine("CreatePlaybackEngine " + way.ToString());
                // Only ProgDvbEngine keeps the caller's graphID. ChromecastPlus and
                // ExternalPlayerPlus, although built by the same case below, therefore run under
                // MediaPlayerGraphID.
                if (way != Engines.EPlaybackEngineType.ProgDvbEngine)
                    graphID = BaseEngine.GraphID.MediaPlayerGraphID(); // MediaPlayerGraphID is used also for player exceptions
                // The flag is cleared before creation is attempted, so it is reset even when this
                // method ends up returning null.
                Engines.PlaybackEnginesManager._bBackAfterExternalPlayer = false;

                switch (way)
                {
                    case Engines.EPlaybackEngineType.ProgDvbEngine:
                    case Engines.EPlaybackEngineType.ChromecastPlus:
                    case Engines.EPlaybackEngineType.ExternalPlayerPlus:
                        {
                            bool b;
                            // The fourth argument is true only for ChromecastPlus. error is passed
                            // by ref so the constructor can report a message through it.
                            Engines.ProgEngine.ProgDvbEngine2 a = new Engines.ProgEngine.ProgDvbEngine2(graphID, out b, ref error,
                                way == Engines.EPlaybackEngineType.ChromecastPlus, Engines.ProgEngine.EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi);
                            // b is the constructor's success flag. On false, the built object is
                            // dropped and null is returned.
                            if (b == false) return null;
                            return a;
                        }
                    default:
                        break;
                }
                return null;
            }

            /// <summary>
            /// Maps the UI player type to an implementation. InEngine wraps own's engine and
            /// platform API, both MediaPlayerPlus variants share the MediaPlayerPlus class, and any
            /// other type yields null.
            /// </summary>
            public virtual Engines.SystemPlayers.IEnginePlusImpBase? IMediaPlayerPlusOwner_CreatePlusPlayer(Engines.SystemPlayers.UIPlayerForProgEngineManager own, Engines.SystemPlayers.EUIPlayerType uitype)
            {
                switch (uitype)
                {
                    case Engines.SystemPlayers.EUIPlayerType.InEngine:
                        return new Engines.SystemPlayers.InEngine(own._Engine, own._EnginePlatformApi);
                    case Engines.SystemPlayers.EUIPlayerType.MediaPlayerPlusTS:
                    case Engines.SystemPlayers.EUIPlayerType.MediaPlayerPlusHLS:
                        return new Engines.SystemPlayers.MediaPlayerPlus(own, own._Engine);
                }
                return null;
            }

            public virtual Engines.ProgEngine.IUIPlayerForProgEngineManager CreatePlayerForProgEngineManager(Engines.ProgEngine.ProgDvbGraph en, Engines.ProgEngine.IEnginePlatformApi api)
            {
                return new Engines.SystemPlayers.UIPlayerForProgEngineManager(en, api);
            }

            /// <summary>
            /// The base answer comes only from the customization flag, not from checking a loaded
            /// library.
            /// </summary>
            public virtual bool IsProgEngineLoaded()
            {
                return Customization.GlobalCPC.IsProgDVBEnginePossible;
            }
        }

        /// <summary>
        /// The base never registers or removes OS scheduler jobs; both calls report false.
        /// </summary>
        public class ISchedulerPlatformApi
        {
            public virtual void OnInit()
            {
            }

            public virtual bool AddSchedulerJobInOs(Scheduler.SchedulerItem item)
            {
                return false;
            }

            public virtual bool DeleteSchedulerJobInOS(Scheduler.SchedulerItem item)
            {
                return false;
            }
        }

        public abstract class IAudioPlatformApi
        {
            public virtual void OnStart(ref Engines.Audio.EControlType controlType)
            {
            }

            public virtual void OnStop()
            {
            }

            /// <summary>
            /// The base leaves MAX_VOLUME and CURRENT_VOLUME_STEP unchanged, so callers keep
            /// whatever values they passed in.
            /// </summary>
            public virtual void UpdateVolumeStepValues(Engines.Audio.EControlType controlType, ref int MAX_VOLUME,
                 ref int CURRENT_VOLUME_STEP, int step)
            {

            }

            public virtual void SetGlobalIndexVolume(int value)
            {
            }

            public virtual int GetGlobalIndexVolume()
            {
                return 0;
            }

            public virtual bool IsUseGlobalVolume()
            {
                return false;
            }

            /// <summary>
            /// With the base implementation, the default volume index is 50.
            /// </summary>
            public virtual int GetDefaultIndexVolume()
            {
                return 50;
            }
        }

        /// <summary>
        /// Base billing shows no limit message, reports NoProVersion and performs no purchase or
        /// restore. It is not abstract, so it serves as the initial AppBilling slot.
        /// </summary>
        public class IAppBilling
        {
            public virtual void Start()
            {
            }
            public virtual bool CheckAndShowLimitMessage()
            {
                return false;
            }

            public virtual string GetRegistrationTextStatus()
            {
                return "";
            }

            public enum ERegState
            {
                NoProVersion,
                Freeware,
                ProVersionTrial2,
                ProVersionTrialFinished,
                ProVersionRegistred,
                ProVersionRegistredOrUnknow,
                TestVersion,
                FreeRegion,
                ProgTVPlus,
                UnknownBefore_ProVersionRegistredOrUnknow
            }

            /// <summary>
            /// The base leaves trialdays unchanged.
            /// </summary>
            public virtual ERegState GetRegState(ref int trialdays)
            {
                return ERegState.NoProVersion;
            }
            public virtual void RaiseUpgrateToPro()
            {
            }

            public virtual bool IsNeedMenuForUpgrateToPro()
            {
                return false;
            }

            /// <summary>
            /// Reads through Loc.g, so Loc must be initialized before this caption is requested.
            /// </summary>
            public virtual string GetRegistrationCaption()
            {
                return Loc.g.GetUpgradeToProfessional();
            }

            public virtual void DoRestore()
            {
            }

            public virtual void DoPurchase()
            {
            }
        }

        /// <summary>
        /// Identical to the base except that the limit check always answers true.
        /// </summary>
        public class DebugAppBilling : IAppBilling
        {
            public override bool CheckAndShowLimitMessage()
            {
                return true;
            }
        }

        public enum EOptionsPages { None, Guide, VideoCodecs, AudioCodecs, }

        public interface IDefaultPlaybackSettings
        {
            BaseTypes.EPlayerWay GetPlaybackMode(Engines.Settings.EChannelCodecClass codecClass, ref string? codecName);
            BaseTypes.EPlayerWay GetVODPlaybackWay();
            BaseTypes.EPlayerWay GetDefaultAc3Way();
            bool IsSavePictureFromPrevChannel();
        }

        /// <summary>
        /// UIRunAsync queues the action on the UI thread and returns; UIRunSyncAndWait blocks the
        /// caller until the action has run.
        /// </summary>
        public interface ISync
        {
            void UIRunAsync(Action action);
            void UIRunSyncAndWait(Action action);
        }
        public interface ILocalization
        {
            string ReadLocalizationText(string name);
            BaseTypes.LanguageID GetLocDefaultLanguageID();
            string Get2CharsIDOfLocalization();
            string GetLocalRegion();
        }

        public interface IDialogs
        {
            void MessageBox(string caption, string text, SimpleEventHandler ev);
            void ErrorMessageBox(string error);
            void ShowPromptDialog(string txt);
            void ShowRecordErrorMessage(BaseEngine.ERecordResult rr, string fname);
            void ShowNotSupportError(bool ac3, string? typeOrNull);
            void ShowOptionsAfterError(EOptionsPages page);
            void ShowSpeedResult(int frames, int durationMS, int scale100ms);
            void ShowReminder(Scheduler.SReminderParams p);
            void OnNewNetworkChannel(BaseTypes.Channel channel);
            void OnClipDownload(string url);
            void ShowNewVersionNotificator(ExchangeHub.AppUpdate.VersionParams vp);
        }

        public interface ISystemFunctions
        {
            void Sleep();
            void PowerOff(bool IsNeedDialog);
            void Hibernate();
            void TryRunAceStreamEngine();
            bool OpenURL(string s);
            void DumpAndroidLogToFile();
            void CreateShortcut();
            bool IsSlowCPU();
            void ErrorBeep();
            void SetStartApplicationAfterBoot(bool en);
        }

        public interface IApplicationFunctions
        {
            void FinalTerminateApp();
            void RestartApp();
            void RaiseClosingApp();
            void ClearConfigAndRestartProgDVB();
            void ScreenShot(string? fname = null);
            nint GetMainWinHandleForEngineStart();
            nint GetMainWinHandleForDialogs();
            void OpenMDFolder();
        }

    };

    /// <summary>
    /// Loc.g is the single global instance used by the static helpers. m_Map holds the current
    /// language, and m_DefaultMap holds the default-language fallback.
    /// </summary>
    public class Loc
    {
        /// <summary>
        /// Null until InitWithoutUIC creates it or other code assigns it. The static members below
        /// dereference it without checking.
        /// </summary>
        public static Loc g;

        public delegate void CustomLanguageListHandler(List<RegionInfo> list);

        public class RegionInfo
        {
            public string File, Caption; // 'File' cannot be more 32 symbols
            public string TwoCharsID;
            public string ThreeCharsID;
            public bool bOnlyProgDVB;

            public RegionInfo(string f, string c, string tw, string th, bool bOnlyProgDVB = false)
            {
                File = f; Caption = c; TwoCharsID = tw; ThreeCharsID = th;
                this.bOnlyProgDVB = bOnlyProgDVB;
            }
        }

        // Change DEFAULT_LANG to another only for updated Readme file! Don't change for normal releases!
        public static string DEFAULT_LANG = "English.txt";

        /// <summary>
        /// When set, InitRegionsMap hands it the cleared list and skips the built-in entries
        /// entirely.
        /// </summary>
        public static CustomLanguageListHandler? CustomInitLanguageList = null;

        /// <summary>
        /// Keys are the text before the first '=' on each line of the loaded file.
        /// </summary>
        public SortedDictionary<string, string> m_Map = new SortedDictionary<string, string>();
        /// <summary>
        /// Holds the language file chosen by Init when settings named none, taken before any region
        /// match overrides it.
        /// </summary>
        protected static string g_InitDefaultRegionWidtoutSettings = "";

        /// <summary>
        /// Shared by all instances and filled lazily on first use by Init or Load.
        /// </summary>
        private static List<RegionInfo> m_LngRegionsMaps = new List<RegionInfo>();

        string _Region = "";

        public Loc()
        {
        }

        /// <summary>
        /// Creates g only once and reuses it afterwards. The localization name stored in engine
        /// settings takes priority over region and defLanguage.
        /// </summary>
        public static void InitWithoutUIC(string region, string defLanguage)
        {
            if (g == null)
                g = new Loc();
            g.Init(region, Engines.Settings.CpcEnginesOptions.Localization, ref defLanguage);
        }

        public string Region2 { get { return _Region; } }

        /// <summary>
        /// A non-empty settingsLocName is used as is. Otherwise the file comes from defLanguage and
        /// is then overridden by a region match. Example: region "de" with defLanguage null becomes
        /// "English.txt", passes validation, then matches "de", giving "German.txt", which is also
        /// written back to defLanguage. Example: defLanguage "Russian" becomes "Russian.txt";
        /// region "xx" matches nothing, so it stays.
        /// </summary>
        public void Init(string region, string? settingsLocName, ref string? defLanguage)
        {
            // Reset on every Init; it is set to true only inside the region scan below, and only
            // for region "he".
            g_IsRTL = false;
            _Region = region;
            if (string.IsNullOrEmpty(settingsLocName))
            {
                if (string.IsNullOrEmpty(defLanguage)) defLanguage = DEFAULT_LANG;
                if (Path.GetExtension(defLanguage) == "") defLanguage = defLanguage + ".txt";
                if (m_LngRegionsMaps.Count == 0) InitRegionsMap();
                // Validation needs the region list, which is why InitRegionsMap runs first.
                // Unknown names revert to DEFAULT_LANG.
                if (!IsCorrectLocalizationFile(defLanguage)) defLanguage = DEFAULT_LANG;
                settingsLocName = defLanguage;
                g_InitDefaultRegionWidtoutSettings = defLanguage;
                Tools.StartupLog.stWriteLine("loc: " + region);

                // The first entry with a matching two-letter code wins. For "sr", the Serbian(Lat)
                // entry comes first and is chosen.
                foreach (RegionInfo regionMap in m_LngRegionsMaps)
                    if (regionMap.TwoCharsID == region)
                    {
                        if (region == "he") g_IsRTL = true;
                        settingsLocName = regionMap.File;
                        break;
                    }

                defLanguage = settingsLocName;
            }
            CurrentSelectedLocalization = settingsLocName;
            // When the current language is the default one, m_DefaultMap shares m_Map, so fallback
            // lookups reuse it without a second load. Switching away drops that sharing first,
            // because Load clears m_Map and fills it with the new language, which would otherwise
            // overwrite the fallback.
            if (settingsLocName == DEFAULT_LANG)
                m_DefaultMap = m_Map;
            else if (m_DefaultMap == m_Map)
                m_DefaultMap = null;
            Load(m_Map, settingsLocName);
        }

        public SortedDictionary<string, string>? m_DefaultMap = null;

        /// <summary>
        /// Windows platforms use the system default ANSI encoding; every other platform gets code
        /// page 1251.
        /// </summary>
        public System.Text.Encoding DefaultAnsiEncoding()
        {
            if (Customization.GlobalCPC.IsAnyWindowsCpcPlatform)
                return System.Text.Encoding.Default;
            if (_Region == "ru")
                return System.Text.Encoding.GetEncoding(1251);
            return System.Text.Encoding.GetEncoding(1251);
        }

        /// <summary>
        /// Looks a key up in the current map first, then in the default map (loaded on the first
        /// miss), and finally returns "#" plus the key. Example: a key missing from both maps, such
        /// as "Satellite", returns "#Satellite".
        /// </summary>
        public virtual string GetString(string s)
        {
            if (m_Map.TryGetValue(s, out string? resultString))
                return resultString;
            if (m_DefaultMap == null)
                InitDefaultMap();
            if (m_DefaultMap!.TryGetValue(s, out resultString))
                return resultString;
            return "#" + s; // GetString не должно вылазить без самых очевидных случаев (запрашиваем ключи, которых вообще никогда не существует) 
        }

        public string GetStringApp(string s)
        {
            // Goes through Loc.g rather than this instance, and replaces every occurrence of the
            // literal substring with the configured ApplicationName.
            return Loc.g.GetString(s).Replace("ProgTV", Customization.GlobalCPC.ApplicationName);
        }

        public bool g_IsRTL;
        public string CurrentSelectedLocalization = "";

        /// <summary>
        /// The substring replacement applies only on the Windows_ProgDVB platform; every other
        /// platform returns the text unchanged.
        /// </summary>
        public string GetUpgradeToProfessional()
        {
            string s = Loc.g.GetString("UpgradeToProfessional");
            if (Customization.GlobalCPC.CpcPlatform != Customization.ECpcPlatform.Windows_ProgDVB)
                return s;
            return s.Replace("ProgTV", "ProgDVB");
        }

        /// <summary>
        /// Strips the leading '#' so a missing key yields the key itself. Example: "Foo" gives
        /// "#Foo" and returns "Foo". A real translation starting with '#' is stripped the same way.
        /// </summary>
        public string GetStringOrOriginal(string s)
        {
            string r = GetString(s);
            if (!string.IsNullOrEmpty(r) && r[0] == '#')
                return r.Substring(1);
            return r;
        }

        /// <summary>
        /// Always builds a fresh dictionary, so it never touches the instance shared with m_Map.
        /// </summary>
        protected void InitDefaultMap()
        {
            m_DefaultMap = new SortedDictionary<string, string>();
            Load(m_DefaultMap, DEFAULT_LANG);
        }

        /// <summary>
        /// Delegates to the platform slot. When that slot is null it logs and returns null, which
        /// Load treats as empty text and so leaves the map empty.
        /// </summary>
        protected virtual string ReadLocalizationText(string name)
        {
            if (PlatformDepended.Localization != null)
                return PlatformDepended.Localization.ReadLocalizationText(name);
            UILog.Log("PlatformDepended.Localization=null!");
            return null;
        }

        /// <summary>
        /// Clears the map first, so on failure the map stays empty or partly filled. The key is the
        /// text before the first '=' and the value is the rest of the line; lines without '=' are
        /// skipped and later duplicate keys overwrite earlier ones. Exceptions are logged and give
        /// false; Init and InitDefaultMap ignore the result.
        /// </summary>
        bool Load(SortedDictionary<string, string> map, string name)
        {
            map.Clear();
            if (m_LngRegionsMaps.Count == 0) InitRegionsMap();
            try
            {
                string buffer = ReadLocalizationText(name);
                if (!string.IsNullOrEmpty(buffer))
                {
                    using (StringReader sr = new StringReader(buffer))
                    {
                        string? s = sr.ReadLine();
                        while (s != null)
                        {
                            int i = s.IndexOf('=');
                            if (i >= 0)
                            {
                                string key = s.Substring(0, i);
                                // Steps past '='. The length check keeps "Key=" at the end of a
                                // line from reading past the end; it gives an empty value.
                                // Example: "Cable=?Kabel" stores "Kabel" under "Cable".
                                i++;
                                // Temporary hack for translators to spot expressions not translated
                                if (i < s.Length && s[i] == '?') i++;
                                map[key] = s.Substring(i);
                            }
                            s = sr.ReadLine();
                        }
                    }
                }
            }
            catch (Exception exc)
            {
                UILog.Log("Loc.Load error! " + exc.ToString());
                return false;
            }
            return true;
        }

        /// <summary>
        /// Any tuner type other than the three listed returns an empty string.
        /// </summary>
        public static string GetTunerTypeCaption(BaseTypes.ETunerType type)
        {
            switch (type)
            {
                case BaseTypes.ETunerType.DVB_S: return g.GetString("Satellite");
                case BaseTypes.ETunerType.DVB_T: return g.GetString("Terristeral");
                case BaseTypes.ETunerType.DVB_C: return g.GetString("Cable");
            }
            return "";
        }

        public static string GetIptvClientCaption()
        {
            // Replaces each occurrence of "M3U" in the translated text, so "M3U list" becomes
            // "M3U, M3U8, W3U list".
            return g.GetString("CustomM3uList").Replace("M3U", "M3U, M3U8, W3U");
        }

        /// <summary>
        /// Clears the list, then fills it from the custom handler or the built-in table. Order
        /// matters: Init takes the first match per two-letter code, and GetItems_All keeps the last
        /// file per caption.
        /// </summary>
        private static void InitRegionsMap()
        {
            m_LngRegionsMaps.Clear();
            if (CustomInitLanguageList != null)
            {
                CustomInitLanguageList(m_LngRegionsMaps);
                return;
            }
            m_LngRegionsMaps.Add(new RegionInfo("Arabic.txt", "Arabic", "ar", "ara"));
            m_LngRegionsMaps.Add(new RegionInfo("Belarusian.txt", "Belarusian", "be", "bel"));
            m_LngRegionsMaps.Add(new RegionInfo("Bulgarian.txt", "Bulgarian", "bg", "bul"));
            m_LngRegionsMaps.Add(new RegionInfo("Czech.txt", "Czech", "cs", "cze"));
            m_LngRegionsMaps.Add(new RegionInfo("Chinese.txt", "Chinese", "zh", "zho"));
            m_LngRegionsMaps.Add(new RegionInfo("Dutch.txt", "Dutch", "nl", "nld"));
            m_LngRegionsMaps.Add(new RegionInfo("English.txt", "English", "en", "eng"));
            m_LngRegionsMaps.Add(new RegionInfo("Estonian.txt", "Estonian", "et", "est"));
            m_LngRegionsMaps.Add(new RegionInfo("Finnish.txt", "Finnish", "fi", "fin"));
            m_LngRegionsMaps.Add(new RegionInfo("French.txt", "French", "fr", "fre"));
            m_LngRegionsMaps.Add(new RegionInfo("German.txt", "German", "de", "deu"));
            m_LngRegionsMaps.Add(new RegionInfo("Greek.txt", "Greek", "el", "gre"));
            m_LngRegionsMaps.Add(new RegionInfo("Hebrew.txt", "Hebrew", "he", "heb"));
            m_LngRegionsMaps.Add(new RegionInfo("Italian.txt", "Italian", "it", "ita"));
            m_LngRegionsMaps.Add(new RegionInfo("Lithuanian.txt", "Lithuanian", "lt", "ltu"));
            m_LngRegionsMaps.Add(new RegionInfo("Latvian.txt", "Latvian.", "lv", "lav"));
            m_LngRegionsMaps.Add(new RegionInfo("Persian.txt", "Persian", "fa", "fas"));
            m_LngRegionsMaps.Add(new RegionInfo("Polish.txt", "Polish", "pl", "pol"));
            m_LngRegionsMaps.Add(new RegionInfo("Portuguese.txt", "Portuguese", "pt", "por"));
            m_LngRegionsMaps.Add(new RegionInfo("Russian.txt", "Russian", "ru", "rus"));
            m_LngRegionsMaps.Add(new RegionInfo("Serbian(Lat).txt", "Serbian(Lat)", "sr", "srp"));
            m_LngRegionsMaps.Add(new RegionInfo("Serbian(Cyr).txt", "Serbian(Cyr)", "sr", "srp"));
            m_LngRegionsMaps.Add(new RegionInfo("Slovak.txt", "Slovak", "sk", "slo"));
            m_LngRegionsMaps.Add(new RegionInfo("Swedish.txt", "Swedish", "sv", "sve"));
            m_LngRegionsMaps.Add(new RegionInfo("Spanish.txt", "Spanish", "es", "spa"));
            m_LngRegionsMaps.Add(new RegionInfo("Turkish.txt", "Turkish", "tr", "trk"));
            m_LngRegionsMaps.Add(new RegionInfo("Ukrainian.txt", "Ukrainian", "uk", "urk"));
            m_LngRegionsMaps.Add(new RegionInfo("Polish.txt", "Polish", "pl", "pol"));
            m_LngRegionsMaps.Add(new RegionInfo("Hungarian.txt", "Hungarian", "hu", "hun"));
            m_LngRegionsMaps.Add(new RegionInfo("Croatian.txt", "Croatian", "hr", "scr"));
            m_LngRegionsMaps.Add(new RegionInfo("Persian.txt", "Persian", "fas", "fa", true));
        }

        /// <summary>
        /// Exact, case-sensitive comparison against File, unlike the lowercase matching in
        /// DefaultLanguageID and Lng2ID.
        /// </summary>
        private static bool IsCorrectLocalizationFile(string fn)
        {
            foreach (RegionInfo regionMap in m_LngRegionsMaps)
                if (regionMap.File == fn) return true;
            return false;
        }

        /// <summary>
        /// Matches the current file name to a region entry without regard to case and takes its
        /// three-letter code. Any result whose UIntValue is 0 becomes "eng".
        /// </summary>
        public static BaseTypes.LanguageID DefaultLanguageID
        {
            get
            {
                BaseTypes.LanguageID LngID = new BaseTypes.LanguageID();
                if (!string.IsNullOrEmpty(Loc.g.CurrentSelectedLocalization))
                {
                    string lowerAbsNetCoopLngFile = CfgString.ToLower(Loc.g.CurrentSelectedLocalization);
                    foreach (RegionInfo regionInfo in m_LngRegionsMaps)
                        if (CfgString.ToLower(regionInfo.File) == lowerAbsNetCoopLngFile)
                        {
                            LngID.SetLanguageID3(regionInfo.ThreeCharsID);
                            break;
                        }
                }
                if (LngID.UIntValue == 0)
                    LngID.SetLanguageID3("eng");
                return LngID;
            }
        }

        /// <summary>
        /// Uses the same case-insensitive match as DefaultLanguageID, but returns the two-letter
        /// code, or "en" when nothing is selected or nothing matches.
        /// </summary>
        public static string Lng2ID
        {
            get
            {
                if (!string.IsNullOrEmpty(Loc.g.CurrentSelectedLocalization))
                {
                    string lowerAbsNetCoopLngFile = CfgString.ToLower(Loc.g.CurrentSelectedLocalization);
                    foreach (RegionInfo regionInfo in m_LngRegionsMaps)
                        if (CfgString.ToLower(regionInfo.File) == lowerAbsNetCoopLngFile)
                        {
                            return regionInfo.TwoCharsID;
                        }
                }
                return "en";
            }
        }

        /// <summary>
        /// Builds a caption-to-file map for a language picker and reports the caption of
        /// currentLocalization through selected. Selected defaults to "English" when nothing
        /// matches. Entries flagged bOnlyProgDVB are skipped except on the Windows_ProgDVB
        /// platform. Example: "German" becomes "German.txt", so selected is "German".
        /// </summary>
        public static Dictionary<string, string> GetItems_All(out string selected, string currentLocalization)
        {
            selected = "";
            Dictionary<string, string> oned = new Dictionary<string, string>();
            selected = "English";
            // ".txt" is appended only when the name contains no ".txt" anywhere.
            if (!string.IsNullOrEmpty(currentLocalization) && currentLocalization.IndexOf(".txt") < 0)
            {
                currentLocalization += ".txt";
            }
            foreach (RegionInfo rm in m_LngRegionsMaps)
            {
                if (rm.bOnlyProgDVB)
                    if (Customization.GlobalCPC.CpcPlatform != Customization.ECpcPlatform.Windows_ProgDVB)
                        continue;
                oned[rm.Caption] = rm.File;
                if (currentLocalization == rm.File)
                    selected = rm.Caption;
            }
            return oned;
        }
    }

    /// <summary>
    /// A static front for the UI log. Until LogsManager.Init sets _m, messages are dropped and
    /// IsLogEnabled reads false.
    /// </summary>
    public class UILog
    {
        internal static Log? _m;

        public static void Log(string s)
        {
            if (_m != null)
                _m.WriteLine(s);
        }

        public static bool IsLogEnabled
        {
            get
            {
                return _m != null && _m.IsLogEnabled;
            }
        }
    }

    public class LogsManager
    {
        static PclFolder m_LogPath = Owner.Folder_Empty();
        private static PclFolder LogPath => m_LogPath;

        /// <summary>
        /// The global flag is set first because StepLogsHistory reads it. Rotation errors are
        /// swallowed so the new logs are still created, and the method returns true in every case.
        /// </summary>
        public static bool Init(PclFolder path, bool en)
        {
            Log.bEnabledLogs = en;

            try
            {
                m_LogPath = path;
                StepLogsHistory();
            }
            catch
            {
            }

            // The log files are created only after rotation, so the new files are not moved into
            // prev1.
            StartupLog._mWR = new StartupLog(path, "UI_Startup.txt", en);
            UILog._m = new Log(path, "UI.txt", en);
            return true;
        }
        /// <summary>
        /// With MAX_LOG_FOLDERS = 3, it deletes prev3, renames prev2 to prev3 and prev1 to prev2,
        /// then gathers the root's files into an emptied prev1. Each step has its own try, so one
        /// failure does not stop the rest. It does nothing when logs are disabled.
        /// </summary>
        private static void StepLogsHistory()
        {
            if (!Log.bEnabledLogs)
                return;

            PclFolder fpath = LogPath;
            int MAX_LOG_FOLDERS = 3;

            try
            {
                // The folder's files are removed before the folder itself is deleted.
                PclFolder tekp = fpath.OpenDirInfo("prev" + MAX_LOG_FOLDERS.ToString());
                if (tekp != null && tekp.DirectoryExists())
                {
                    MyFileFunctions.RemoveAllFilesInDirectory(tekp);
                    tekp.DeleteDirectory();
                }
            }
            catch
            {
            }

            // Runs downward so each rename target is already free: prev2 becomes prev3 before
            // prev1 becomes prev2.
            for (int i = MAX_LOG_FOLDERS - 1; i > 0; i--)
            {
                try
                {
                    PclFolder tekp = fpath.OpenDirInfo("prev" + i.ToString());
                    if (tekp.DirectoryExists())
                    {
                        tekp.RenameFolder("prev" + (i + 1).ToString());
                    }
                }
                catch
                {
                }
            }

            try
            {
                PclFolder f1 = fpath.OpenOrCreateFolder("prev1");
                if (f1 != null)
                {
                    // After a successful rename, prev1 is created fresh. Clearing it covers the
                    // case where the earlier rename failed and prev1 still holds older files.
                    MyFileFunctions.RemoveAllFilesInDirectory(f1);
                    // Only files directly in the log folder are moved; the prevN subfolders stay
                    // where they are.
                    string[] fs = fpath.GetShortFileNames("*.*");
                    foreach (string fn in fs)
                        fpath.OpenFileInfo(fn).MoveTo(f1.OpenFileInfo(fn));
                }
            }
            catch
            {
            }

        }
    }

}
