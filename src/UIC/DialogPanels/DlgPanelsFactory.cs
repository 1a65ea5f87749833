/*
 * Builds the dialog panel that matches a left-side mode and decides which modes open as platform
 * popups instead. `Create` first lets `CreateHook` subscribers supply a panel. Otherwise it
 * switches on `CreateParams.LeftSideMode` and constructs the matching panel, usually from the
 * shared `ContextParams` and the init params. `CreateChannelOrFilePropertiesDialog` inspects the
 * init params' object to choose between channel and local-file properties. `SavedBundleParams`
 * writes the current mode into a bundle and keeps the last init params in a static field, so
 * `RestoreInstanceState` can rebuild both after `SaveInstanceState` has run.
 */
using System.Collections.Generic;

using UIC.LeftSide;
using UIC.UIElementModels;
using UIC.AppWindows;
using UIC.RightSide.Scheduler;
using UIC.RightSide.Epg.List;
using UIC.Teletext;
using UIC.RightSide.UicVOD;
using UIC.Managers;

using UIC.DialogPanels.ChListDlgPanels;
using UIC.DialogPanels.ChListDlgPanels.ChannelProperies;
using UIC.DialogPanels.OptionsDlgPanels;
using UIC.DialogPanels.TVSourcesDlgPanel;
using UIC.DialogPanels.TVSourcesDlgPanels.ProvidersDlg;
using UIC.DialogPanels.UpdateDlgPanels;
using UIC.DialogPanels.OtherDlgPanels;
using UIC.DialogPanels.Other;
using UIC.DialogPanels.TVSourcesDlgPanels.Helpers;
using UIC.PopupDialogs;

using UIC.PD.WinLicense;
using UIC.DialogPanels.TVSourcesDlgPanels.ProvidersDlg.DVB;

namespace UIC.DialogPanels;

