/*
 * Classifies every app window into one of a fixed set of window classes and derives per-class
 * behaviour from that class: a text alias, a modal flag, a caption and which desktop buttons
 * appear. GetWindowClassID turns a requested left-side mode, right-side mode and dialog parameters
 * into a class. TryOpenInNewWindow uses that class to decide among three outcomes: show the
 * request in a separate child window, handle it in place, or refuse it so the caller shows it
 * normally. SetMenuCaption combines the per-class caption with a caller-supplied fallback. All
 * members are static and keep no state of their own; window lookup and creation go through
 * AppWindowsManager.
 */
using System.Text;

using NoPCL;

using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.RightSide;




namespace UIC.AppWindows
{
    public class MultiAppWindow
    {
        #region EWCID - enum of window classes

        /// <summary>
        /// enum of window classes
        /// </summary>
        public enum EWCID
        {
            /// <summary>
            /// Unknow is what GetWindowClassID returns when no class fits, and TryOpenInNewWindow
            /// refuses to open a window for it.
            /// </summary>
            Main, Guide, Teletext, Scheduler, Scanner, //5
            Options, TVSources, Update, ChProperties, TVSourceProperties, //10
            ChannelInfo, About, DownloadInstaller, OpenURL, Rename, //15
            ParentControl, AskPassword, LearnKey, SchedulerTask, ReminderPropertiesTask, //20
            DoReminder, MessageBox, SleepTimer, PurchasesDlg, DownloadSkin, //25
            RecordingInfoDlg, RecordingEditDlg, NewVersionNotify, Unknow //29
        }
        #endregion

        #region GetTextAlias

        /// <summary>
        /// invarianted text name of window
        /// </summary>
        public static string GetTextAlias(EWCID eID)
        {
            // Every class except Unknow has its own alias; Unknow and any value not listed fall
            // out of the switch to "unknow". For example Teletext gives "txt".
            switch (eID)
            {
                case EWCID.Main: return "main";
                case EWCID.Guide: return "guide";
                case EWCID.Teletext: return "txt";
                case EWCID.Scheduler: return "sched";
                case EWCID.Scanner: return "scan";
                case EWCID.TVSources: return "sources";
                case EWCID.Options: return "options";
                case EWCID.Update: return "update";
                case EWCID.ChProperties: return "chprop";
                case EWCID.TVSourceProperties: return "srcprop";
                case EWCID.ChannelInfo: return "chinfo";
                case EWCID.About: return "about";
                case EWCID.NewVersionNotify: return "newver";
                case EWCID.DownloadInstaller: return "dwn_inst";
                case EWCID.OpenURL: return "ourl";

                case EWCID.Rename: return "rename";
                case EWCID.ParentControl: return "pc";
                case EWCID.AskPassword: return "password";
                case EWCID.LearnKey: return "learnkey";
                case EWCID.SchedulerTask: return "sch_task";
                case EWCID.ReminderPropertiesTask: return "reminder_prom";
                case EWCID.DoReminder: return "reminder";
                case EWCID.MessageBox: return "msg";
                case EWCID.SleepTimer: return "sleep_timer";
                case EWCID.PurchasesDlg: return "purchase";
                case EWCID.DownloadSkin: return "dwn_skin";
                case EWCID.RecordingInfoDlg: return "rec_info";
                case EWCID.RecordingEditDlg: return "rec_edit";
            }
            return "unknow";
        }
        #endregion

        /// <summary>
        /// is window of this class modal
        /// </summary>
        public static bool IsModal(EWCID eID)
        {
            // Classes listed here make TryOpenInNewWindow create a modal child window; every other
            // class, including Guide, Teletext and Scheduler, is created non-modal.
            switch (eID)
            {
                case EWCID.Main:
                case EWCID.Scanner:
                case EWCID.TVSourceProperties:
                case EWCID.NewVersionNotify:
                case EWCID.Rename:
                case EWCID.ParentControl:
                case EWCID.AskPassword:
                case EWCID.LearnKey:
                case EWCID.SchedulerTask:
                case EWCID.ReminderPropertiesTask:
                case EWCID.DoReminder:
                case EWCID.MessageBox:
                case EWCID.SleepTimer:
                case EWCID.PurchasesDlg:
                    return true;
            }

            return false;
        }

