/*
 * Holds process-wide static flags that describe the running platform and which engines and
 * features are available. They are plain mutable statics with initial values (Android platform,
 * ProgDVB engine possible, LibVLC and ExoPlayer not) that other code can overwrite. The computed
 * properties derive platform groups and modes from CpcPlatform and ScreenShortMode on every read.
 * GetDefault_Engine in CpcEnginesBaseCustom chooses an engine from these flags.
 */
using BaseTypes;
using TALSALIA.Engines;
using TALSALIA.Scanner;
using Providers;

namespace TALSALIA.Customization
{
	public class GlobalCPC
	{
        public static bool IsWin32WindowsCpcPlatform
        {
            get { return CpcPlatform == ECpcPlatform.Windows_WPF || CpcPlatform == ECpcPlatform.Windows_ProgDVB || CpcPlatform == ECpcPlatform.Windows_WinUI3; }
        }

        public static bool IsAnyWindowsCpcPlatform
        {
            // Masks the platform value to its second byte and compares it with 0x200: a value of
            // 0x203 gives 0x200 and true, and 0x103 gives false. Unlike IsWin32WindowsCpcPlatform
            // it names no members, so it depends on how the enum values are numbered.
            get { return ((CpcPlatform & (ECpcPlatform)0xFF00) == (ECpcPlatform)0x200); }
        }
        public static bool IsAnyIOSPlatform
        {
            get { return CpcPlatform == ECpcPlatform.iOSmobile || CpcPlatform == ECpcPlatform.iOS_Mac; }
        }


		public static string ApplicationName = "ProgTV";

        /// <summary>
        /// Starts as Android until other code assigns it; the derived properties read it on each
        /// access.
        /// </summary>
        public static ECpcPlatform CpcPlatform = ECpcPlatform.Android;

        public static bool IsAllowedFileOperation = true;
        public static bool IsProgDVBEnginePossible = true;
        public static bool IsMediaPlayerPossible = false;
		public static bool IsWinCodecsMode = false;
		public static bool Is3DPossible = false;
		public static bool IsDVB = false;
		public static bool IsOpenMAXPossible = false;
		public static bool IsFFMpegPossible = true;
        public static bool IsFFMpegHardwarePossible = false;
        public static bool IsVideoToolboxPossible = false;
        public static bool IsMPPlusHLSPossible = false;
        public static bool IsMPPlusPossible = false;

        public static bool IsExoplayerPossible = false;
        public static bool IsExternalPossible = false;
        public static bool IsLibVlcPossible = false;
        public static bool IsSpDifPossible = false;


        public static bool IsMediaStoreRecordingPossible = false;
        public static bool IsGlobalVoluePossible = true;
        public static bool IsMMTV = false;



        /// <summary>
        /// True only in TV and MusicGoogle modes; None and MusicRuStore keep captions.
        /// </summary>
        public static bool bScreenShortModeHideCaptions { get { return ScreenShortMode == EScreenShotMode.TV || ScreenShortMode == EScreenShotMode.MusicGoogle; } }
        public enum EScreenShotMode { None, TV, MusicGoogle, MusicRuStore }
        public static EScreenShotMode ScreenShortMode = EScreenShotMode.None;

        public static bool bDemoVideoMode = false;
        public static bool bScreenShortModeOrDemoVideoMode = false;



        public static  EExtProvidersMode ExtProvidersMode = EExtProvidersMode.None;
        
        /// <summary>
        /// Not cached: YoutubeManager is asked again on every read.
        /// </summary>
        public static bool bYoutubeSupported { get { return Providers.YouTube.YoutubeManager.IsYoutubeSupported(); } }
		public enum EBetaType { None, BETA, Plus }
		public static EBetaType BetaType = EBetaType.None;
        public static string VersionHistoryFileName = "xtv.std.txt";
        public static string AppFolderName = "ProgTV";

        public enum EExtProvidersMode {
            None,
            Plus,
            Rustore,
            Music
        }

        public enum ENewVersionNotification
        {
            Disabled,
            Force,
            ByUser
        }
        public static ENewVersionNotification NewVersionNotification = ENewVersionNotification.ByUser;

        public static bool bVODPossible = false;
        public static bool bRecordPossible = true;
        public static bool bSupportMultiChannel2 = false;
        public static bool bVideoGeomeriaInEngine = false;
        public static bool bLogoPackSupport = false;
        public static bool bYoutubeMixedOnly = true;
        public static bool bYoutubeVOD = false;
        /// <summary>
        /// False only when the platform is Windows_ProgDVB.
        /// </summary>
        public static bool bMore2Levels { get { return CpcPlatform != ECpcPlatform.Windows_ProgDVB; } }
    }
}