/// <summary>
/// Stateless apart from the static `CreateHook` event, so every member is static and the hook is
/// shared by all callers.
/// </summary>
public class DlgPanelsFactory
    {
    /// <summary>
    /// A handler returns a panel to take over creation for the given parameters, or null to let the
    /// built-in switch in `Create` decide.
    /// </summary>
    public delegate BaseDlgPanel CreateHookHandler(CreateParams p);
    /// <summary>
    /// With several subscribers, invoking a multicast delegate returns only the last handler's
    /// result. An earlier handler's panel is therefore discarded.
    /// </summary>
    public static event CreateHookHandler CreateHook;

    /// <summary>
    /// Gathers everything a panel constructor may need. Most panels take only the `cp` field, but
    /// some, such as the tuner properties and the TV/radio channel list, receive the whole object.
    /// </summary>
    public class CreateParams
        {
        /// <summary>
        /// Built by the constructor from the state, creator and window, so it always matches those
        /// three fields as they were at construction.
        /// </summary>
        public BaseDlgPanel.ContextParams cp;
        public ELeftSideMode LeftSideMode;
        public DlgPanelInitParams Imps;
        public MyBundle State;
        public UIElementModelsViewCreator Creator;
        public AppWindow OwnerAppWindow;
        public bool bRightOptionsMode;
        /// <summary>
        /// Passed by `ref` to the about, menu and channel-relations panels, which can write a new
        /// focus index back into this field.
        /// </summary>
        public int FocusedItem;

        public CreateParams(ELeftSideMode leftSideMode, DlgPanelInitParams imps, MyBundle state, UIElementModelsViewCreator creator, AppWindow wnd, bool bRightOptionsMode = false, int focusedItem = 0)
            {
            LeftSideMode = leftSideMode;
            Imps = imps;
            State = state;
            Creator = creator;
            OwnerAppWindow = wnd;
            this.bRightOptionsMode = bRightOptionsMode;
            FocusedItem = focusedItem;

            // `cp` is built only after the fields are assigned. Its `bRightOptionsMode` is copied
            // from this object's flag. Because a bool is copied by value, changing this object's
            // flag later does not reach `cp`.
            cp = new BaseDlgPanel.ContextParams(state, Creator, wnd);
            cp.bRightOptionsMode = this.bRightOptionsMode;
            }
        }

    /// <summary>
    /// Control flow is hook first, then the mode switch. The result is null when no case matches
    /// the mode or when the scheduler-task billing check fails, so callers must handle null.
    /// </summary>
    public static BaseDlgPanel Create(CreateParams cp, DlgPanelInitParams pip)
        {
        if (CreateHook != null)
            {
            // If the hook returns null, execution falls through to the switch below, exactly as if
            // no hook were registered.
            BaseDlgPanel porc = CreateHook(cp);
            if (porc != null)
                return porc;
            }

        // menu
        switch (cp.LeftSideMode)
            {
                #region --------------------------------------- Options pages

            case ELeftSideMode.Options_AudioParams: 
                return new AudioOptions(cp.cp);

            case ELeftSideMode.Options_AudioCodecs: 
                return new AudioCodecsOptions(cp.cp);

            case ELeftSideMode.Options_Subtitles: 
                return new SubtitlesOptions(cp.cp);

            case ELeftSideMode.Options_Controls: 
                return new ControlsOptions(cp.cp);

            case ELeftSideMode.Options_UI: 
                return new UiPageOptions(cp.cp); 

            case ELeftSideMode.Options_ChannelList: 
                return new ChannelListOptions(cp.cp);

            case ELeftSideMode.Options_VideoGeo: 
                return new VideoOptions(cp.cp);

            case ELeftSideMode.Options_VideoCodecs: 
                return new VideoCodecsOptions(cp.cp); 

            case ELeftSideMode.Options_VideoColor: 
                return new VideoColorsOptions(cp.cp); 

            case ELeftSideMode.Options_Video3D:
                return new Video3DOptions(cp.cp);

            case ELeftSideMode.Options_Controls_Bind:
                return new BindPageOptions(cp.cp);

            case ELeftSideMode.Options_ResetAppConfics:
                return new ResetAppOptions(cp.cp);

            case ELeftSideMode.Options_ProgDvbOsdOptions: 
                return new ProgDvbOsdOptions(cp.cp);

            case ELeftSideMode.Options_ProgDvbGuide:
                return new ProgDvbGuideOptions(cp.cp);

            case ELeftSideMode.Options_Scanner:
                return new ScannerOptions(cp.cp);

            case ELeftSideMode.Options_Scheduler:
                return new SchedulerOptions(cp.cp);

            case ELeftSideMode.ProgDVB_Playback:
                return new ProgDvbPlaybackOptions(cp.cp);

            case ELeftSideMode.ProgDVB_ChannelList:
                return new ProgDvbChannelListOptions(cp.cp);

            case ELeftSideMode.ProgDvb_ParentControl:
                return new ProgDvbParentControlOptions(cp.cp);

            // These four modes are grouped and dispatched again by the inner switch. The `break`
            // is reached only if the inner switch matches nothing, which the four labels rule out,
            // and would then end at the final `return null`.
            case 
                ELeftSideMode.Options_Player:
            case ELeftSideMode.Options_Codecs:
            case ELeftSideMode.Options_Timeshift:
            case ELeftSideMode.Options_Record:
                {
                switch (cp.LeftSideMode)
                    {
                    case ELeftSideMode.Options_Player:   return new PlayersOptions(cp.cp);
                    case ELeftSideMode.Options_Codecs:   return new CodecsOptions(cp.cp);
                    case ELeftSideMode.Options_Timeshift:return new TimeshiftOptions(cp.cp);
                    case ELeftSideMode.Options_Record:   return new RecordOptions(cp.cp);
                    }
                break;
                }

            case ELeftSideMode.Options_Modules:
                return new ModulesOptions(cp.cp);

            case ELeftSideMode.AppRegistration: 
                return new AppRegistrationPage(cp.cp);

            case ELeftSideMode.AboutMe:
                // The panel receives `FocusedItem` by reference and can update the caller's
                // `CreateParams` directly.
                return new AboutMeDlgPanel(cp.cp, ref cp.FocusedItem);

            case ELeftSideMode.AboutMe_Credits:
                {
                return new AboutCreaditsDlgPanel(cp.cp);
                }

            case ELeftSideMode.UpdatingStatus: 
                return new UpdatingStatusDlgPanel(cp.cp, cp.Imps);

            case ELeftSideMode.Options_ParentControl:
                return new ParentControlOptions(cp.cp);

            case ELeftSideMode.Options_AppData:
                return new AppDataOptions(cp.cp);

            case ELeftSideMode.Options_Debug:
                return new DebugOptions(cp.cp);

            // This debug mode reuses the same debug options panel as `Options_Debug`.
            case ELeftSideMode.DebugInfo2:
                return new DebugOptions(cp.cp);

            case ELeftSideMode.Options_Debug_MediaCodecs:
                return new DebugMediaCodecsOptions(cp.cp);

            case ELeftSideMode.Options_Network:
                return new NetworkOptions(cp.cp);

                #endregion

                #region --------------------------------------- TV sources pages

            case ELeftSideMode.IPTV_Properties:
                return new IPTVProviderProperties(cp.cp, cp.Imps);

            case ELeftSideMode.IPTV_IptvOrg:
                return new IptvOrgProviderProperties(cp.cp, cp.Imps);

            case ELeftSideMode.DVB_OverIP:
                return new DvbOverIpProperties(cp.cp, cp.Imps);

            case ELeftSideMode.YoutubeProviderProperties:
                return new YouTubeProviderProperties(cp.cp, cp.Imps);

            case ELeftSideMode.InternetTVProperties:
                return new InternetTVProperties(cp.cp, cp.Imps);

            // Both modes share one OTT properties panel, which receives the same context and init
            // params for either.
            case ELeftSideMode.OTTProperties:
            case ELeftSideMode.Xtream_IptvOrgPrototype_IPTV_Xtream:
                return new OttProperties(cp.cp, cp.Imps);

            case ELeftSideMode.IPTV_GenUrl:
                return new IptvGenUrlProperties(cp.cp, cp.Imps);

            case ELeftSideMode.M3U_Template:
                return new M3uTemplateProperties(cp.cp, cp.Imps);

            case ELeftSideMode.ProgMediaClientProperties:
                return new ProgMediaClientProperties(cp.cp, cp.Imps);

            // Both Xtream modes are served by the same custom properties panel.
            case ELeftSideMode.XtreamCustom:
            case ELeftSideMode.IPTV_XtreamCodes:
                return new XtreamCustomProperties(cp.cp, cp.Imps);

            case ELeftSideMode.Sat2IpProperties:
                return new SatIpProperties(cp.cp, cp.Imps);

            case ELeftSideMode.DVBTunerProperties:
                // Unlike its neighbours, the tuner panel takes the full `CreateParams` rather than
                // only `cp.cp` and `cp.Imps`.
                return new DvbTunerProperties(cp);

            case ELeftSideMode.LnbProperties:
                return new LnbProperties(cp.cp, cp.Imps);

            case ELeftSideMode.SatPositionsProperties:
                return new SatelliteListProperties(cp.cp, cp.Imps);

            case ELeftSideMode.PositionerProperties:
                return new PositionerProperties(cp.cp, cp.Imps);

            case ELeftSideMode.BlindSearchParams:
                return new BlindSearchProperties(cp.cp, cp.Imps);

            case ELeftSideMode.IPTV_PelroFen:
                {
                // Imps must be non-null here. A PelroFenProvider gets the M3U panel, and any
                // other provider, including null, gets the OTT panel.
                if (cp.Imps.Provider is Providers.PelroFenProvider)
                    return new PelroFenPropertiesM3U(cp.cp, cp.Imps);
                else
                    return new PelroFenPropertiesOTT(cp.cp, cp.Imps);
                }

            case ELeftSideMode.IPTV_VodList:
                return new VodListProperties(cp.cp, cp.Imps);

            case ELeftSideMode.IPTV_VodFilesFolder:
                return new VodFilesFolderProperties(cp.cp, cp.Imps);

            case ELeftSideMode.LocalFolderProperties:
                return new LocalFolderProperties(cp.cp, cp.Imps);

            case ELeftSideMode.IPTV_Tricolor: 
                return new TricolorReceiverProperties(cp.cp, cp.Imps);

            case ELeftSideMode.GlobalGuideLinks: 
                return new GlobalGuideLinks(cp.cp, cp.Imps);

            case ELeftSideMode.TvSources: 
                return new TvSourcesSettingsDlgPanel(cp.cp, cp.Imps);

            case ELeftSideMode.WaitingUpdateOfList: 
                return new WaitingOfChannelListUpdateDlgPanel(cp.cp);

            case ELeftSideMode.WaitingSavingData: 
                return new WaitingSavingDataPage(cp.cp);

                #endregion

                #region --------------------------------------- Other_pages
            // main menu page
            case ELeftSideMode.Menu:
                // `Imps` must be non-null here because `MenuMode` is read from it. `FocusedItem`
                // is passed by reference as well.
                return new MenuDlgPanel(cp.cp, cp.Imps.MenuMode, cp.Imps, ref cp.FocusedItem);

            case ELeftSideMode.SchedulerCommandsMenu:
                return new SchedulerCommandsDlgPanel(cp.cp);

            case ELeftSideMode.ChannelsRelationsCommandMenu:
                return new ChannelsRelationsCommandDlgPanel(cp.cp, ref cp.FocusedItem);

            case ELeftSideMode.TeletextMenu:
                return new TeletextCommandPage(cp.cp);

                #endregion

                #region --------------------------------------- other menus mode pages

            case ELeftSideMode.VOD:
                return new UicVodPage(cp.cp, cp.Imps);

            case ELeftSideMode.VODInfo:
                return new UicVodFilmInfoPage(cp.cp, cp.Imps);

                #endregion

                #region -------------------------------------- ChannelLists
            case ELeftSideMode.ChannelList_TvRadio:
                // A null `Imps` is tolerated: the flag is then false. For example, with `Imps`
                // null the list is created with false and a null third argument.
                return new ChannelListPageModel(cp, cp.Imps != null && cp.Imps.BoolParam, null);

            case ELeftSideMode.ChannelList_Undelete:
                // Uses the same null-tolerant flag rule as the TV/radio list above.
                return new ChannelListUndeleteDlgPanel(cp, cp.Imps != null && cp.Imps.BoolParam);

            case ELeftSideMode.ChannelSearching:
                return new ScannerPageModel(cp.cp, cp.Imps);
            #endregion

                #region --------------------------------------- Epg
            case ELeftSideMode.LeftMenuEpgList:
                return new LeftMenuEpgListDlgPanel(cp.cp);

            case ELeftSideMode.ChFormatInfo:
                return new ChannelFormatInfoDlgPanel(cp.cp);

            #endregion

            case ELeftSideMode.ChannelProperties:
                return CreateChannelOrFilePropertiesDialog(cp.cp, cp.Imps);

            case ELeftSideMode.NewVersionNotify: 
                return new NewVersionNotificatorDlgPanel(cp.cp, cp.Imps);

            case ELeftSideMode.AccessAuthentication: 
                return new AccessAuthenticationDlgPanel(cp.cp, cp.Imps);

            case ELeftSideMode.ChannelList_Properties: 
                return new ChannelListPropertiesDlgPanel(cp.cp, cp.Imps);

            case ELeftSideMode.ChannelList_RemoveChannelsFromBase: 
                return new RemoveChannelsFromBaseDlgPanel(cp.cp, cp.Imps);

            case ELeftSideMode.PresetupOnFirstStart:
                return new PresetupOnFirstStartDlgPanel(cp.cp, cp.Imps);

            case ELeftSideMode.DownloadInstaller: 
                // The installer panel is created with two empty strings for its last two
                // arguments.
                return new DownloadingInstallerDlgPanel(cp.cp, cp.Imps, "", "");

            case ELeftSideMode.OpenURL:
                return new PopupOpenURLDlgPanel(cp.cp, cp.Imps);

            case ELeftSideMode.Rename:
                return new RenameDlgPanel(cp.cp, cp.Imps);

            case ELeftSideMode.ParentControl:
                return new ParentControlDlgPanel(cp.cp, cp.Imps);

            case ELeftSideMode.AskPassword:
                return new PopupAskPasswordDlg(cp.cp, cp.Imps);

            // `Imps` must be non-null. When its `PopupOKEvent` is set, the popup variant is built;
            // otherwise the plain learn-key panel is used.
            case ELeftSideMode.LearnKey: 
                if (cp.Imps.PopupOKEvent != null)
                    return new PopupLearnKeyDlg2(cp.cp, cp.Imps);
                else
                    return new LearnKeyDlgPanel(cp.cp, cp.Imps);

            case ELeftSideMode.SchedulerTask: 
                {
                // When the billing check returns false, no panel is created and `Create` returns
                // null for this mode.
                bool bOk = TALSALIA.PlatformDepended.AppBilling.CheckAndShowLimitMessage();
                if (!bOk)
                    return null;

                return new SchedulerRecordTaskPropertiesDlgPanel(cp.cp, cp.Imps);
                }
            case ELeftSideMode.ReminderPropertiesTask:
                return new ReminderTaskPropertiesDlgPanel(cp.cp, cp.Imps);

            case ELeftSideMode.DoReminder: 
                return new DoReminderDlgPanel(cp.cp, cp.Imps);

            case ELeftSideMode.MessageBox:
                return new MessageBox(cp.cp, cp.Imps);

            case ELeftSideMode.SleepTimer:
                return new SleepTimerMessageBox(cp.cp, cp.Imps);

            case ELeftSideMode.PurchasesDlg:
                return new InAppBillingPurchasesDlgPanel(cp.cp, cp.Imps);

            case ELeftSideMode.DownloadSkin:
                return new DownloadingSkinsDlgPanel(cp.cp, cp.Imps);

            case ELeftSideMode.RecordingInfoDlg:
                return new RecordingInfoDlgPanel(cp.cp, cp.Imps);

            case ELeftSideMode.RecordingEditDlg:
                return new RecordingEditDlgPanel(cp.cp, cp.Imps);
            }

        // Reached for any mode without a case above, and it yields no panel.
        return null;
        }

    /// <summary>
    /// Three modes get a specialised meta panel, and only the message-box one receives the init
    /// params. Any other mode gets a plain base instance, so the result is never null.
    /// </summary>
    public static DlgPanelsMetaParams.BaseMetaDlgPanel CreateMetaDlgPanel(ELeftSideMode id, DlgPanelInitParams pip)
        {
        switch (id)
            {
            case ELeftSideMode.MessageBox: 
                return new UIC.PopupDialogs.DlgPanelsMetaParams.MessageBoxMetaDlgPanel(pip);

            case ELeftSideMode.RecordingEditDlg: 
                return new OtherDlgPanels.DlgPanelsMetaParams.RecordingEditDlgPanelMetaDlgPanel();

            case ELeftSideMode.RecordingInfoDlg: 
                return new Other.DlgPanelsMetaParams.PopupRecordingInfoMetaDlgPanel();
            }

        return new DlgPanelsMetaParams.BaseMetaDlgPanel();
        }

    /// <summary>
    /// Accepts three shapes of tag: a channel, a channel-type node, or a list whose first node is a
    /// channel. Only the first list element is checked. For example, a list starting with a
    /// non-channel node returns null even if later nodes are channels. A null tag fails every `is`
    /// test and returns null.
    /// </summary>
    static BaseTypes.Channel GetChannelIfPossible(object tag)
        {
        if (tag is BaseTypes.Channel ch)
            return ch;

        if (tag is ChList.Node n && n.Type == ChList.Node.EType.Channel)
            return n.Channel;

        if (tag is List<ChList.Node> lst && lst.Count > 0 && lst[0].Type == ChList.Node.EType.Channel)
            return lst[0].Channel;

        return null;
        }

    /// <summary>
    /// `ip` must be non-null because `ObjectParam` is read from it. Only a resolved channel whose
    /// tuner type is `LocalFiles` gets the local-file panel. An unresolved tag or any other tuner
    /// type gets the channel properties panel.
    /// </summary>
    public static BaseDlgPanel CreateChannelOrFilePropertiesDialog(BaseDlgPanel.ContextParams cp, DlgPanelInitParams ip)
        {
        BaseTypes.Channel ch = GetChannelIfPossible(ip.ObjectParam);
        if (ch == null || ch.m_TunerType != BaseTypes.ETunerType.LocalFiles)
            return new ChannelPropertiesDlgPanel(cp, ip);

        return new LocalFilePropertiesDlgPanel(cp, ip);
        }

    /// <summary>
    /// Returns true when the mode was handed to the platform popup dialog, and false when the
    /// caller should show the panel in-window instead. Any mode not listed returns false.
    /// </summary>
    public static bool CreatePopupDlgPanelIfNeed(ELeftSideMode m, DlgPanelInitParams pip, AppWindow wnd)
        {
        switch (m)
            {
            case (ELeftSideMode)792:
            case (ELeftSideMode)793:
            case ELeftSideMode.ChFormatInfo:
            case ELeftSideMode.NewVersionNotify:
            case ELeftSideMode.AccessAuthentication:
            case ELeftSideMode.DownloadInstaller:
            case ELeftSideMode.OpenURL:
            case ELeftSideMode.Rename:
            case ELeftSideMode.ParentControl:
            case ELeftSideMode.AskPassword:
            case ELeftSideMode.LearnKey:
            case ELeftSideMode.SchedulerTask:
            case ELeftSideMode.ReminderPropertiesTask:
            case ELeftSideMode.DoReminder:
            case ELeftSideMode.MessageBox:
            case ELeftSideMode.SleepTimer:
            case ELeftSideMode.PurchasesDlg:
            case ELeftSideMode.DownloadSkin:
            case ELeftSideMode.RecordingInfoDlg:
            case ELeftSideMode.RecordingEditDlg:
            case ELeftSideMode.AboutMe_Credits:
            case ELeftSideMode.MMTV_ChannelNumberPopup:

                // A portrait window at `Normal` size or smaller keeps the dialog in-window. For
                // example, a portrait window in `Normal` mode returns false here even for a
                // message box.
                if (wnd.DisplayState.SizeMode <= DisplayState.ESizeMode.Normal && wnd.DisplayState.IsPortrait )
                    return false;
                
                // A null argument is replaced locally so that the owner window can be set. The
                // caller's variable stays null because the parameter is passed by value.
                if (pip == null)
                    pip = new DlgPanelInitParams();
                // When the caller supplied `pip`, this assignment changes the caller's own object.
                pip.OwnerAppWindowForPpopup = wnd;

                PlatformDepended.API.PlatformDialogs.PopupBaseUIElementsDlg(m, pip);
                return true;
            }

        return false;
        }
    }

