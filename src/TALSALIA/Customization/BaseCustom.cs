/*
 * Holds the default customization that the UI consults for per-build variations: which elements to
 * hide, default option values, captions, menus, edition text, and hooks at start, on back
 * navigation and on version reports. Every behaviour is a virtual member, so a subclass overrides
 * only what differs; NormalVersion is the stock policy and reports itself as not custom. Manager
 * keeps one instance in Manager.Current and calls ExtractConfigsIfNeed right after choosing it,
 * which unpacks an embedded zipped configuration into the data folder once per embedded timestamp.
 * The only per-instance state is the creation time, which limits new-version notices to the first
 * ten minutes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading.Tasks;

using UIC.LeftSide;
using UIC;
using UIC.AppWindows;

namespace TALSALIA.Customization
{
    public class BaseCustom
    {
        /// <summary>
        /// Set by the field initializer when the instance is created. OnVersionFromSiteEvent
        /// measures elapsed time from here, so this is the start of the ten-minute window for
        /// notices and not process start.
        /// </summary>
        private DateTime _StartTime = DateTime.UtcNow;

        public BaseCustom() { }

        /// <summary>
        /// True for the base class and for every subclass that does not override it. Among the
        /// classes here, only NormalVersion returns false.
        /// </summary>
        public virtual bool IsCustomVersion { get { return true; } }

        /// <summary>
        /// Returns true only when an extraction was attempted. It returns false early, in order,
        /// when NoPCL.API.Owner is null, external providers are off, the platform is one of the two
        /// Windows platforms listed, no zip is embedded, or the ini value Custom/dlt already equals
        /// the embedded timestamp. Example: embedded time T and stored dlt T gives false with
        /// nothing touched; stored dlt missing or different gives an unzip, T written to dlt, and
        /// true.
        /// </summary>
        public virtual bool ExtractConfigsIfNeed()
        {
            if (NoPCL.API.Owner == null)
                return false;

            // ResetToStdVersion sets this mode to None, so a customization that calls it also
            // turns extraction off.
            if (GlobalCPC.ExtProvidersMode == GlobalCPC.EExtProvidersMode.None)
                return false;

            if (GlobalCPC.CpcPlatform == ECpcPlatform.Windows_ProgDVB || GlobalCPC.CpcPlatform == ECpcPlatform.Windows_WPF)
                return false;

            if (string.IsNullOrEmpty(ZipConfigStore.g_InitCfgZip))
                return false;

            NoPCL.PclFolder folder = Tools.MyFolders.GetDataPath();
            // Custom/dlt records the timestamp of the archive that was last unpacked, so a match
            // means the same archive is already in place. If the ini file does not exist, the
            // check is skipped and extraction proceeds.
            if (folder.FileExists("ProgTV.ini")
                && new Tools.NetIniFile(folder.OpenFileInfo("ProgTV.ini"), false, null).ReadString("Custom", "dlt", "") == ZipConfigStore.g_InitCfgZipTime)
                return false;

            try
            {
                // Base64 decoding and unzipping both happen inside the try, so a malformed string
                // or a failing unzip is logged instead of escaping to InitCustomization.
                using (var ms = new System.IO.MemoryStream(Convert.FromBase64String(ZipConfigStore.g_InitCfgZip)))
                {
                    Tools.MyFileFunctions.ZipStreamToFolder(folder.GetPath(), ms);
                }
            }
            catch (Exception ex)
            {
                UILog.Log("ExtractConfigs error! " + ex.ToString());
            }

            // Runs after the try block whether or not extraction threw. The timestamp is therefore
            // recorded either way, and the next start skips this archive. It also creates the ini
            // entry when the file did not exist.
            new Tools.NetIniFile(folder.OpenFileInfo("ProgTV.ini"), true, null).WriteString("Custom", "dlt", ZipConfigStore.g_InitCfgZipTime);
            return true;
        }

        /// <summary>
        /// Names the elements that IsHide is asked about. The enum only lists them; whether each
        /// one is hidden is decided by the IsHide override in effect.
        /// </summary>
        public enum EHideFlags
        {
            TvSources, TvSources_DevProperiesInPlaceOfSources2, TvSourcesOnFirstStart,

            AllOptions, Options_Video, Options_Network, Options_Subtitles, Options_Timeshift, Options_Player, Options_AdvParentControl,

            Update,
            HideDisableOfNotifications,
            MeldaTraEngine,
            ImportExport,
            ParentControlOptions,

            DebugOptions,

            ResizeMenu,

            SearchChannels,

            Menu_EqualizarInTVMode,
            Menu_Timeshift,
            Menu_DeleteOrProperites,
            HideChannelListsOption,
            Scheduler,
            Guide,

            AboutMe_SupportEmail, AboutMe_Rate, AboutMe_OSInfo, AboutMe_BasedOnProgTV, AboutMe_Credits,

            SplashAds,
            SplashDelay,
            Splash_BasedOnProgTV,

            ChannelFormatInOSDChannelInfo,
            TrafficGraphInOSDChannelInfo,

            OSDIndicators,

            PermissionsDialog,

            ChannelListOnFirstStartInPlaceOfMainMenu,

            ChannelNumberSettings,

            LongPressOnChannel,

            TooltipsMessageBoxs,

            SearchByNumber,

            UrlsInReport,

            NotAskParentControlPswForTvSources,

            ListOfTrees,

            OpenURL,

            Edit, Site, ChListManual_PAM, TvSources_Import,

            TimelineTV, 

            Timeline,
            OptionsForTV,
            HideTvModeOnlyRadio,
            Grid_nowLine,
            
            EpgContextMenu,
            EpgToolbar,
            
            HideSplashProVersionBanner,
            UpgradeToProfessional,
            ShowCW,
            Chromecast,
            Dislike,
            PhoneStatePermission,
            UISounds,

            Vostok_TVSourcesOnStartIfNoChannels,
            Vostok_AdvTVSources,
            NDI_SignalLebelInPlaceOfEpg,

            DisableSourceButton, PopupBackgroundВarkening,
            AlwaysShowAccountPassword, NoLongOrDoubleBack,
        }

        /// <summary>
        /// Returns true when the named element should be hidden. In the base class, Dislike and
        /// PhoneStatePermission are hidden unconditionally, TvSources_Import only on one Windows
        /// platform, and TimelineTV also when the UI background is transparent. Every other flag
        /// falls to false; the explicit false cases give the same answer as the default.
        /// </summary>
        public virtual bool IsHide(EHideFlags f)
        {
            switch (f)
            {
                case EHideFlags.TimelineTV:
                    // The timeline TV view is hidden on the MeldaTra Windows engine and whenever
                    // the UI background is transparent.
                    return GlobalCPC.CpcPlatform == ECpcPlatform.Windows_ProgDVB || GlobalUI.bTransparentUiBackground;
                case EHideFlags.Dislike:
                    return true;
                case EHideFlags.PhoneStatePermission:
                    return true;
                case EHideFlags.AboutMe_SupportEmail:
                    return false;
                case EHideFlags.TvSources_Import:
                    return GlobalCPC.CpcPlatform == ECpcPlatform.Windows_ProgDVB;
                case EHideFlags.ShowCW:
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Keys for GetStringValue. UserAccountOrEmpty is the only one without localized text.
        /// </summary>
        public enum EString
        {
            Channels, GuideMenu, TvSources,
            UserAccountOrEmpty
        }

        /// <summary>
        /// Maps each declared key to a localized caption, or to an empty string for
        /// UserAccountOrEmpty. Since all four declared members are handled, the ToString fallback
        /// is reached only for an integer cast outside the set, which yields its number as text.
        /// </summary>
        public virtual string GetStringValue(EString s)
        {
            switch (s)
            {
                case EString.Channels:
                    return Loc.g.GetString("Channels");
                case EString.GuideMenu:
                    return Loc.g.GetString("Guide");
                case EString.TvSources:
                    return Loc.g.GetString("TV Sources");
                case EString.UserAccountOrEmpty:
                    return "";

            }
            return s.ToString();
        }


        /// <summary>
        /// Switches read through IsUicFlag. The last member is assigned the value of the one before
        /// it, so the two names are interchangeable and one override answers for both.
        /// </summary>
        public enum EUicFlag
        {
            NotSetChannelListAfterCloseChannel,
            SingleProviderMode,
            NotClearHistoryForVOD,
            NotDestroyVodProcessorWhenCloseVodUI,
            SingleLevelVOD,
            NotGroupEpgList,
            MMTV_UseMediaButtonsForPositionInList,
            JALDEBEX_UseMediaButtonsForPositionInList = MMTV_UseMediaButtonsForPositionInList
        }

        /// <summary>
        /// The base class sets no flag; a subclass returns true for the flags it needs.
        /// </summary>
        public virtual bool IsUicFlag(EUicFlag flag)
        {
            return false;
        }

        /// <summary>
        /// Turns external providers off, which also makes ExtractConfigsIfNeed return false before
        /// it looks at the embedded archive.
        /// </summary>
        protected void ResetToStdVersion()
        {
            GlobalCPC.ExtProvidersMode = GlobalCPC.EExtProvidersMode.None;
        }

        public virtual bool CheckDevice()
        {
            return true;
        }

        /// <summary>
        /// NormalVersion overrides this to check GlobalUI.NotSupportedDevices; the base hides no
        /// device.
        /// </summary>
        public virtual bool IsHideThisDevice(BaseTypes.DeviceID devID)
        {
            return false;
        }

        public virtual void OnAfterEngineInit() { }

        /// <summary>
        /// The base returns false and leaves defMenu as passed in; an override can write a
        /// different panel into defMenu through the ref parameter.
        /// </summary>
        public virtual bool IsCustomFirstPanelAfterStart(ref ELeftSideMode defMenu) { return false; }

        public virtual bool OnCustomSplashTemp() { return false; }

        /// <summary>
        /// Switches the custom window to the TV sources left panel, with the NoneExtOrRadio right
        /// side and default dialog parameters. Returns true only when the window exists and the
        /// switch did not throw. A null window gives false; an exception is logged and also gives
        /// false. The preset IPTV customizations fall back to this when their provider is not
        /// found.
        /// </summary>
        public virtual bool OnShowTvSources()
        {
            try
            {
                if (AppWindowsManager.WindowForCustom != null)
                {
                    AppWindowsManager.WindowForCustom.IUIMainApi_SwitchMode(
                        ELeftSideMode.TvSources,
                        UIC.RightSide.ERightSideMode.NoneExtOrRadio,
                        new UIC.DialogPanels.DlgPanelInitParams());

                    return true;
                }
            }
            catch (Exception ex)
            {
                UILog.Log("OnShowTvSources " + ex.ToString());
            }

            return false;
        }

        public virtual ELeftSideMode GetDevicePropertisPanelID()
        {
            return ELeftSideMode.None;
        }

        public virtual string GetCustomRegistrationStateOrNull()
        {
            return null;
        }

        /// <summary>
        /// Builds the edition suffix. The checks run in a fixed order: a debug build wins; then, on
        /// Win32 platforms, the engine extension name is used with a leading space, or an empty
        /// string if the engine info or its name is null; otherwise beta builds get " BETA" and all
        /// others get an empty string. Because of this order, a Win32 beta build never shows the
        /// beta suffix.
        /// </summary>
        public virtual string GetAppEdition()
        {
            if (UIC.PlatformDepended.IFrameworkFunctions.bIsDEBUGVersion)
                return "DEBUG !!!";

            if (GlobalCPC.IsWin32WindowsCpcPlatform)
            {
                if (UIC.Engines.ProgEngine.EngineParamsCache.AboutEngineInfo == null || UIC.Engines.ProgEngine.EngineParamsCache.AboutEngineInfo.m_ExtName == null)
                    return "";

                return " " + UIC.Engines.ProgEngine.EngineParamsCache.AboutEngineInfo.m_ExtName;
            }

            if (GlobalCPC.BetaType == GlobalCPC.EBetaType.BETA)
                return " BETA";

            return "";
        }
        public virtual string GetVersionExtText() { return ""; }

        public virtual string GetAdditionSplashInfo()
        {
            return "";
        }

        public virtual List<BaseTypes.DeviceIDWT> GetCustomDeviceListOrNull()
        {
            return null;
        }

        public virtual float GetDefaultMenuWidthCollection() { return -1; }

        public virtual string GetAppEditionDesсription()
        {
            return null;
        }

        public virtual string GetEngineName() { return null; }

        public virtual string GetUrlErrorHint()
        {
            return Loc.g.GetString("ErrorHint.Url");
        }

        public virtual string GetCredits()
        {
            return UIC.PlatformDepended.API.AppResources.ReadTextResource(UIC.PlatformDepended.IAppResources.TxtСredits);
        }

        public virtual bool IsForcedVisibleOfBackButton() { return false; }

        public virtual void OnBackPressed(UIC.AppWindows.MenuHistory.Item prev, UIC.RightSide.ERightSideMode currentVPM, UIC.LeftSide.ELeftSideMode menuPanelMode) { }

        public virtual bool GetChannelContextMenu(UIC.MenuModels.UicMenuItemList list, BaseTypes.Channel ch)
        {
            return false;
        }
        public virtual bool GetMainMenu(UIC.MenuModels.UicMenuItemList list)
        {
            return false;
        }
        public virtual bool GetOptionsRoot(UIC.MenuModels.UicMenuItemList list, bool isGuiMenu)
        {
            return false;
        }
        public virtual void CreateCustomMenu(UIC.MenuModels.UicMenuItemList list, EMenuMode mode)
        {
        }
        /// <summary>
        /// Falls back to the enum member name as the caption.
        /// </summary>
        public virtual string GetCustomMenuCaption(EMenuMode mode)
        {
            return mode.ToString();
        }

        /// <summary>
        /// Keys for GetDefault_BoolValue.
        /// </summary>
        public enum EBool
        {
            LeftKeyForBack,
            CustomTVSources,
            DefaultIs24HMode,
            DefaultCyclicMoving,
            VolumeInCenter,
            GuideIfFirstInContextMenu,
            ForceUpdateAllOnStart,
            PossibleDisableIptvUrlGenProvider,
            HighVisibleColorScheme,
            ChannelListOnFirstTap,
            NoExitFromWaitingOfChannelListUpdatePage,
            AlwaysToShowTime,
            StartApplicationAfterBoot,
            FormatInChInfo,
            ForceOneColumnList,
            ForceRightDescriptionWithoutGuide,
            ForceAudioControlSystem,
            UiAnimation,
            DefaultAppTopMenu,
            NextChannelByUpKey, StoreArchive2Weeks
        }

        public virtual string GetDefault_Localization(string s) { return s; }
        public virtual string GetDefault_Update_HistoryUrlOrNull() { return null; }
        public virtual string GetDefault_Update_BaseNameOrNull() { return null; }
        /// <summary>
        /// Timeshift step: 60 s on MeldaTra, 30 s elsewhere.
        /// </summary>
        public virtual int GetTimeShiftStepInSeconds() { return GlobalCPC.CpcPlatform == ECpcPlatform.Windows_ProgDVB ? 60 : 30; }
        /// <summary>
        /// Max timeshift scale: 4 h (14400 s) on MeldaTra, 8 h (28800 s) elsewhere.
        /// </summary>
        public virtual int GetTimeShiftMaxScaleDurationInSeconds() { return (GlobalCPC.CpcPlatform != ECpcPlatform.Windows_ProgDVB ? 8 : 4) * 60 * 60; }


		/// <summary>
		/// Supplies the default for each EBool option. Most defaults are fixed values. A few follow
		/// the environment: 24-hour mode comes from the system time format, the one-column list
		/// applies on the TV2 display format, UI animation is off on a slow CPU, the top menu
		/// follows GlobalUI.bDefaultTopMenu, and FormatInChInfo is on for one Windows platform.
		/// StoreArchive2Weeks has no case, so it reaches the final return and gets true; any member
		/// without a case does the same.
		/// </summary>
		public virtual bool GetDefault_BoolValue(EBool v) 
		{
			switch (v)
			{
				case EBool.LeftKeyForBack:
					return true;
				case EBool.CustomTVSources:
					return false;
				case EBool.DefaultIs24HMode:
					return Tools.TimeFormat.IsDefault24Mode();
				case EBool.DefaultCyclicMoving:
					return false;
				case EBool.VolumeInCenter:
					return false;
                case EBool.GuideIfFirstInContextMenu:
                    return false;
                case EBool.ForceUpdateAllOnStart:
                    return false;
                case EBool.PossibleDisableIptvUrlGenProvider:
                    return false;
                case EBool.HighVisibleColorScheme:
                    return false;
                case EBool.ChannelListOnFirstTap:
                    return false;
                case EBool.NoExitFromWaitingOfChannelListUpdatePage:
                    return false;
                case EBool.AlwaysToShowTime:
                    return false;
                case EBool.StartApplicationAfterBoot:
                    return false;
                case EBool.FormatInChInfo:
                    return GlobalCPC.CpcPlatform == ECpcPlatform.Windows_ProgDVB;
                case EBool.ForceOneColumnList:
                    return DisplayState.DisplayFormat2 == EDisplayFormat.TV2;
                case EBool.ForceRightDescriptionWithoutGuide:
                    return false;
                case EBool.ForceAudioControlSystem:
                    return false;
                case EBool.UiAnimation:
                    return !PlatformDepended.SystemFunctions.IsSlowCPU();
                case EBool.DefaultAppTopMenu:
                    return GlobalUI.bDefaultTopMenu;
                case EBool.NextChannelByUpKey:
                    return true;
            }

			return true;
		}

        public virtual UIC.Managers.InputTypeManager.ETextInputType GetDefault_RcKeyboardMode()
        {
            return UIC.Managers.InputTypeManager.ETextInputType.VirtualKeyboard;
        }

        public virtual UIC.Options.EColorScheme GetDefault_ColorScheme()
		{
			return UIC.Options.EColorScheme.Blue;
		}

		public virtual UIC.Options.ELeftRightActions GetDefault_LeftRightActions() 
        { 
            return UIC.Options.ELeftRightActions.List_Properties; 
        }

        public virtual UIC.Actions.EAction GetDefault_LongPressOnTVAction() 
        { 
            return UIC.Actions.EAction.ContextMenu; 
        }
        public virtual UIC.Options.ESetLastChannelMode GetDefault_SetLastChannelMode() 
        { 
            return UIC.Options.ESetLastChannelMode.SetLastChannel; 
        }

        public virtual UIC.Options.ECloseListAfterSetChannelMode GetDefault_CloseListAfterSetChannel() 
        { 
            return UIC.Options.ECloseListAfterSetChannelMode.Close; 
        }

        public virtual UIC.Options.EEnabledOrAuto GetDefault_ShowTimeshiftForTV() 
        { 
            return UIC.Options.EEnabledOrAuto.Auto; 
        }

        public virtual BaseTypes.ELetterBox GetDefault_LetterBox()
        {
            return BaseTypes.ELetterBox.LBM_NONE;
        }

        /// <summary>
        /// Gives 115 on the TV2 display format and 100 on every other format.
        /// </summary>
        public virtual int GetDefault_FontSize() 
        { 
            return DisplayState.DisplayFormat2==EDisplayFormat.TV2 ? 115:100; 
        }

        public virtual int GetDefault_ChannelInfoAutoHideDelay() 
        { 
            return 5000; 
        }

        public virtual int GetDefault_MenuAutoHideDelay() 
        {
            return 8000; 
        }

        public virtual UIC.OptionsElements.EpgGridSettings.EGuideMode GetDefault_EpgGridMode()
        {
            return UIC.OptionsElements.EpgGridSettings.GetNotCustomDefaultGridMode ();
        }

        public virtual UIC.Actions.MyKeycode GetDefault_GuideKey() { return UIC.Actions.MyKeycode.Guide; }

        public virtual TimeSpan GetEmptyEpgArchiveItemsDuration() { return TimeSpan.FromMinutes(15);}

        public virtual Helpers.ELockOrientation GetDefaultLockOrientation() { return Helpers.ELockOrientation.None; }

        public virtual string GetFixedCodeForTvSourcesAndOptions() { return null; }

        /// <summary>
        /// Shows the new-version notice only when the report arrives within ten minutes of this
        /// instance's creation; later reports are ignored. Example: created at 12:00, a report at
        /// 12:09 is shown and one at 12:11 is dropped.
        /// </summary>
        public virtual void OnVersionFromSiteEvent(ExchangeHub.AppUpdate.VersionParams vp)
        {
            if (DateTime.UtcNow - _StartTime > TimeSpan.FromMinutes(10))
                return;

            PlatformDepended.Dialogs.ShowNewVersionNotificator(vp);
        }

        /// <summary>
        /// Dialog callback used after the TV source dialog closes. A confirmed result queues a full
        /// refresh of the given provider, covering both the channel list and the EPG, with errors
        /// shown to the user.
        /// </summary>
        protected class MyAfterTVSourceResultAction : ProvidersEngine.DialogResultAction
        {
            private Providers.Provider _Provider;
            public MyAfterTVSourceResultAction(Providers.Provider p) : base(null)
            {
                _Provider = p;
            }
            public override void Action(bool result)
            {
                if (result)
                {
                    // The provider fills uprp.Result with the tasks it needs for this update, and
                    // only that list is handed to the shared task manager.
                    var uprp = new ExchangeHub.UpdateProviderRequestParams(ExchangeHub.Task.EForceMode.ShowError);
                    uprp.bNeedChannelList = true;
                    uprp.bNeedEpg = true;
                    _Provider.GetTaskListForProviderUpdate(uprp);
                    ExchangeHub.TaskManager._m.AddTasks(uprp.Result);
                }

                // Called for both results, and after queuing, so the base handling runs whether or
                // not the dialog was confirmed.
                base.Action(result);
            }
        }
    }

    /// <summary>
    /// The stock customization that Manager keeps when no package name matches. It reports itself
    /// as not custom and hides devices listed as unsupported.
    /// </summary>
    class NormalVersion : BaseCustom
    {
        public override bool IsCustomVersion { get { return false; } }
        public override bool IsHide(EHideFlags f)
        {
            return base.IsHide(f);
        }
        /// <summary>
        /// Hides a device when any entry in GlobalUI.NotSupportedDevices matches it through
        /// IsSameNetBase2. A null list hides nothing, and the first match returns at once.
        /// </summary>
        public override bool IsHideThisDevice(BaseTypes.DeviceID devID)
        {
            if (GlobalUI.NotSupportedDevices != null)
            {
                foreach (var item in GlobalUI.NotSupportedDevices)
                {
                    if (item.IsSameNetBase2(devID))
                        return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Keeps every base default unchanged.
    /// </summary>
    class Velvavel_ibcCustom : BaseCustom
    {
    }
}
