/*
 * Supplies the Windows implementations of the platform interfaces that the application core calls:
 * device capabilities, resource and data-folder lookup, text saving, localization, playback engine
 * and player creation, OS task scheduling, power control and UI sounds. Many classes pass straight
 * through to helpers such as Win32DataPath, SleepControl, Win32TaskScheduler or the engine
 * platform API. Constructing Win32FileSystem runs InitFileSystem, which initializes NoPCL and
 * installs the text-save procedure. The data folder is resolved on first request and then cached
 * in that instance.
 */
using System;
using System.IO;
using System.Text;
using TALSALIA.Engines.ProgEngine;
using Tools;

using BaseEngine;
using TALSALIA;
using TALSALIA.Customization;
using NoPCL;
using NoPCLImp;
using System.Windows;
using Microsoft.Win32;
using Microsoft.Win32.TaskScheduler;
using System.IO.Pipes;
using System.Collections.Generic;
using BaseTypes;

using LibVLCSharp.Shared;
using CommonWin32;
using TALSALIA.Engines.Settings;
using static TALSALIA.PlatformDepended;
using UIC.LifeCycle;
using UIC;
using UIC.PlatformDepended;

namespace Win32PlatformDependedCode
{
    /// <summary>
    /// Gives fixed capability answers for Windows: AC3 audio is reported as available, the model ID
    /// is "win", and AddOSInfo appends nothing.
    /// </summary>
    class Win32PlatformDeviceInfo : IPlatformDeviceInfo
    {
        public override bool IsAc3PossibleForProgEngine()
        {
            return true;
        }

        public override ECodecPossible GetCodecsPossible()
        {
            return ECodecPossible.ECP_AUDIO_AC3;
        }

        public override string GetDeviceModelID()
        {
            return "win";
        }

        public override void AddOSInfo(StringBuilder sb, bool verbose)
        {

        }
    }
}

namespace ProgDVBPlatformDependedCode
{
    class Win32AppResources : IAppResources
    {
        /// <summary>
        /// Resource names use '/', which is swapped for the platform separator before the name is
        /// appended to the application folder; "a/b.txt" becomes "a\b.txt" there. Returns an open
        /// read-only stream that the caller must dispose, or null with a log line when the file is
        /// missing or opening throws.
        /// </summary>
        public override Stream CreateStreamFromTextResources(string name)
        {
            Stream ostr = null;

            try
            {
                name = name.Replace('/', Path.DirectorySeparatorChar);
                string path = Path.Combine(MyFolders.GetApplicationPath().GetPath(), name);

                if (System.IO.File.Exists(path))
                {
                    ostr = new System.IO.FileStream(path, System.IO.FileMode.Open, System.IO.FileAccess.Read);
                }
                else
                {
                    UILog.Log("CreateStreamFromTextResources Error no file" + path);
                }
            }
            catch (Exception ex)
            {
                UILog.Log("CreateStreamFromTextResources Error " + ex.ToString());
            }

            return ostr;
        }

        /// <summary>
        /// Starts from the base AppInfo and replaces PackageName with the custom ID from the
        /// installation ini when that ID is non-empty. Any exception while reading leaves the base
        /// name in place.
        /// </summary>
        public override UIC.PlatformDepended.AppInfo GetAppInfo()
        {
            UIC.PlatformDepended.AppInfo ai = base.GetAppInfo();

            try
            {
                string appName = InstallationIni.ReadCustomID(Win32AppPath.GetMyRootPath());
                ai.PackageName = string.IsNullOrEmpty(appName) ? ai.PackageName : appName;
            }
            catch
            {
            }

            return ai;
        }
    }

    ///////////

    class Win32AudioPlatformApi : IAudioPlatformApi
    {
        /// <summary>
        /// Always sets Graph, whatever value the caller passed in.
        /// </summary>
        public override void OnStart(ref TALSALIA.Engines.Audio.EControlType controlType)
        {
            controlType = TALSALIA.Engines.Audio.EControlType.Graph;
        }
    }

    class Win32FileSystem : TALSALIA.PlatformDepended.IFileSystem
    {
        public Win32FileSystem()
        {
            InitFileSystem();
        }

        /// <summary>
        /// Folder name appended to the Videos and Pictures folders for recordings and screenshots.
        /// </summary>
        private const string SubFolderName = @"ProgTV";

        /// <summary>
        /// Cached data folder; "" means it has not been resolved yet.
        /// </summary>
        string _DataPath = "";


