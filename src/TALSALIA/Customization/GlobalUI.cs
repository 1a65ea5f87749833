/*
 * Holds process-wide static switches that describe what the current build and device allow in the
 * UI, with defaults that other code may overwrite. They are plain mutable fields, apart from two
 * read-only properties that derive their values from other settings. Customizations read them:
 * BaseCustom.IsHide checks the transparent background flag, the bool defaults read the top menu
 * flag, and NormalVersion.IsHideThisDevice reads the unsupported device list.
 */
using System.Collections.Generic;


namespace TALSALIA.Customization
{
    public class GlobalUI
    {
        public static string LastVersionOnSiteCfgPrefix = "Droid";

        public static bool IsGoogleTV = false;
        public static bool IsAdsVersion2 = false;
        public static bool IsPossiblePurchasePro = false;
        public static bool IsGlobalAudioVolumePossible = false;
        public static bool IsOnlyTouchUI = false;
        public static bool bFixedLogsAndNoExportImport = false;
        public static bool bDisableInstallApk = true;
        public static bool bAllowLogosFromFolder = true;
        public static bool bAccessOnlyToAppDataFolder = false;
        public static bool bPossibleAutoFitAppWindow = false;
        public static bool IsVodFavoritesSupported = false;
        public static bool bPossibleContextMenu = false;
        public static bool bPossibleChListSelectMode = false;
        public static bool IsGridChannelListPossible = true;
        public static bool IsEpgGridPossible = true;
        /// <summary>
        /// Has no setter and always mirrors IsEpgGridPossible, so disabling the EPG grid also
        /// disables grid search.
        /// </summary>
        public static bool IsEpgGridSearchPossible {  get { return IsEpgGridPossible; } }
        public static bool IsEpgGridTVPossible = true;
        /// <summary>
        /// Forwards to GlobalCPC.IsAllowedFileOperation on every read instead of storing a value.
        /// </summary>
        public static bool bPossibleOpenExternalFile { get { return GlobalCPC.IsAllowedFileOperation; } }
        public static bool IsShareFilesPosssible = false;
        public static bool bPossibleEditList = true;
        public static bool bPossibleLockOrientation = true;
        public static bool bPossibleEqualizer = true;
        public static bool bPossibleStartAfterBoot = false;
        public static bool bPossibleExitDialog = true;
        public static bool bPossibleUserAgent = true;
        public static bool bPossibleSleep = false;
        public static bool bPossiblePowerOff = false;
        public static bool bPossibleToolTips = false;

        /// <summary>
        /// Null means no device is excluded; NormalVersion.IsHideThisDevice checks for null before
        /// it iterates.
        /// </summary>
        public static List<BaseTypes.DeviceID> NotSupportedDevices = null;

        public static bool bDefault_ForceExitDialog = true;
        /// <summary>
        /// Returned by BaseCustom.GetDefault_BoolValue as the DefaultAppTopMenu default.
        /// </summary>
        public static bool bDefaultTopMenu = true;
        
        /// <summary>
        /// When true, BaseCustom.IsHide hides the timeline TV view.
        /// </summary>
        public static bool bTransparentUiBackground = false;
        
        public static bool bNeedMinFullscreenAndCloseButtons = false;
        public static bool bImpossibleChangeOrientation = false;
        public static bool bIsBrightnessPossible = false;
        public static bool bSymbolRateX1000 = false;
        public static bool bOsdButtonsInBottom = false;
        public static bool bHideChannelTypeLogos = false;
        public static bool bNoProgTVUI = false;
        /// <summary>
        /// Starts as the Unknow value rather than a concrete aspect ratio.
        /// </summary>
        public static BaseTypes.Ratio DefaultRatio = BaseTypes.Ratio.Unknow();
    }
}