/// <summary>
/// The bundle holds only integers for the mode and menu mode. The full init params live in a static
/// field, shared by every caller and kept in memory rather than in the bundle.
/// </summary>
internal class SavedBundleParams
    {
    /// <summary>
    /// Each save overwrites this field, null included, and a restore reads it without clearing it.
    /// </summary>
    static DlgPanelInitParams _SavedInitPeram;

    public static void SaveInstanceState(MyBundle state, ELeftSideMode MenuPanelMode, DlgPanelInitParams p)
        {
        // The mode is stored as its integer value under the `MenuPanelMode` key and cast back on
        // restore.
        state.PutInt("MenuPanelMode", (int)MenuPanelMode);
        _SavedInitPeram = p;

        if (p != null)
            {
            // The menu mode is stored only when the panel mode is `Menu` and `p` is non-null.
            if (MenuPanelMode == ELeftSideMode.Menu)
                state.PutInt("MenuMode", (int)p.MenuMode);
            }
        }

    /// <summary>
    /// Reads the stored mode, using 772 when the key is missing. `imps` is replaced by the saved
    /// params only when a save left a non-null value; otherwise the caller's value is kept.
    /// </summary>
    public static ELeftSideMode RestoreInstanceState(MyBundle state, ref DlgPanelInitParams imps)
        {
        int m = state.GetInt("MenuPanelMode", 772);// ! MenuDlg.Options
        if (_SavedInitPeram != null)
            imps = _SavedInitPeram;

        // For this mode the menu mode is read from the bundle, defaulting to 1, and written into
        // `imps`, which must therefore be non-null at this point.
        if (m == 772 /*MenuDlg.Options*/)
            imps.MenuMode = (EMenuMode)state.GetInt("MenuMode", 1);

        // The integer is cast back without checking that it is a defined `ELeftSideMode` value.
        return (ELeftSideMode)m;
        }
    }