        /// <summary>
        /// Initializes NoPCL with a null argument and routes its text saving through
        /// iOsSimpleSaveTextProc; the constructor calls this.
        /// </summary>
        public static void InitFileSystem()
        {
            NoPCLImp.NoPCLImplementation.Init(null);

            NoPCLImp.PclFileImp.SaveTextProc = iOsSimpleSaveTextProc;
        }

        /// <summary>
        /// isAppnedOrNew set to true appends, creating the file if it is absent, while false
        /// truncates. FileShare.Read lets readers open the file during the write. Errors are logged
        /// and swallowed, so callers get no failure signal.
        /// </summary>
        static void iOsSimpleSaveTextProc(string fname, string text, bool isAppnedOrNew)
        {
            try
            {
                using (FileStream fs = new FileStream(fname, isAppnedOrNew ? FileMode.Append : FileMode.Create, FileAccess.Write, FileShare.Read))
                {
                    // A UTF-8 byte-order mark is written only into an empty file, so appending to
                    // an existing file never puts a mark in the middle.
                    if (fs.Length == 0)
                    {
                        fs.Write(new byte[] { 0xEF, 0xBB, 0xBF }, 0, 3);
                    }

                    byte[] ba = Encoding.UTF8.GetBytes(text);
                    fs.Write(ba, 0, ba.Length);
                }
            }
            catch (Exception ex)
            {
                UILog.Log("Write config " + fname + " error. " + ex.ToString());
            }
        }


        /// <summary>
        /// Lists the primary record folder, then the secondary one, skipping any that is null or
        /// empty; the list can be empty.
        /// </summary>
        public override List<string> GetRecordDirectories()
        {
            List<string> list = new List<string>();

            RecordSettings r = EnginesSettings.Record;

            if (!string.IsNullOrEmpty(r.m_Folder)) { list.Add(r.m_Folder); }
            if (!string.IsNullOrEmpty(r.m_SecondFolder)) { list.Add(r.m_SecondFolder); }

            return list;
        }

        public override string GetRecordDirectoryAndAsk()
        {
            return base.GetRecordDirectoryAndAsk();
        }

        /// <summary>
        /// Once _DataPath is non-empty, later calls reuse it; an empty result is computed again on
        /// the next call. The order of choice is a forced folder from the app parameters, then the
        /// portable path, then the app data directory.
        /// </summary>
        public override PclFolder GetDefaultAppDataFolder()
        {
            if (_DataPath == "")
            {
                lock (_DataPath)
                {
                    // A forced folder skips both the installation ini and the winui3data.ini
                    // override below.
                    if (AppParamsProcessor._m.ForceDataFolder != null)
                    {
                        _DataPath = AppParamsProcessor._m.ForceDataFolder;
                    }
                    else
                    {
                        try
                        {
                            // Portable installations keep data at the path Win32DataPath finds.
                            // Otherwise the MAUI app data directory is used, with a trailing
                            // separator.
                            if (InstallationIni.GetDataPathMode(Win32AppPath.GetMyRootPath()) == InstallationIni.EDataFolderMode.Portable)
                            {
                                _DataPath = Win32DataPath.LookApplicationDataPath();
                            }
                            else
                            {
                                try
                                {
                                    _DataPath = Microsoft.Maui.Storage.FileSystem.Current.AppDataDirectory + Path.DirectorySeparatorChar;
                                }
                                catch
                                {
                                    // Fallback when the MAUI storage API throws: a folder named
                                    // after the application under LocalApplicationData, with a
                                    // trailing separator.
                                    _DataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), TALSALIA.Customization.GlobalCPC.ApplicationName) + Path.DirectorySeparatorChar;
                                }
                            }
                        }
                        catch
                        {
                            // Reading the installation mode failed, so the portable lookup is used
                            // instead.
                            _DataPath = Win32DataPath.LookApplicationDataPath();
                        }

                        // A winui3data.ini inside the chosen folder can redirect storage: a
                        // non-empty StorePath under [Main] replaces _DataPath. A missing file, an
                        // empty value or an exception keeps the earlier choice.
                        try
                        {
                            string cp = Path.Combine(_DataPath, "winui3data.ini");
                            if (System.IO.File.Exists(cp))
                            {
                                Tools.NetIniFile ini = new Tools.NetIniFile(new PclFileImp(cp), true, null);

                                string p = ini.ReadString("Main", "StorePath", "");
                                if (!string.IsNullOrEmpty(p))
                                {
                                    _DataPath = p;
                                }
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }

            return new PclFolderImp(_DataPath);
        }

        public override string[] GetRootFolders()
        {
            return Directory.GetLogicalDrives();
        }

        /// <summary>
        /// Audio books share the Music folder, and any type not listed returns "".
        /// </summary>
        public override string GetDefaultFolder(EFolderType eFolderType)
        {
            switch (eFolderType)
            {
                case EFolderType.Record:
                    return GetDefaultRecordFolder();

                case EFolderType.Music:
                    return Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);

                case EFolderType.Video:
                    return Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);

                case EFolderType.AudioBooks:
                    return Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
            }

            return "";
        }