        #region GetCaption

        /// <summary>
        /// caption by CWCID
        /// </summary>
        public static string GetCaption(EWCID eID)
        {
            // Only the classes listed with a lookup get a non-empty caption, and TVSources takes
            // its text from the current customization rather than the localization table. Main,
            // TVSourceProperties and every unlisted class give an empty string, which
            // SetMenuCaption treats as "use the caller's caption".
            switch (eID)
            {
                case EWCID.Main: return "";
                case EWCID.Guide: return TALSALIA.Loc.g.GetString("Guide");
                case EWCID.Teletext: return TALSALIA.Loc.g.GetString("Teletext");
                case EWCID.Scheduler: return TALSALIA.Loc.g.GetString("Scheduler");
                case EWCID.Scanner: return TALSALIA.Loc.g.GetString("Scanner_Caption");
                case EWCID.TVSources: return TALSALIA.Customization.Manager.Current.GetStringValue(TALSALIA.Customization.BaseCustom.EString.TvSources);
                case EWCID.Options: return TALSALIA.Loc.g.GetString("UI Options");
                case EWCID.ChProperties: return TALSALIA.Loc.g.GetString("Properties");
                case EWCID.Update: return TALSALIA.Loc.g.GetString("Updating");
                case EWCID.TVSourceProperties: return "";
                case EWCID.ChannelInfo: return TALSALIA.Loc.g.GetString("Information");
                case EWCID.About: return TALSALIA.Loc.g.GetString("AboutMe");
            }

            return "";
        }
        #endregion

        #region GetWindowClassID

        /// <summary>
        /// return windows class by context
        /// </summary>
        public static EWCID GetWindowClassID(AppWindow wnd, ELeftSideMode leftSideMode, ERightSideMode vmode,
            DlgPanelInitParams imps)
        {
            // Resolution runs in three stages and the first match wins. Left-side modes that stand
            // for a dedicated dialog are checked first, so ChannelProperties gives ChProperties
            // even when the right side shows an EPG list. Otherwise the right-side mode decides
            // for guide, teletext, scheduler and video or radio content. Only when that also gives
            // nothing do the remaining left-side modes decide. Example: left ChannelList_TvRadio
            // with right Video2 yields Main at the second stage, before the EPG-mode check is
            // reached.
            switch (leftSideMode)
            {
                case ELeftSideMode.ChannelProperties: return EWCID.ChProperties;
                case ELeftSideMode.UpdatingStatus: return EWCID.Update;
                case ELeftSideMode.ChannelSearching: return EWCID.Scanner;
                case ELeftSideMode.ChFormatInfo: return EWCID.ChannelInfo;
                case ELeftSideMode.AboutMe: return EWCID.About;
                case ELeftSideMode.AboutMe_Credits: return EWCID.About;
                case ELeftSideMode.OpenURL: return EWCID.OpenURL;

                case ELeftSideMode.AppRegistration: return EWCID.PurchasesDlg;
                case ELeftSideMode.SchedulerTask: return EWCID.SchedulerTask;
                case ELeftSideMode.ReminderPropertiesTask: return EWCID.ReminderPropertiesTask;
                case ELeftSideMode.DoReminder: return EWCID.DoReminder;
                case ELeftSideMode.DownloadSkin: return EWCID.DownloadSkin;
                case ELeftSideMode.RecordingInfoDlg: return EWCID.RecordingInfoDlg;
                case ELeftSideMode.RecordingEditDlg: return EWCID.RecordingEditDlg;
                case ELeftSideMode.NewVersionNotify: return EWCID.NewVersionNotify;

                default:
                    switch (vmode)
                    {
                        case ERightSideMode.EPG_GridNormal:
                        case ERightSideMode.EPG_GridTV:
                        case ERightSideMode.EPG_List:
                            return EWCID.Guide;
                        case ERightSideMode.Teletext: return EWCID.Teletext;
                        case ERightSideMode.Scheduler: return EWCID.Scheduler;

                        case ERightSideMode.Video2:
                        case ERightSideMode.RadioOnRight:
                        case ERightSideMode.RadioOnTop2:
                            return EWCID.Main;
                    }

                    switch (leftSideMode)
                    {
                        case ELeftSideMode.ChannelList_TvRadio:
                            // wnd is consulted only here: a channel list shown in EPG mode counts
                            // as the Guide class.
                            if (wnd.ChannelListState.bEpgMode)
                                return EWCID.Guide;
                            goto default;
                        case ELeftSideMode.Menu:
                            // Only the options root of the menu is its own class; when imps is
                            // null a menu falls through to Unknow.
                            if (imps != null && imps.MenuMode == EMenuMode.OptionsRoot)
                                return EWCID.Options;
                            goto default;
                        case ELeftSideMode.TvSources:
                            return EWCID.TVSources;

                        // All source property and setup panels map to the single
                        // TVSourceProperties class.
                        case ELeftSideMode.IPTV_Properties:
                        case ELeftSideMode.IPTV_GenUrl:
                        case ELeftSideMode.IPTV_PelroFen:
                        case ELeftSideMode.IPTV_VodList:
                        case ELeftSideMode.IPTV_VodFilesFolder:
                        case ELeftSideMode.IPTV_IptvOrg:
                        case ELeftSideMode.LocalFolderProperties:
                        case ELeftSideMode.DVB_OverIP:
                        case ELeftSideMode.M3U_Template:
                        case ELeftSideMode.OTTProperties:

                        case ELeftSideMode.LnbProperties:
                        case ELeftSideMode.DVBTunerProperties:
                            return EWCID.TVSourceProperties;

                        case ELeftSideMode.PositionerProperties:
                            return EWCID.TVSourceProperties;

                        default:
                            return EWCID.Unknow;
                    }
            }
        }
        #endregion