        /// <summary>
        /// Returns Videos\ProgTV, or "" when the system reports no Videos folder. The folder is not
        /// created here.
        /// </summary>
        private string GetDefaultRecordFolder()
        {
            // no videos folder (a system without one): the record folder under the program's data
            string videos = Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
            return videos == "" ? "" : Path.Combine(videos, SubFolderName);
        }

        /// <summary>
        /// Not created here; if MyPictures comes back empty, Path.Combine yields just "ProgTV".
        /// </summary>
        public override string GetDefaultScreenshotFolder()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyPictures), SubFolderName);
        }

        /// <summary>
        /// True only when path exists and holds at least one subdirectory or file; each loop
        /// returns on its first item.
        /// </summary>
        private static bool IsOldRecordFolderExists(string path)
        {
            if (!Directory.Exists(path))
            {
                return false;
            }

            string[] lst = Directory.GetDirectories(path);
            foreach (string item in lst)
            {
                return true;
            }

            lst = Directory.GetFiles(path);
            foreach (string item in lst)
            {
                return true;
            }

            return false;
        }

        public override string GetDefaultLogsFolder()
        {
            return null;
        }

        public override PclFolder GetDefaultChannelLogoFolder()
        {
            return new PclFolderImp("");
        }

        public override string TryFindProgDVBFolder()
        {
            return Win32DataPath.TryFindProgDVBPath();
        }
    }

    class Win32IProgDVB : IMeldaTra
    {
        /// <summary>
        /// Switching is offered only when ProgDVBNet.exe is present in the application folder.
        /// </summary>
        public override bool MeldaTra_IsPossibleSwitch()
        {
            return (MyFolders.GetApplicationPath().FileExists("ProgDVBNet.exe") == true);
        }

        /// <summary>
        /// The Exit action runs only after SwitchApplicationToProgDVB reports success, so a failed
        /// switch leaves this application open.
        /// </summary>
        public override void MeldaTra_Switch()
        {
            if (SwitchApp.SwitchApplicationToProgDVB() == true)
            {
                UIC.Actions.ActionsManager._m.ExecuteByAlias("Exit", "");
            }
        }

        public override void MeldaTra_UpdateControlsState()
        {
        }

        /// <summary>
        /// The main window handle is passed as the dialog owner, and the engine API's result is
        /// returned as is.
        /// </summary>
        public override bool WinCodecs_ShowNativeCondecDialog(string caption, string id)
        {
            return EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi.OsWrapper.EnAPI_ShowCodecProperties(TALSALIA.PlatformDepended.Application.GetMainWinHandleForDialogs(), true, caption, id);
        }

        /// <summary>
        /// Returns a new dictionary filled by EnAPI_EnumCodecs called with "grph".
        /// </summary>
        public override Dictionary<string, string> WinCodecs_GetGraphCodecs()
        {
            Dictionary<string, string> codecs = new Dictionary<string, string>();

            EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi.EnAPI_EnumCodecs("grph", codecs);

            return codecs;
        }
    }

    class ProgDVBLocalization : UICLocalization
    {
        public override string GetLocalRegion()
        {
            return NetServiceLocalization.Win32GetLocalRegion();
        }
    }

    class NetServiceLocalization : TALSALIA.PlatformDepended.ILocalization
    {
        /// <summary>
        /// A name without an extension gets ".txt", so "de" becomes "de.txt". The file is read from
        /// ProgResources\Images under the application folder, and null is returned when it does not
        /// exist; exceptions from the read itself propagate.
        /// </summary>
        public string ReadLocalizationText(string name)
        {

            if (Path.GetExtension(name) == "")
            {
                name += ".txt";
            }

            string fnam = Path.Combine(MyFolders.GetApplicationPath().OpenDirInfo("ProgResources\\Images").GetPath(), name);
            if (System.IO.File.Exists(fnam) == false)
            {
                return null;
            }

            return System.IO.File.ReadAllText(fnam);
        }

        /// <summary>
        /// Writes a console message and returns the default language ID.
        /// </summary>
        public virtual BaseTypes.LanguageID GetLocDefaultLanguageID()
        {
            Console.WriteLine("GetLocDefaultLanguageID not impl!");
            return BaseTypes.LanguageID.Default();
        }

        public virtual string Get2CharsIDOfLocalization()
        {
            return "en";
        }


        public string GetLocalRegion()
        {
            return Win32GetLocalRegion();
        }

        /// <summary>
        /// Starts from "us" and replaces it with the lower-cased two-letter ISO language name of
        /// the current culture, for example "de" under a German culture. On an exception the error
        /// goes to the startup log and "us" is returned.
        /// </summary>
        public static string Win32GetLocalRegion()
        {
            bool useReqionInfo = true; //for windows7 .

            string s = "us";
            try
            {
                if (useReqionInfo)
                {
                    s = CfgString.ToLower(System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
                }
                else
                {
                    s = CfgString.ToLower(System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName);
                }
            }
            catch (Exception e)
            {
                StartupLog.stWriteLine("loc: GetRegion ex " + e.ToString());
            }

            return s;
        }
    }



    //////////////////////////////////

    class Win32PlaybackEnginesCreator : IPlaybackEnginesCreator
    {
        /// <summary>
        /// The base creator gets the first try. Only when it returns null is a LibVLC engine built,
        /// and only for way LibVLC; every other way yields null. error holds whatever the base call
        /// left in it.
        /// </summary>
        public override BaseEngine.IBaseEngine Engines_CreatePlaybackEngine(GraphID graphID, TALSALIA.Engines.EPlaybackEngineType way, ref string error)
        {
            BaseEngine.IBaseEngine ieng = base.Engines_CreatePlaybackEngine(graphID, way, ref error);

            if (ieng != null)
            {
                return ieng;
            }

            {
                if (way == TALSALIA.Engines.EPlaybackEngineType.LibVLC)
                {
                    return new PriroRel.PlaybackEngines.LibVLCEngine(graphID);
                }
            }

            return null;
        }

        public override TALSALIA.Engines.SystemPlayers.BaseUIPlayerImplementation IMediaPlayerPlusOwner_CreatePlayerImplementation(TALSALIA.Engines.SystemPlayers.MediaPlayerPlus.MediaPlayerOwnerForEngine owner)
        {
            return null;
        }


        ////
        public class ProgDVBUIPlayerForProgEngineManager : TALSALIA.Engines.ProgEngine.IUIPlayerForProgEngineManager
        {
            /// <summary>
            /// Keeps the graph. As a side effect of construction it also starts the audio engine
            /// with the stored volume, mute state and volume step, and applies colour settings to
            /// the current graph. Most members below are empty, so this object mainly forwards
            /// pause, volume and equalizer requests.
            /// </summary>
            public ProgDVBUIPlayerForProgEngineManager(ProgDvbGraph en)
            {
                _ProgDvbGraph = en;

                TALSALIA.Engines.Audio._m.OnStart(TALSALIA.Engines.Settings.CpcEnginesOptions.Volume100, TALSALIA.Engines.Settings.CpcEnginesOptions.Mute, UIC.Options.VolumeStep);
                UIC.Managers.VideoColorsController.SetupColorParameters(GraphID.Current());
            }

            ProgDvbGraph _ProgDvbGraph;



            public bool IsPipSupported()
            {
                return true;
            }

            public void BeforeSetChannel(BaseTypes.EPlayerWay mode, int setChannelID, BaseTypes.Channel ch)
            {
            }

            public void PlayUrl(int setChannelID, string url, bool froceStop)
            {
            }

            public void SetSurface(BaseEngine.VideoSurface.VideoSurfaceWrapper s, string debugStr)
            {
            }

            public void OnStopChannel()
            {
            }

            /// <summary>
            /// Sends the pause for the given graph straight to the OS wrapper.
            /// </summary>
            public BaseEngine.Graph.EPauseResult Engine_Pause(GraphID id)
            {
                return EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi.OsWrapper.EnAPI_Graph_Pause(id);
            }

            public void Engine_StopBeforUseTimeShift()
            {
            }

            public void SetVideoWindowController(IVideoWindowController ipi)
            {
            }

            public void ChangePlaybackMode(int setChID, BaseTypes.EPlayerWay mode)
            {
            }

            /// <summary>
            /// Only the linear volume is used, truncated to an integer percent: 0.555 gives 55.
            /// volumeLog is ignored.
            /// </summary>
            public void SetVolume(float volumeLog, float volumeLine)
            {
                TALSALIA.Engines.ProgEngine.IEnginePlatformApi.g_EnginePlatformApi.EnAPI_SetVolume_loc((int)(volumeLine * 100f));
            }

            /// <summary>
            /// isPossibleNow is true only for state Present. When the state equals the enum's
            /// default value, null is returned; any other state hands back the engineApi that was
            /// passed in.
            /// </summary>
            public BaseEngine.IEqualizerImplementation Engine_GetEqualizer(bool force, out bool isPossibleNow, BaseEngine.IEqualizerImplementation engineApi)
            {
                IEnginePlatformApi.EAPState s = IEnginePlatformApi.g_EnginePlatformApi.EnAPI_AP_IsPressent();

                isPossibleNow = (s == TALSALIA.Engines.ProgEngine.IEnginePlatformApi.EAPState.Present);

                if (s == default(TALSALIA.Engines.ProgEngine.IEnginePlatformApi.EAPState))
                {
                    return null;
                }

                return engineApi;
            }
        }

        //////

        public override TALSALIA.Engines.ProgEngine.IUIPlayerForProgEngineManager CreatePlayerForProgEngineManager(ProgDvbGraph en, IEnginePlatformApi api)
        {
            // Creates a new player on each call; api is not used.
            return new ProgDVBUIPlayerForProgEngineManager(en);
        }
    }


    class Win32SchedulerPlatformApi : ISchedulerPlatformApi
    {
        public override bool AddSchedulerJobInOs(TALSALIA.Scheduler.SchedulerItem item)
        {
            string exe_name = CommonWin32.Win32AppPath.GetMyExeName();

            // Passes the current executable name so the OS task launches this program; the two
            // empty strings and true go to Win32TaskScheduler unchanged.
            return Win32TaskScheduler.AddSchedulerJobInOs(item, exe_name, "", "", true);
        }
        public override bool DeleteSchedulerJobInOS(TALSALIA.Scheduler.SchedulerItem item)
        {
            return Win32TaskScheduler.DeleteSchedulerJobInOS(item);
        }
    }

    /// <summary>
    /// Maps power and startup actions onto Win32 helpers. Sleep and Hibernate differ only in the
    /// flag passed to SleepControl.Sleep.
    /// </summary>
    public abstract class Win32SystemFunctions : SystemFunctions
    {
        public override void Sleep()
        {
            SleepControl.Sleep(false);
        }

        public override void PowerOff(bool IsNeedDialog)
        {
            SleepControl.PowerOff(IsNeedDialog);
        }

        public override void Hibernate()
        {
            SleepControl.Sleep(true);
        }

        public override void CreateShortcut()
        {
            Shortcut.CreateProgTV3();
        }

        public override void SetStartApplicationAfterBoot(bool en)
        {
            SwitchApp.SetStartup(en);
        }
    }

    /// <summary>
    /// Error sounds use MessageBeep from user32, and clicks are silent.
    /// </summary>
    class Win32UiSounds : IUiSounds
    {
        /// <summary>
        /// These are uType values for MessageBeep. Several names are aliases with the same value:
        /// MB_ICONERROR, MB_ICONHAND and MB_ICONSTOP are all 0x10.
        /// </summary>
        public enum EMessageBeep : uint
        {
            SimpleBeep = 0xFFFFFFFF,

            MB_ICONASTERISK = 0x00000040,
            MB_ICONEXCLAMATION = 0x00000030,
            MB_ICONERROR = 0x00000010,
            MB_ICONHAND = 0x00000010,
            MB_ICONINFORMATION = MB_ICONASTERISK,
            MB_ICONQUESTION = 0x00000020,
            MB_ICONSTOP = MB_ICONHAND,
            MB_ICONWARNING = MB_ICONEXCLAMATION,
            MB_OK = 0x00000000
        }

        /// <summary>
        /// ExactSpelling binds to the export named exactly MessageBeep. SetLastError keeps the
        /// Win32 error code for Marshal.GetLastWin32Error.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32", ExactSpelling = true, SetLastError = true)]
        public static extern bool MessageBeep(uint uType = 0);

        public override void PlayClick()
        {
        }

        public override void PlayError()
        {
            // SimpleBeep plays the plain system beep, and the returned success flag is ignored.
            MessageBeep((uint)EMessageBeep.SimpleBeep);
        }
    }


}