        #region Desktop functions

        /// <summary>
        /// PC needed button
        /// </summary>
        public static bool IsNeedBackButton(EWCID eWCID)
        {
            // The desktop helpers below are pure per-class lookups: Guide alone gets a back
            // button, Main alone a lock button, and both Guide and Main get record and update
            // buttons.
            return eWCID == EWCID.Guide;
        }

        /// <summary>
        /// PC needed button
        /// </summary>
        public static bool IsLockButton(EWCID eWCID)
        {
            return eWCID == EWCID.Main;
        }

        /// <summary>
        /// PC needed button
        /// </summary>
        public static bool IsRecordAndUpdateButtons(EWCID eWCID)
        {
            return eWCID == EWCID.Guide || eWCID == EWCID.Main;
        }

        /// <summary>
        /// No class gets a menu; the parameter is not consulted.
        /// </summary>
        public static bool IsNeedMenu(EWCID eWCID)
        {
            return false;
        }

        public static bool IsForceAppWindowHeader(EWCID eWCID)
        {
            // Every window other than Main is forced to show the app window header.
            return eWCID != EWCID.Main;
        }

        public static bool IsNeedMaximizationButton(EWCID eWCID)
        {
            // Only these five classes, which hold large content views, offer a maximize button.
            return eWCID == EWCID.Main || eWCID == EWCID.TVSources || eWCID == EWCID.Guide ||
                eWCID == EWCID.Teletext || eWCID == EWCID.Scheduler;
        }
        #endregion

        #region TryOpenInNewWindow

        /// <summary>
        /// Says whether the main window's right side is already occupied by content, so that a
        /// guide, scheduler or source list should go to its own window instead of replacing it.
        /// Update and ChProperties count as busy regardless of the right side.
        /// </summary>
        static bool IsWindowBusy(ERightSideMode right, EWCID newWCID)
        {
            if (newWCID == EWCID.Update || newWCID == EWCID.ChProperties)
                return true;

            return right == ERightSideMode.RadioOnRight ||
                right == ERightSideMode.RadioOnTop2 ||
                right == ERightSideMode.Video2 ||
                right == ERightSideMode.Teletext ||
                right == ERightSideMode.Scheduler ||
                right == ERightSideMode.ChannelsRelations ||
                right == ERightSideMode.VOD_Info ||
                right == ERightSideMode.EPG_GridNormal ||
                right == ERightSideMode.EPG_GridTV ||
                right == ERightSideMode.EPG_List;
        }

        /// <summary>
        /// try open leftSideMode and vmode in new Window2
        /// </summary>
        public static bool TryOpenInNewWindow(AppWindow from, ELeftSideMode leftSideMode, ERightSideMode vmode, DlgPanelInitParams imps)
        {
            // Separate windows are opened only on the WinUI 3 Windows platform; elsewhere false
            // tells the caller to show the request in the current window.
            if (TALSALIA.Customization.GlobalCPC.CpcPlatform != TALSALIA.Customization.ECpcPlatform.Windows_WinUI3)
                return false;

            // Requires either the multi-window option or all-screen mode on the main window.
            if (!Options.bMultiWindow && !AppWindowsManager.MainWindow.DisplayState.bAllScreenMode)
                return false;

            var nwcid = GetWindowClassID(from, leftSideMode, vmode, imps);
            // Guide, Scheduler and TVSources get their own window only when the main window's
            // right side is busy. When the main display state forces all-screen on small screens,
            // the busy check is skipped and they open separately anyway.
            switch (nwcid)
            {
                case EWCID.Guide:
                case EWCID.Scheduler:
                case EWCID.TVSources:
                    var wMain = AppWindowsManager.MainWindow;
                    if (wMain == null || wMain.DisplayState == null || !wMain.DisplayState.bForceAllScreenOnSmallScreen) // for Guide on TV
                        if (!IsWindowBusy(wMain.RightSideManager.RightSideMode, nwcid))
                            return false;
                    break;
            }

            if (nwcid == EWCID.Unknow)
                return false;

            // Looks up an existing window of the target class so that repeated requests reuse it.
            var w = AppWindowsManager._m.FindWindow(nwcid);

            // The request came from the window that already owns this class. For a non-Main,
            // non-menu request the mode is applied in place, only when the left side actually
            // changes, and the window is activated. Main and menu requests return false so the
            // caller handles them itself.
            if (w == from)
            {
                if (nwcid != EWCID.Main && leftSideMode != ELeftSideMode.Menu)
                {
                    if (w.LeftSideManager.LeftSideMode != leftSideMode)
                    {
                        if (vmode == ERightSideMode.NoChange)
                            vmode = ERightSideMode.NoneNone;

                        w.intApplyMode(leftSideMode, vmode, imps);
                    }
                    w.PlatformDependedWindowApi.IAppMainWindow_ActiveWindow();

                    return true;
                }
                else
                    return false;
            }

            if (w == null)
            {
                // A new child window is created, modal as IsModal decides; a null result refuses
                // the request.
                w = AppWindowsManager._m.CreateChildAppWindow(nwcid, IsModal(nwcid));
                if (w == null)
                    return false;

                // Closing the popup's owner also closes this child window; the handler captures w,
                // so it targets the window created here.
                imps.PopupDoCloseOnwer2 += () => AppWindowsManager._m.CloseChildAppWindow2(w);
            }
            else
                AppWindowsManager._m.ActiveWindow(w);

            // support multiple adding of app2 for Teletext
            if (vmode == ERightSideMode.NoChange) 
                vmode = ERightSideMode.NoneNone; 

            w.IUIMainApi_SwitchMode(leftSideMode, vmode, imps);
            // Once another window has taken over the request, the main window leaves channel-list
            // EPG mode, so its channel list no longer classifies as Guide.
            if (nwcid != EWCID.Main)
                AppWindowsManager.MainWindow.ChannelListState.SetEpgMode(false);

            return true;
        }
        #endregion

        public static void SetMenuCaption(AppWindow w, string caption)
        {
            // The class caption takes priority; the passed caption is used only when the class has
            // none, as for Main or Rename.
            string c = MultiAppWindow.GetCaption(w.WindowClassID);
            if (c == "")
                c = caption;

            w.PlatformDependedWindowApi.IAppMainWindow_SetAppCaption(null, c);
        }
    }
}
