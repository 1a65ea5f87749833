/*
 * Holds one application window's panel managers and routes three kinds of input through them: mode
 * switches, Back presses and key events. A mode request enters through IUIMainApi_SwitchMode,
 * which can be cancelled by SwitchModeHook or diverted to another window or a popup. Otherwise
 * FixNewMode turns it into a concrete left/right pair, and intApplyMode applies that pair to
 * LeftSideManager and RightSideManager and records it in MenuHistory. IUIMainApi_Back tries a
 * fixed chain of handlers and stops at the first one that consumes the press. DispatchKeyEvent and
 * FinalDispatchNotProcessedKeyEvent do the same for keys. The constructor leaves LeftSideManager,
 * RightSideManager, PanelsLayout and DispatchKeyEventBack unset, and several of these paths
 * dereference them without null checks, so they must be assigned before modes are switched or keys
 * are dispatched.
 */
using System;
using UIC.ChannelList.AppWindowChannelListStates;
using UIC.ChannelList.Search;
using UIC.DialogPanels;
using UIC.Helpers;
using UIC.LeftSide;
using UIC.UIElementModels.TopButtons;

namespace UIC.AppWindows
{
    /// <summary>
    /// Base window class. Several virtual members have empty bodies or return null (OnActive,
    /// AsyncCloseWindow, ApplySkinAndTheme, AfterRotate, CreateChRightDescriptionPanel,
    /// CreatePlaybackPanel, BackgroudManager_OnChangeMode, CustomKeyDispatch), so a derived class
    /// supplies the platform-specific behaviour.
    /// </summary>
    public class AppWindow
    {
        /// <summary>
        /// Created first in the constructor, because later members read from it. Its
        /// OnChangeOrientation event is wired to OnRotate.
        /// </summary>
        public DisplayState DisplayState;
        /// <summary>
        /// Not created here. OnReset, OnClose, IUIMainApi_GetMenuMode and OnRotate check it for
        /// null, but FixNewMode, intApplyMode and the Back and key paths use it directly.
        /// </summary>
        public LeftSideManager LeftSideManager;
        public LeftSide.AutoHideLeftSide AutoHideLeftSide;
        /// <summary>
        /// Not created here either. IUIMainApi_Back returns early while it is null, but mode
        /// switching and DispatchKeyEvent dereference it unchecked.
        /// </summary>
        public RightSide.RightSideManager RightSideManager;
        /// <summary>
        /// DispatchKeyEvent returns false while this is null. OnResize and OnResume skip relayout
        /// in that case, but intApplyMode requires it.
        /// </summary>
        public PanelsLayoutManager PanelsLayout;
        /// <summary>
        /// Target of IUIMainApi_SetMenuCaption. Captions are dropped while it is null.
        /// </summary>
        public Layouts.ToolBarLayoutBase LeftMenuPanelCaptionModel;
        public RightSide.ChRightDescriptionPanelManager ChRightDescriptionPanelManager;
        /// <summary>
        /// Optional on-screen display. Every use in this class is null-checked, so a window without
        /// one simply skips OSD handling.
        /// </summary>
        public OSD.OSDManager OSD;
        public ChannelList.Search.AppWindowSearchManager AppWindowSearchManager;
        public MenuHistory MenuHistory;
        public ChannelList.AppWindowChannelListStates.EditModeManager EditModeManager;
        public Managers.VideoTapMode VideoTapMode;
        public Managers.MouseManager MouseManager;
        public UIC.ChannelList.Search.SearchTextPanelController CurrentSearchPanel;

        /// <summary>
        /// Public backing field of BackButton. DispatchKeyEvent first tries to move focus here when
        /// arrow keys arrive and nothing is focused.
        /// </summary>
        public UIElementModels.TopButtons.IBackButton _BackButton;
        public UIElementModels.TopButtons.IBackButton BackButton
        {
            get => _BackButton;
            set => _BackButton = value;
        }

        public NoPCL.SimpleEventHandler OnSkinChange;
        /// <summary>
        /// Raised only through RaiseChangedVideoMode.
        /// </summary>
        public NoPCL.SimpleEventHandler ChangedVideoMode;


        public delegate void ModeSwitchedHandler(LeftSide.ELeftSideMode lm, RightSide.ERightSideMode vm);

        /// <summary>
        /// Invoked by intApplyMode only when one of the managers reports a change. The arguments
        /// are the modes read back from the managers afterwards, not the requested ones.
        /// </summary>
        public ModeSwitchedHandler ModeSwitched;
        /// <summary>
        /// A subscriber returning true cancels the whole switch in IUIMainApi_SwitchMode, or the
        /// whole Back in IUIMainApi_Back. Because the modes are passed by ref, a subscriber can
        /// also rewrite the request before it continues. With several subscribers, only the last
        /// one's return value is seen, as for any multicast delegate.
        /// </summary>
        public event SwitchModeHookHandler SwitchModeHook;
        public delegate bool SwitchModeHookHandler(ref LeftSide.ELeftSideMode leftSideMode, ref RightSide.ERightSideMode vmode, DlgPanelInitParams imps);

        /// <summary>
        /// Notified for every simple command except Resize, before either manager sees it. It has
        /// no return value, so it cannot stop the command.
        /// </summary>
        public event VideoPanelCommandHookHandler VideoPanelCommandHook;

        public delegate void VideoPanelCommandHookHandler(EUICSimpleCommands cmd);

        /// <summary>
        /// Callbacks through which the key and Back dispatchers ask the platform UI about focus,
        /// popups and text input.
        /// </summary>
        public interface IDispatchKeyEventBack
        {
            bool DispatchKeyEvent_IsAnyPopupDialog(bool onlyIfTextBox);
            bool DispatchKeyEvent_IsTextInFocus();
            bool DispatchKeyEvent_NotFocused();
            bool DispatchKeyEvent_TryCloseTopDialog();
            bool FocusSearch(bool toLeft);
            bool MyKeyProcessor2(UICKeyEventArgs args);
        }


        /// <summary>
        /// The setter is protected, so a derived class has to assign it. DispatchKeyEvent,
        /// IUIMainApi_Back and IsFullScreenVideo call it without a null check.
        /// </summary>
        public IDispatchKeyEventBack DispatchKeyEventBack { get; protected set; }

        /// <summary>
        /// The main window owns its state. Every other window builds one from the main window's
        /// state (see the constructor).
        /// </summary>
        public ChannelList.AppWindowChannelListStates.ChannelListState ChannelListState;

        internal void RaiseChangedVideoMode()
        {
            if (ChangedVideoMode != null)
            {
                ChangedVideoMode();
            }
        }

        /// <summary>
        /// Lets hook subscribers react to a left mode, paired with a right mode of NoneNone. Their
        /// return value and any rewrite of the ref arguments are discarded.
        /// </summary>
        internal void DoSwitchModeHook(ELeftSideMode m)
        {
            var vm = RightSide.ERightSideMode.NoneNone;
            if (SwitchModeHook != null)
            {
                SwitchModeHook(ref m, ref vm, new DlgPanelInitParams());
            }
        }

        /// <summary>
        /// Set once in the constructor. Main versus other windows decides channel-list state
        /// sharing, whether NoneExt2 is allowed (FixNewMode), and whether closing exits the
        /// application or just this window.
        /// </summary>
        public MultiAppWindow.EWCID WindowClassID { get; private set; }

        // created at start, class depends from API implementation
        public PlatformDepended.IAppMainWindow PlatformDependedWindowApi = new PlatformDepended.IAppMainWindow();

        /// <summary>
        /// These defaults can be replaced after construction. OnClose calls
        /// TopMainMenuApi.OnDestroy unconditionally, so TopMainMenuApi must stay non-null.
        /// </summary>
        public PlatformDepended.IMouse PlatformDependedMouseApi = new PlatformDepended.IMouse();
        public PlatformDepended.ITopMainMenu TopMainMenuApi = new PlatformDepended.NoTopMainMenu();
        public PlatformDepended.IAppWindowHeader AppWindowHeaderApi = new PlatformDepended.NoAppWindowHeader();



        /// <summary>
        /// Order matters here. EditModeManager must exist before ChannelListState because it is
        /// passed into it. A non-main window reads AppWindowsManager.MainWindow.ChannelListState,
        /// so the main window must be constructed first. The helpers receive this while the
        /// managers are still unset, and OnRotate is subscribed last and guards against a null
        /// LeftSideManager.
        /// </summary>
        public AppWindow(MultiAppWindow.EWCID id)
        {
            WindowClassID = id;
            DisplayState = new DisplayState(this);
            EditModeManager = new ChannelList.AppWindowChannelListStates.EditModeManager(this);
            ChannelListState = (id == MultiAppWindow.EWCID.Main) ?
                new ChannelList.AppWindowChannelListStates.ChannelListState(EditModeManager) :
                new ChannelList.AppWindowChannelListStates.ChannelListState(AppWindowsManager.MainWindow.ChannelListState, EditModeManager);
            MenuHistory = new MenuHistory(this);
            AutoHideLeftSide = new LeftSide.AutoHideLeftSide(this);
            ChRightDescriptionPanelManager = new RightSide.ChRightDescriptionPanelManager(this);
            VideoTapMode = new Managers.VideoTapMode(this);
            AppWindowSearchManager = new AppWindowSearchManager(this);

            MouseManager = new Managers.MouseManager(this);
            DisplayState.OnChangeOrientation += OnRotate;
        }


        public virtual void OnActive()
        {
        }

        /// <summary>
        /// Screen size is stored in DisplayState before the layout recalculates, so the layout sees
        /// the new dimensions.
        /// </summary>
        public virtual void OnResize(double width, double height)
        {
            DisplayState.UpdateScreenSize(width, height);
            if (PanelsLayout != null)
            {
                PanelsLayout.OnMainScreenResize();
            }
        }

        /// <summary>
        /// The right side is reset before the left side. Either manager is skipped if unset.
        /// </summary>
        public void OnReset()             // reset and go to default mode
        {
            if (RightSideManager != null)
            {
                RightSideManager.OnReset();
            }
            if (LeftSideManager != null)
            {
                LeftSideManager.OnReset();
            }
        }

        public void OnSuspend()
        {
            if (RightSideManager != null)
            {
                RightSideManager.OnSuspend();
            }
        }

        /// <summary>
        /// Resume order: restart auto-hide, resume the right side and the OSD, relayout, then
        /// re-run the background hook with the current right mode so a derived class can restore
        /// it. Last comes the shared indicator manager.
        /// </summary>
        public void OnResume()
        {
            AutoHideLeftSide.Start();
            if (RightSideManager != null)
            {
                RightSideManager.OnResume();
            }
            if (OSD != null)
            {
                OSD.OnResume();
            }
            if (PanelsLayout != null)
            {
                PanelsLayout.OnMainScreenResize();
            }
            if (RightSideManager != null)
            {
                BackgroudManager_OnChangeMode(RightSideManager.RightSideMode);
            }
            UIC.UIElementModels.TopButtons.UpdateIndManager._m.OnResume();
        }

        /// <summary>
        /// Counterpart of OnResume. It does not touch the right side or the layout.
        /// </summary>
        public void OnPause()
        {
            AutoHideLeftSide.Stop();
            if (OSD != null)
            {
                OSD.OnAppPause();
            }
            UIC.UIElementModels.TopButtons.UpdateIndManager._m.OnPause();
        }

        /// <summary>
        /// The right-side teardown brackets the left side's: OnBeforeDestroy2 runs before
        /// LeftSideManager.OnDestroy and OnAfterDestroy runs after it.
        /// </summary>
        public virtual void OnClose()
        {
            TopMainMenuApi.OnDestroy();
            if (RightSideManager != null)
            {
                RightSideManager.OnBeforeDestroy2();
            }
            if (LeftSideManager != null)
            {
                LeftSideManager.OnDestroy();
            }
            if (RightSideManager != null)
            {
                RightSideManager.OnAfterDestroy();
            }
        }

        public virtual void AsyncCloseWindow()
        {
        }

        public virtual void ApplySkinAndTheme()
        {
        }

        public virtual void AfterRotate(double width, double height)
        {
        }


        public virtual RightSide.ChRightDescriptionPanelBase CreateChRightDescriptionPanel()
        {
            return null;
        }

        public virtual MultiChannel.ProgTVMultiChannelManager.IPlaybackPanelBase CreatePlaybackPanel(bool isRadio)
        {
            return null;
        }

        /// <summary>
        /// A null or empty caption is ignored, so this method cannot clear an existing caption.
        /// </summary>
        public void IUIMainApi_SetMenuCaption(string s, Layouts.ToolBarLayoutCaptionModelController.ECaptionSource src)
        {
            if (!string.IsNullOrEmpty(s))
            {
                if (LeftMenuPanelCaptionModel != null)
                {
                    LeftMenuPanelCaptionModel.SetCaption(s, src);
                }
            }
        }

        /// <summary>
        /// When no menu mode is forced, the right side is asked first, and the left side only if
        /// the right side returns false. Both fill r. If a menu mode results, a keyboard request
        /// opens it as the left-side Menu panel and keeps the right side (NoChange). A pointer
        /// request instead builds the menu with CreateMenus3 and shows it as a platform context
        /// menu anchored to the event's view and button size.
        /// </summary>
        public void IUIMainApi_DoContextMenu(MenuEventParams menuEventParams, LeftSide.EMenuMode forceMenuMode = LeftSide.EMenuMode.None)
        {
            var r = new LeftSide.MenuListResult(forceMenuMode);

            if (forceMenuMode == LeftSide.EMenuMode.None)
            {
                if (RightSideManager.OnMenuButton(menuEventParams, ref r))
                {
                }
                else
                {
                    LeftSideManager.OnMenuButton(menuEventParams, ref r);
                }
            }

            if (r.MenuMode != LeftSide.EMenuMode.None)
            {
                if (menuEventParams.IsKeyboard)
                {
                    IUIMainApi_SwitchMode(LeftSide.ELeftSideMode.Menu, RightSide.ERightSideMode.NoChange, new DlgPanelInitParams(r.MenuMode) { ObjectParam = r.SetChannelParams, BoolParam = r.IsBindKey });
                }
                else
                {
                    int fid;
                    var ml = MenuModels.MenuModelsFactory.CreateMenus3(this, r.MenuMode, new DlgPanelInitParams(r.MenuMode) { ObjectParam = r.SetChannelParams, BoolParam = r.IsBindKey }, out fid, true);
                    var buttonSizeInPixels = menuEventParams.ButtonSize;
                    UIC.PlatformDepended.API.Menus.ShowContextMenu(ml, this, BaseEngine.GraphID.Current(), menuEventParams.View, null, 0, buttonSizeInPixels);
                }
            }
        }

        public virtual void BackgroudManager_OnChangeMode(RightSide.ERightSideMode mode)
        {
        }


        /// <summary>
        /// Turns a requested pair, which may hold NoChange or meta values such as NoneExtOrRadio,
        /// into the pair that is actually applied. The steps run in a fixed order and later ones
        /// see earlier results. For example, (TeletextMenu, NoChange): NoChange first becomes the
        /// current right mode, then the switch forces Teletext. The method may also replace imps.
        /// </summary>
        protected virtual void FixNewMode(ref LeftSide.ELeftSideMode LeftSideMode, ref RightSide.ERightSideMode vmode, ref DlgPanelInitParams imps)
        {
            // A left NoChange takes the left manager's current mode.
            if (LeftSideMode == LeftSide.ELeftSideMode.NoChange)
            {
                LeftSideMode = LeftSideManager.LeftSideMode;
            }

            // A right NoChange resolves to the right manager's current mode.
            vmode = vmode == RightSide.ERightSideMode.NoChange ? RightSideManager.RightSideMode : vmode;

            if (vmode == RightSide.ERightSideMode.NoChange)
            {
                if (RightSide.RightSideMode.IsEpgPanel(RightSideManager.RightSideMode) && LeftSideMode != LeftSide.ELeftSideMode.ChannelList_TvRadio && LeftSideMode != LeftSide.ELeftSideMode.Menu)
                {
                    vmode = RightSide.ERightSideMode.NoneExt2;
                }
                else if (RightSideManager.RightSideMode == RightSide.ERightSideMode.Scheduler && LeftSideMode != LeftSide.ELeftSideMode.TeletextMenu && LeftSideMode != LeftSide.ELeftSideMode.SchedulerCommandsMenu && LeftSideMode != LeftSide.ELeftSideMode.ChannelsRelationsCommandMenu)
                {
                    vmode = RightSide.ERightSideMode.NoneExt2;
                }
                else
                {
                    vmode = RightSideManager.RightSideMode;
                }
            }

            // force change mode to Picture In Picture mode
            if (PlatformDepended.API.OsPictureInPicture != null && PlatformDepended.API.OsPictureInPicture.IsPipMode())
            {
                // While the OS is in picture-in-picture, only Video2 or SmallestInfoForAndroidPiP
                // survive on the right, and the left panel is always removed.
                if (vmode != RightSide.ERightSideMode.Video2 && vmode != RightSide.ERightSideMode.SmallestInfoForAndroidPiP)
                {
                    vmode = RightSide.ERightSideMode.SmallestInfoForAndroidPiP;
                }
                LeftSideMode = LeftSide.ELeftSideMode.None;
            }





            // Command menus dictate their own right panel whatever was requested, e.g.
            // SchedulerCommandsMenu always pairs with Scheduler.
            switch (LeftSideMode)
            {
                case LeftSide.ELeftSideMode.TeletextMenu:
                    vmode = RightSide.ERightSideMode.Teletext;
                    break;
                case LeftSide.ELeftSideMode.SchedulerCommandsMenu:
                    vmode = RightSide.ERightSideMode.Scheduler;
                    break;
                case LeftSide.ELeftSideMode.ChannelsRelationsCommandMenu:
                    vmode = RightSide.ERightSideMode.ChannelsRelations;
                    break;

                case LeftSide.ELeftSideMode.Menu:
                    if (RightSideManager.RightSideMode == RightSide.ERightSideMode.NoneNone && vmode == RightSide.ERightSideMode.NoChange)
                    {
                        vmode = RightSide.ERightSideMode.NoneExt2;
                    }
                    break;
            }


            // Unless the right side currently shows RadioOnRight or RadioOnTop2, the meta value
            // becomes NoneExt2. Otherwise NoneExtOrRadio is passed on unchanged.
            if (vmode == RightSide.ERightSideMode.NoneExtOrRadio)
            {
                if (RightSideManager.RightSideMode != RightSide.ERightSideMode.RadioOnRight && RightSideManager.RightSideMode != RightSide.ERightSideMode.RadioOnTop2)
                {
                    vmode = RightSide.ERightSideMode.NoneExt2;
                }
            }


            // In mobile portrait, radio and video are not shown without a left panel. A request
            // with left None reuses the currently open left panel and its parameters. If nothing
            // is open (None or NoChange), it falls back to the TV/radio channel list.
            if (DisplayState.IsMobilePortraitMode)
            {
                if (vmode == RightSide.ERightSideMode.RadioOnTop2 || vmode == RightSide.ERightSideMode.RadioOnRight || vmode == RightSide.ERightSideMode.Video2)
                {
                    if (LeftSideMode == LeftSide.ELeftSideMode.None)
                    {
                        if(LeftSideManager.LeftSideMode != LeftSide.ELeftSideMode.None && LeftSideManager.LeftSideMode != LeftSide.ELeftSideMode.NoChange)
                        {
                            LeftSideMode = LeftSideManager.LeftSideMode;
                            imps = LeftSideManager.CurrentMenuPanelParam;
                        }
                        else
                        {
                            LeftSideMode = LeftSide.ELeftSideMode.ChannelList_TvRadio;
                        }
                    }
                }
            }

            // An empty right side with no left panel asks the playback detector which video panel
            // mode fits the current playback.
            if (vmode == RightSide.ERightSideMode.NoneNone || vmode == RightSide.ERightSideMode.NoneExt2)
            {
                if (LeftSideMode == LeftSide.ELeftSideMode.None)
                {
                    vmode = MultiChannel.PlaybackChannelTypeDetector.GetPlaybackVideoPanelModeOrNone();
                }
            }
            else if (vmode == RightSide.ERightSideMode.RightOptions && UIC.LeftSide.LeftSideMode.IsOptionsOrMenu(LeftSideMode) == false)
            {
                vmode = MultiChannel.PlaybackChannelTypeDetector.GetPlaybackVideoPanelModeOrNone();
            }


            // Radio modes are mapped to the orientation's layout: RadioOnBottom2 in portrait,
            // RadioOnLeft otherwise. A left None becomes the channel list so radio is never shown
            // alone.
            if (vmode == RightSide.ERightSideMode.RadioOnTop2 || vmode == RightSide.ERightSideMode.RadioOnRight)
            {
                vmode = DisplayState.IsPortrait ? RightSide.ERightSideMode.RadioOnBottom2 : RightSide.ERightSideMode.RadioOnLeft;
                if (LeftSideMode == LeftSide.ELeftSideMode.None)
                {
                    LeftSideMode = LeftSide.ELeftSideMode.ChannelList_TvRadio;
                }
            }

            // The grid EPG takes the whole window unless a Menu is open beside it.
            if (vmode == RightSide.ERightSideMode.EPG_GridNormal || vmode == RightSide.ERightSideMode.EPG_GridTV)
            {
                if (LeftSideMode != LeftSide.ELeftSideMode.Menu)
                {
                    LeftSideMode = LeftSide.ELeftSideMode.None;
                }
            }

            // Only the main window keeps NoneExt2; any other window downgrades it to NoneNone.
            if (vmode == RightSide.ERightSideMode.NoneExt2 && WindowClassID != MultiAppWindow.EWCID.Main)
            {
                vmode = RightSide.ERightSideMode.NoneNone;
            }

            // Last guard: an empty right side with no left panel would show nothing, so the main
            // menu is opened and imps replaced with MainMenu parameters.
            if (vmode == RightSide.ERightSideMode.NoneExt2 || vmode == RightSide.ERightSideMode.NoneNone)
            {
                if (LeftSideMode == LeftSide.ELeftSideMode.None)
                {
                    LeftSideMode = LeftSide.ELeftSideMode.Menu;
                    imps = new DlgPanelInitParams(LeftSide.EMenuMode.MainMenu);
                }

            }

        }

        /// <summary>
        /// Applies a request that has passed the hook and redirect checks in IUIMainApi_SwitchMode.
        /// FixNewMode runs first, and everything after it uses the normalized pair. Any layout
        /// resize in progress is ended before panels change.
        /// </summary>
        internal void intApplyMode(LeftSide.ELeftSideMode leftSideMode, RightSide.ERightSideMode rightSideMode, DlgPanelInitParams imps)
        {
            bool bChanged = false;

            FixNewMode(ref leftSideMode, ref rightSideMode, ref imps);

            if (PanelsLayout.bIsResizeMode)
            {
                PanelsLayout.OnEndResize();
            }

            // The channel list's EPG flag is updated for every concrete right mode. NoneExt2 and
            // NoChange leave it as it was.
            switch (rightSideMode)
            {
                case RightSide.ERightSideMode.NoneExt2:
                case RightSide.ERightSideMode.NoChange:
                    break;
                default:
                    ChannelListState.SetEpgMode(RightSide.RightSideMode.IsEpgPanel(rightSideMode));
                    break;
            }


            if (Tools.Log.bEnabledLogs)
            {
                TALSALIA.UILog.Log(String.Format("Result switch mode to {0}/{1}", leftSideMode.ToString(), rightSideMode.ToString()));
            }


            // Layout calculation stays stopped while both managers change. It is resumed below,
            // and the final right mode is passed to the layout afterwards.
            PanelsLayout.StopLayoutCalculation();

            // Leaving the channel list ends a visible search. The one exception is when the right
            // side both is and stays EPG_List.
            if (LeftSide.LeftSideMode.IsChannelList(leftSideMode) == false && AppWindowSearchManager.IsSearchModeVisible() == true)
            {
                if (rightSideMode != RightSide.ERightSideMode.EPG_List || RightSideManager.RightSideMode != RightSide.ERightSideMode.EPG_List)
                {
                    AppWindowSearchManager.StopSearch();
                }
            }



            EditModeManager.OnLeftSidePanelChanged(leftSideMode);

            UpdateOrientationIfNeed(leftSideMode, rightSideMode);


            // The coming right mode is stored before SetMode2 so the left side can read it while
            // it switches. The boolean argument is true only when Video2 is both current and
            // requested.
            LeftSideManager.FutureVideoModeInSetMenuMode = rightSideMode;
            bChanged = LeftSideManager.SetMode2(leftSideMode, imps, ((rightSideMode == RightSide.ERightSideMode.Video2) && RightSideManager.RightSideMode == RightSide.ERightSideMode.Video2), rightSideMode);

            // The right manager is called only for a real change. The background hook then gets
            // the mode the manager actually ended up in.
            if (rightSideMode != RightSideManager.RightSideMode)
            {
                bChanged |= RightSideManager.SetMode(rightSideMode, imps);

                BackgroudManager_OnChangeMode(RightSideManager.RightSideMode);
            }

            // History is pushed on every applied switch, even when neither manager reported a
            // change.
            MenuHistory.PushCurrentSate(leftSideMode, rightSideMode, imps);

            if (bChanged && ModeSwitched != null)
            {
                ModeSwitched(LeftSideManager.LeftSideMode, RightSideManager.RightSideMode);
            }

            PanelsLayout.ResumeLayoutCalculation();
            PanelsLayout.AfterMainActivitySetModeAndRecalculationLayout(RightSideManager.RightSideMode);

            // With Options.RightMenuMode set, EPG panels, Scheduler and ChannelsRelations turn off
            // the channel list's bEnableLeftEqBackMode. Every other case turns it back on.
            bool bNoChListEq = Options.RightMenuMode && (RightSide.RightSideMode.IsEpgPanel(RightSideManager.RightSideMode) || RightSideManager.RightSideMode == RightSide.ERightSideMode.Scheduler || RightSideManager.RightSideMode == RightSide.ERightSideMode.ChannelsRelations);

            ChannelListState.bEnableLeftEqBackMode = !bNoChListEq;

            // The playback tooltip event fires whenever the result is full video or has no left
            // panel.
            if (rightSideMode == RightSide.ERightSideMode.Video2 || (LeftSide.LeftSideMode.IsNone(leftSideMode)))
            {
                TALSALIA.UI.TooltipsManager._m.OnEvent(
                    this,
                    TALSALIA.UI.TooltipsManager.EID.Playback,
                    null);
            }
        }

        /// <summary>
        /// Public entry for mode changes. Null imps become fresh parameters so nothing downstream
        /// receives null. A true result from SwitchModeHook ends the request before any state
        /// changes. Otherwise auto-hide is reset and a running voice session is stopped.
        /// </summary>
        public void IUIMainApi_SwitchMode(LeftSide.ELeftSideMode leftSideMode, RightSide.ERightSideMode rightSideMode = RightSide.ERightSideMode.NoChange, DlgPanelInitParams imps = null)
        {
            if (imps == null)
            {
                imps = new DlgPanelInitParams();
            }

            if (Tools.Log.bEnabledLogs)
            {
                TALSALIA.UILog.Log(String.Format("Switch mode to {0}/{1}", leftSideMode.ToString(), rightSideMode.ToString()));
            }


            if (SwitchModeHook != null && SwitchModeHook(ref leftSideMode, ref rightSideMode, imps))
            {
                return;
            }

            AutoHideLeftSide.OnKeyEvent();

            if (Managers.VoiceManager._m.InProcess)
            {
                Managers.VoiceManager._m.Stop();
            }

            // The new-window and popup diversions are skipped only when the left mode is NoChange
            // and the right mode is NoneNone. Any other state lets MultiAppWindow or
            // DlgPanelsFactory take the request instead of this window.
            if (LeftSideManager.LeftSideMode != LeftSide.ELeftSideMode.NoChange || RightSideManager.RightSideMode != RightSide.ERightSideMode.NoneNone)
            {
                if (MultiAppWindow.TryOpenInNewWindow(this, leftSideMode, rightSideMode, imps))
                {
                    return;
                }

                if (DialogPanels.DlgPanelsFactory.CreatePopupDlgPanelIfNeed(leftSideMode, imps, this))
                {
                    return;
                }
            }

            intApplyMode(leftSideMode, rightSideMode, imps);
        }

        /// <summary>
        /// The owner is stamped only on non-null parameters. With null, IUIMainApi_SwitchMode
        /// creates fresh ones that carry no owner.
        /// </summary>
        public void RaisePopupDlgPanel(LeftSide.ELeftSideMode m, DialogPanels.DlgPanelInitParams pip)
        {
            if (pip != null)
                pip.OwnerAppWindowForPpopup = this;
            IUIMainApi_SwitchMode(
                m,
                RightSide.ERightSideMode.NoneNone,
                pip);
        }

        /// <summary>
        /// Starts from the user's orientation setting and forces Landscape for grid EPG,
        /// RightOptions or channel searching. SetMode2 is always called, so leaving those modes
        /// restores the setting.
        /// </summary>
        private void UpdateOrientationIfNeed(LeftSide.ELeftSideMode leftSideMode, RightSide.ERightSideMode rightSideMode)
        {
            if (rightSideMode == RightSide.ERightSideMode.NoChange)
            {
                rightSideMode = RightSideManager.RightSideMode;
            }

            var mode = Managers.LockOrientation.SettingsMode;

            if (rightSideMode == RightSide.ERightSideMode.EPG_GridNormal || rightSideMode == RightSide.ERightSideMode.EPG_GridTV || rightSideMode == RightSide.ERightSideMode.RightOptions || leftSideMode == LeftSide.ELeftSideMode.ChannelSearching)
            {
                mode = TALSALIA.Helpers.ELockOrientation.Landscape;
            }


            Managers.LockOrientation.SetMode2(mode);
        }

        public LeftSide.ELeftSideMode IUIMainApi_GetMenuMode()
        {
            if (LeftSideManager == null)
            {
                return LeftSide.ELeftSideMode.None;
            }
            return LeftSideManager.LeftSideMode;
        }

        /// <summary>
        /// Resize is handled here, starting layout resize mode without notifying the hook. Any
        /// other command goes to the hook, then the right side, and only if the right side returns
        /// false to the left side. The result is false when neither manager exists.
        /// </summary>
        public bool IUIMainApi_SendSimpleCommand(EUICSimpleCommands cmd)
        {
            if (cmd == EUICSimpleCommands.Resize)
            {
                PanelsLayout.OnBeginResize(false);
                return true;
            }

            if (VideoPanelCommandHook != null)
            {
                VideoPanelCommandHook(cmd);
            }

            if (RightSideManager != null && RightSideManager.SendSimpleCommand(cmd) == true)
            {
                return true;
            }
            else if (LeftSideManager != null)
            {
                return LeftSideManager.SendSimpleCommand(cmd);
            }
            return false;
        }

        /// <summary>
        /// The submenu is reported only while the left side is a Menu with parameters. Otherwise
        /// the result is None.
        /// </summary>
        public LeftSide.EMenuMode IUIMainApi_GetMenuSubMode()
        {
            if (LeftSideManager.LeftSideMode == LeftSide.ELeftSideMode.Menu && LeftSideManager.CurrentMenuPanelParam != null)
            {
                return LeftSideManager.CurrentMenuPanelParam.MenuMode;
            }
            return LeftSide.EMenuMode.None;
        }


        public int IUIMainApi_GetChListPanelWidth()
        {
            return PanelsLayout.GetChListPanelWidth();
        }

        public bool IUIMainApi_IsSearchMode()
        {
            return AppWindowSearchManager.IsSearchModeVisible();
        }

        /// <summary>
        /// Simulates a Search key-down so toolbar searches take the same path as the keyboard.
        /// </summary>
        public void IUIMainApi_DoSearch()
        {
            var args = new UICKeyEventArgs(Actions.MyKeycode.Search, true);
            AppWindowSearchManager.CommonDoSearch(args);
        }

        public void IUIMainApi_ApplyMenuPanelResult(MenuPanelResult mr)
        {
            LeftSideManager.ApplyMenuPanelResult(mr);
        }



        /// <summary>
        /// The main window asks through the close-application dialog. Other windows call
        /// AsyncCloseWindow, which does nothing unless overridden.
        /// </summary>
        protected virtual void CloseWindowOrApp()
        {
            if (WindowClassID == MultiAppWindow.EWCID.Main) //main window app
            {
                PopupDialogs.MessageBox.CloseApplicationDialog();
            }
            else //other window
            {
                AsyncCloseWindow();
            }
            return;
        }


        /// <summary>
        /// Back handling while video fills the right side; returns true when consumed. For
        /// UpToNextMenuLevel with no left panel, the EPG or channel list is opened only when the
        /// second-tap setting is off. For other back types with no left panel, the OSD gets the
        /// first chance. Then ShortClickAction picks between the context menu and the list.
        /// </summary>
        protected virtual bool DoBackInVideoMode(EBackType bt, ELeftSideDialogButton btn)
        {
            if (RightSideManager.RightSideMode != RightSide.ERightSideMode.Video2)
            {
                return false;
            }

            if (EBackType.UpToNextMenuLevel == bt)
            {
                if (VideoTapMode.bOpenChannelListBySecondTap == false)
                {
                    if (LeftSide.LeftSideMode.IsNone(LeftSideManager.LeftSideMode))
                    {
                        MenuModels.MenuPanelFunctions.ShowEpgOrTvChannelList(this);
                        return true;
                    }
                }
            }
            else
            {
                if (LeftSide.LeftSideMode.IsNone(LeftSideManager.LeftSideMode))
                {
                    if (OSD != null && OSD.OnBackPressed() == true)
                    {
                        return true;
                    }
                    if (Managers.VideoTapMode.ShortClickAction == Actions.EAction.ChannelInfo)
                    {
                        IUIMainApi_DoContextMenu(MenuEventParams.FromRemoteControl());
                    }
                    else
                    {
                        MenuModels.MenuPanelFunctions.ShowEpgOrTvChannelList(this);
                    }
                    return true;
                }
                else if (!DisplayState.IsMobilePortraitMode)
                {
                    IUIMainApi_SwitchMode(LeftSide.ELeftSideMode.None, RightSide.ERightSideMode.NoChange, new DlgPanelInitParams());
                    return true;
                }

                if (btn == ELeftSideDialogButton.Unknow)
                {
                    btn = ELeftSideDialogButton.Cancel;
                }
            }
            return false;
        }

        /// <summary>
        /// Tries each handler in a fixed order and stops at the first that consumes the press:
        /// hook, voice session, edit mode, search, virtual keyboard, top dialog, description panel,
        /// video-mode back, right side, left side, menu history. If none consumes it,
        /// UpToNextMenuLevel closes the window or app. Normal back falls into the playback block at
        /// the end.
        /// </summary>
        public void IUIMainApi_Back(EBackType bt, ELeftSideDialogButton btn = ELeftSideDialogButton.Unknow, bool isHardwareButton = false)
        {
            if (Tools.Log.bEnabledLogs)
            {
                TALSALIA.UILog.Log("UIMainApi_Back");
            }

            bool bNoCloseAnyDialogExceptMessageBox;

            // The hook sees a dedicated back value as the left mode and can cancel the whole Back
            // by returning true.
            if (this.SwitchModeHook != null)
            {
                LeftSide.ELeftSideMode leftSideMode2 = LeftSide.ELeftSideMode.ProgDVB_DoBack;
                RightSide.ERightSideMode vmode2 = RightSide.ERightSideMode.NoneNone;
                if (SwitchModeHook(ref leftSideMode2, ref vmode2, new DlgPanelInitParams()))
                {
                    return;
                }
            }

            if (RightSideManager == null)
            {
                return;
            }

            // An active voice session swallows the press; it is stopped and nothing else runs.
            if (Managers.VoiceManager._m.InProcess)
            {
                Managers.VoiceManager._m.Stop();
                return;
            }

            bNoCloseAnyDialogExceptMessageBox = false;

            // NormalAndNoCloseMessageBox acts as Normal everywhere except that it skips the
            // TryCloseTopDialog step.
            if (bt == EBackType.NormalAndNoCloseMessageBox)
            {
                bt = EBackType.Normal;
                bNoCloseAnyDialogExceptMessageBox = true;
            }
            if (EditModeManager.BackPressed())
            {
                return;
            }
            if (AppWindowSearchManager.BackPressed())
            {
                return;
            }

            if (PlatformDepended.API.VirtKeyboard.HideKeyboardIfNeed())
            {
                return;
            }

            if (!bNoCloseAnyDialogExceptMessageBox && DispatchKeyEventBack.DispatchKeyEvent_TryCloseTopDialog())
            {
                return;
            }

            if (ChRightDescriptionPanelManager.OnBackPressed())
            {
                return;
            }

            if (RightSide.RightSideMode.Equals(RightSideManager.RightSideMode, RightSide.ERightSideMode.Video2))
            {
                if (DoBackInVideoMode(bt, btn))
                {
                    return;
                }
            }


            if (RightSideManager.OnBackPressed2(bt, isHardwareButton))
            {
                return;
            }




            if (LeftSideManager.OnBackPressed(btn, isHardwareButton))
            {
                return;
            }

            if (TryBackByMenuHistory(btn))
            {
                return;
            }

            if (bt == EBackType.UpToNextMenuLevel)
            {
                CloseWindowOrApp();
                return;
            }
            {
                // With nothing playing, the last non-stopped playback is restarted with channel
                // info shown. With playback in Video2, any left panel is closed. In other cases
                // Back ends without action.
                if (!TALSALIA.Engines.Main.IsAnyPlayback())
                {
                    var oldcp = TALSALIA.Engines.CurrentChannelStore.GetLastNotStopedPlaybackParams();

                    if (oldcp != null && oldcp.IsPlayback)
                    {
                        IUIMainApi_SwitchMode(LeftSide.ELeftSideMode.None, RightSide.ERightSideMode.NoneExt2, new DlgPanelInitParams());
                        oldcp.bForceShowChannelInfo = true;
                        TALSALIA.Engines.Main.SetCurrentChannel(oldcp);
                        return;
                    }
                }
                else if (RightSideManager.RightSideMode == RightSide.ERightSideMode.Video2)
                {
                    IUIMainApi_SwitchMode(LeftSide.ELeftSideMode.None, RightSide.ERightSideMode.NoChange, new DlgPanelInitParams());
                }
            }
        }

        /// <summary>
        /// Which screen counts as main depends on the history root: the TV/radio channel list when
        /// it is the root, otherwise the Menu panel showing MainMenu.
        /// </summary>
        public virtual bool IsMainMenuNow()
        {
            if (AppWindows.MenuHistory.Item.IsChannelListInRoot())
            {
                return (LeftSideManager.LeftSideMode == LeftSide.ELeftSideMode.ChannelList_TvRadio);
            }
            return (LeftSideManager.LeftSideMode == LeftSide.ELeftSideMode.Menu && LeftSideManager.CurrentMenuPanelParam != null &&
                    LeftSideManager.CurrentMenuPanelParam.MenuMode == LeftSide.EMenuMode.MainMenu);
        }



        private bool IsEpg(RightSide.ERightSideMode v)
        {
            return (v == RightSide.ERightSideMode.EPG_List || v == RightSide.ERightSideMode.EPG_GridNormal || v == RightSide.ERightSideMode.EPG_GridTV);
        }

        /// <summary>
        /// Pops the previous state and switches back to it, adjusting some cases first. It returns
        /// false when history is empty, and also when the popped entry is the root while the main
        /// menu is already shown. That lets IUIMainApi_Back fall through to closing or playback.
        /// </summary>
        private bool TryBackByMenuHistory(ELeftSideDialogButton btn)
        {
            var item = MenuHistory.PopPrevState(this);
            if (item == null)
            {
                return false;
            }

            var oldLeftSideMode = IUIMainApi_GetMenuMode();
            var oldRightSideMode = IUIMainApi_VideoPanel_GetMode();
            // The customization layer is told about every pop, even when this method then returns
            // false.
            TALSALIA.Customization.Manager.Current.OnBackPressed(item, oldRightSideMode, oldLeftSideMode);

            if (item.IsRoot())
            {
                //единственный способ запустить backpressed из из главного меню эта эмуляция back из root
                if (IsMainMenuNow())
                {
                    return false;
                }
            }

            var rightSideMode = item.RightSideMode;

            // Moving between EPG views outside the menu is skipped. The current modes stay the
            // same across the recursion, so it keeps popping until a non-EPG entry appears or
            // history runs out.
            if (oldLeftSideMode != LeftSide.ELeftSideMode.Menu && IsEpg(oldRightSideMode) && IsEpg(item.RightSideMode))
            {
                return TryBackByMenuHistory(btn);
            }
            else if (oldLeftSideMode == LeftSide.ELeftSideMode.VOD && rightSideMode == RightSide.ERightSideMode.Video2 || oldLeftSideMode == LeftSide.ELeftSideMode.ChannelList_TvRadio)
            {
                if (oldLeftSideMode == LeftSide.ELeftSideMode.ChannelList_TvRadio)
                {
                    MenuHistory.Clear();
                }
                rightSideMode = RightSide.ERightSideMode.NoChange;
                item.MenuPanelMode = LeftSide.ELeftSideMode.Menu;
                item.DlgPanelInitParams = new DlgPanelInitParams(LeftSide.EMenuMode.MainMenu);
            }
            else if (rightSideMode == RightSide.ERightSideMode.Video2
                    || rightSideMode == RightSide.ERightSideMode.RadioOnRight || rightSideMode == RightSide.ERightSideMode.RadioOnTop2
                    || rightSideMode == RightSide.ERightSideMode.NoneNone || rightSideMode == RightSide.ERightSideMode.NoneExt2)
            {
                // isPlayback is true for the empty right modes. When it equals the engine's
                // IsPlayback flag, the right side is left as it is. For example, a popped Video2
                // while nothing plays gives false == false, so NoChange.
                var isPlayback = rightSideMode == RightSide.ERightSideMode.NoneNone || rightSideMode == RightSide.ERightSideMode.NoneExt2;
                if (isPlayback == MultiChannel.ProgTVMultiChannelManager._m.IsPlayback)
                {
                    rightSideMode = RightSide.ERightSideMode.NoChange;
                }
            }
            IUIMainApi_SwitchMode(item.MenuPanelMode, rightSideMode, item.DlgPanelInitParams);
            return true;
        }

        public void IUIMainApi_UpdateMenuPanelView()
        {
            LeftSideManager.UpdateMenuPanelView();
        }

        /// <summary>
        /// Returns the localized Epg_List string while the channel list is not in EPG mode. In EPG
        /// mode it returns the customization's guide-menu string.
        /// </summary>
        public string IUIMainApi_GetDefaultVideoPanelCaption()
        {
            if (!ChannelListState.bEpgMode)
            {
                return TALSALIA.Loc.g.GetString("Epg_List");
            }
            else
            {
                return TALSALIA.Customization.Manager.Current.GetStringValue(TALSALIA.Customization.BaseCustom.EString.GuideMenu);
            }
        }

        public RightSide.ERightSideMode IUIMainApi_VideoPanel_GetMode()
        {
            if (RightSideManager == null)
            {
                return RightSide.ERightSideMode.NoneNone;
            }
            return RightSideManager.RightSideMode;
        }

        /// <summary>
        /// Counts any user activity as a key event for auto-hide.
        /// </summary>
        public void IUIMainApi_AnyEventForNotSleep()
        {
            if (AutoHideLeftSide != null)
            {
                AutoHideLeftSide.OnKeyEvent();
            }
        }

        /// <summary>
        /// Tries three fallbacks in order. First, current playback: a radio mode returns false and
        /// leaves everything untouched, anything else switches to full Video2. Second, the selected
        /// channel-list node if it is a channel. Third, the stored current channel ID. History is
        /// cleared after the switch, which also removes the entry that the switch itself pushed.
        /// </summary>
        public bool OpenCurrentChannelAndClearDialogHistory()
        {
            if (TALSALIA.Engines.Main.IsAnyPlayback())
            {
                if (RightSideManager.RightSideMode == RightSide.ERightSideMode.RadioOnRight || RightSideManager.RightSideMode == RightSide.ERightSideMode.RadioOnTop2)
                {
                    return false;
                }
                IUIMainApi_SwitchMode(LeftSide.ELeftSideMode.None, RightSide.ERightSideMode.Video2, new DlgPanelInitParams());
                MenuHistory.Clear();
                return true;
            }
            var chln = ChannelListState.CurrentNode;

            if (chln != null && chln.Type == ChList.Node.EType.Channel)
            {
                IUIMainApi_SwitchMode(LeftSide.ELeftSideMode.None, RightSide.ERightSideMode.NoneExt2, new DlgPanelInitParams());
                TALSALIA.Engines.Main.SetCurrentChannel(new TALSALIA.Engines.SetChannelParams(chln, false));
                MenuHistory.Clear();
                return true;
            }
            var cid = TALSALIA.Engines.CurrentChannelStore.UI_GetCurrent_ChannelID(BaseEngine.GraphID.Current());
            if (cid.IsEmpty() == false)
            {
                IUIMainApi_SwitchMode(LeftSide.ELeftSideMode.None, RightSide.ERightSideMode.NoneExt2, new DlgPanelInitParams());
                TALSALIA.Engines.Main.SetCurrentChannel(TALSALIA.Engines.SetChannelParams.ParamsForChannelID(cid, false));
                MenuHistory.Clear();

                return true;
            }

            return false;
        }

        /// <summary>
        /// True only when the OSD did not process the key, no left panel is open, Video2 is shown
        /// and no popup exists. Only then do arrows act on channels.
        /// </summary>
        private bool IsFullScreenVideo(bool osdProcessByGui)
        {
            return ((!osdProcessByGui) && (LeftSide.LeftSideMode.IsNone(LeftSideManager.LeftSideMode) && RightSideManager.RightSideMode == RightSide.ERightSideMode.Video2 && DispatchKeyEventBack.DispatchKeyEvent_IsAnyPopupDialog(false) == false));
        }


        protected virtual bool CustomKeyDispatch(Actions.MyKeycode key, bool isDown)
        {
            return false;
        }

        /// <summary>
        /// Returns true when the key was consumed. routeToOS asks the caller to pass the key to the
        /// system. Most steps use the remapped UpdatedKey, while volume, digit and letter checks
        /// use the raw args.Key. Checks run in a fixed order, and the first one that handles the
        /// key returns.
        /// </summary>
        public bool DispatchKeyEvent(UICKeyEventArgs args, out bool routeToOS)
        {
            routeToOS = false;

            if (PanelsLayout == null)
            {
                return false;
            }

            Actions.MyKeycode action0Key = args.Key;

            if (Tools.Log.bEnabledLogs)
            {
                TALSALIA.UILog.Log(String.Format("DispatchKeyEvent {0}-{1} long{2} rep{3}", action0Key, args.bIsDown, args.bIsLongPress, args.RepeatCount0ForFirst));
            }


            // During forced exit every key is swallowed.
            if (LifeCycle.MainLifeCycle._m.bForceTotalExit)
            {
                if (TALSALIA.Engines.Settings.CpcEnginesOptions.LogEnabled == BaseEngine.ELogMode.Verbose)
                {
                    TALSALIA.UILog.Log("keys: res=bForceTotalExit");
                }
                return true;
            }

            // Every key resets auto-hide. Search hears only key-down events.
            AutoHideLeftSide.OnKeyEvent();
            if (args.bIsDown)
            {
                AppWindowSearchManager.OnAnyKey();
            }
            Actions.MyKeycode key = args.UpdatedKey;

            Managers.InputTypeManager.OnAnyTouchEvent2(key);

            // Long Back to exit is detected here unless the NoLongOrDoubleBack flag hides it.
            if (key == Actions.MyKeycode.Back && TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.NoLongOrDoubleBack) == false)
            {
                if (_LongBackToExitDetection.Detect(key, args.bIsDown))
                {
                    CloseWindowOrApp();
                    return true;
                }
            }

            // Any other key resets the double-Back timer, so Back, another key, then Back never
            // counts as a double press.
            if (key != Actions.MyKeycode.Back)
            {
                _LastBackButtonTime = DateTime.MinValue;
            }



            if (Actions.ActionsManager.DoGlobalKeyHookEvent(key, args.bIsDown))
            {
                if (TALSALIA.Engines.Settings.CpcEnginesOptions.LogEnabled == BaseEngine.ELogMode.Verbose)
                {
                    TALSALIA.UILog.Log("key: res=global hook");
                }
                return true;
            }

            // Holds the NotFocused callback's result, so it is true when nothing has focus.
            var bIsFocus = DispatchKeyEventBack.DispatchKeyEvent_NotFocused();

            // While a text field has focus, every key except Back, OK, up, down and paging is left
            // to the text input. On iOS it is routed to the system.
            if (!bIsFocus && DispatchKeyEventBack.DispatchKeyEvent_IsTextInFocus() == true && !Actions.MyKeycodes.IsBackKey(key) && !Actions.MyKeycodes.IsOKKey(key) &&
                key != Actions.MyKeycode.DpadUp && key != Actions.MyKeycode.DpadDown && key != Actions.MyKeycode.PageDown && key != Actions.MyKeycode.PageUp && key != Actions.MyKeycode.Back)
            {
                if (TALSALIA.Customization.GlobalCPC.IsAnyIOSPlatform)
                {
                    routeToOS = true;
                }
                if (TALSALIA.Engines.Settings.CpcEnginesOptions.LogEnabled == BaseEngine.ELogMode.Verbose)
                {
                    TALSALIA.UILog.Log("keys: res=IsTextInFocus=false");
                }
                return false;
            }

            // A popup with a text box leaves key handling to the popup.
            if (DispatchKeyEventBack.DispatchKeyEvent_IsAnyPopupDialog(true))
            {
                return false;
            }

            if (Managers.LongPressManager2.OnAnyKey(key, args.bIsDown, args.bIsLongPress))
            {
                if (TALSALIA.Engines.Settings.CpcEnginesOptions.LogEnabled == BaseEngine.ELogMode.Verbose)
                {
                    TALSALIA.UILog.Log("keys: res=LongPress");
                }
                return true;
            }


            if (CustomKeyDispatch(key, args.bIsDown))
            {
                return true;
            }

            // When system keys control audio, raw volume keys are always passed to the OS.
            if (TALSALIA.Engines.Audio.ControlType == TALSALIA.Engines.Audio.EControlType.BySystemKeys)
            {
                if (action0Key == Actions.MyKeycode.VolumeDown || action0Key == Actions.MyKeycode.VolumeUp || action0Key == Actions.MyKeycode.VolumeMute)
                {
                    routeToOS = true;
                    return false;
                }
            }



            // With nothing focused, arrows and paging first try the back button, then focus the
            // left side's first item. Dispatch continues afterwards.
            if (bIsFocus)
            {
                if (Actions.MyKeycodes.IsArrowKeyAndPage(key))
                {
                    if (BackButton == null || BackButton.FocusToBackButton() == false)
                    {
                        LeftSideManager.SendSimpleCommand(EUICSimpleCommands.FocusToFirstItem);
                    }
                }
            }

            bool isSmallChListMenuMode = AppWindowSearchManager.IsSearchModeVisible();

            var processByGui = false;

            // The OSD handles keys only over Video2 outside search mode. It sets processByGui,
            // which later disables the Enter and arrow shortcuts.
            if (((RightSideManager.RightSideMode == RightSide.ERightSideMode.Video2)
                    && !(isSmallChListMenuMode) && OSD != null && OSD.OsdOnKeypress(args, ref processByGui)))
            {
                if (TALSALIA.Engines.Settings.CpcEnginesOptions.LogEnabled == BaseEngine.ELogMode.Verbose)
                {
                    TALSALIA.UILog.Log("keys: res=OSD");
                }
                return true;
            }


            // layout config
            if (PanelsLayout.bIsResizeMode)
            {
                PanelsLayout.DispatchKeyInResizeMode(key, args.bIsDown);

                if (TALSALIA.Engines.Settings.CpcEnginesOptions.LogEnabled == BaseEngine.ELogMode.Verbose)
                {
                    TALSALIA.UILog.Log("keys: res=Resize");
                }
                return true;
            }


            // all other engine keys
            bool pbs = MultiChannel.ProgTVMultiChannelManager._m.IsPlayback;
            // Mapped actions run unless search is shown or the left side reserves the key.
            if (isSmallChListMenuMode == false)
            {
                if (!LeftSideManager.IsReserveThisKey(key) && Actions.ActionsManager._m.TryExecuteByKeycode(key, args.bIsDown, pbs))
                {
                    if (TALSALIA.Engines.Settings.CpcEnginesOptions.LogEnabled == BaseEngine.ELogMode.Verbose)
                    {
                        TALSALIA.UILog.Log("keys: res=Action");
                    }
                    return true;
                }
            }



            // Digits, letters and Search, when search is not shown: a key-down over the channel
            // list, EPG, radio or video starts a search. A digit also offers a tooltip whose
            // callback forces channel-number strategy and numbers-only input. The result is false
            // even after starting a search. With search shown, the keys fall through to the switch
            // below.
            bool id0 = action0Key >= Actions.MyKeycode.D0 && action0Key <= Actions.MyKeycode.D9;
            if (id0 || ((action0Key >= Actions.MyKeycode.A && action0Key <= Actions.MyKeycode.Z) || action0Key == Actions.MyKeycode.Search))//buttons
            {
                if (isSmallChListMenuMode == false)
                {
                    if (args.bIsDown)
                    {
                        var curr = RightSideManager.RightSideMode;

                        if (LeftSide.LeftSideMode.IsChannelList(LeftSideManager.LeftSideMode) || RightSide.RightSideMode.IsEpgPanel(curr) || curr == RightSide.ERightSideMode.RadioOnRight || curr == RightSide.ERightSideMode.RadioOnTop2 || curr == RightSide.ERightSideMode.Video2)
                        {
                            if (id0)
                            {
                                TALSALIA.UI.TooltipsManager._m.OnEvent(
                                    this,
                                    TALSALIA.UI.TooltipsManager.EID.AskNumberUsing,
                                    () =>
                                    {
                                        ChList.ChListOptions._m.SetChNumberStrategyAndUpdateLists(ChList.ChListOptions.EChNumberStrategy.Force);
                                        Managers.InputTypeManager.RcKeyboardMode = Managers.InputTypeManager.ETextInputType.OnlyNumbers;
                                    });
                            }

                            AppWindowSearchManager.CommonDoSearch(args);
                        }
                    }

                    return false;
                }
            }

            switch (key)
            {
                case Actions.MyKeycode.Search:
                    if (args.bIsDown)
                    {
                        IUIMainApi_DoSearch();
                    }
                    if (TALSALIA.Engines.Settings.CpcEnginesOptions.LogEnabled == BaseEngine.ELogMode.Verbose)
                    {
                        TALSALIA.UILog.Log("keys: res=Search");
                    }
                    return true;


                // Home opens the main menu. NoneExtOrRadio keeps a radio panel that is already
                // showing.
                case Actions.MyKeycode.Home:
                    if (args.bIsDown)
                    {
                        IUIMainApi_SwitchMode(LeftSide.ELeftSideMode.Menu, RightSide.ERightSideMode.NoneExtOrRadio, new DlgPanelInitParams(LeftSide.EMenuMode.MainMenu));
                    }
                    if (TALSALIA.Engines.Settings.CpcEnginesOptions.LogEnabled == BaseEngine.ELogMode.Verbose)
                    {
                        TALSALIA.UILog.Log("keys: res=Home");
                    }
                    return true;

                // Enter drives video tap modes only over full-screen video with focus free. Up
                // events are swallowed without action.
                case Actions.MyKeycode.Enter:
                    if (bIsFocus && RightSideManager.RightSideMode == RightSide.ERightSideMode.Video2 && LeftSide.LeftSideMode.IsNone(LeftSideManager.LeftSideMode) && !DispatchKeyEventBack.DispatchKeyEvent_IsAnyPopupDialog(false) && !processByGui)
                    {
                        {
                            if (args.bIsDown)
                            {
                                if (args.bIsLongPress)
                                {
                                    VideoTapMode.DoLongPressAction();
                                }
                                else
                                {
                                    VideoTapMode.DoNextMode();
                                }
                            }
                        }
                        if (TALSALIA.Engines.Settings.CpcEnginesOptions.LogEnabled == BaseEngine.ELogMode.Verbose)
                        {
                            TALSALIA.UILog.Log("keys: res=Enter");
                        }
                        return true;
                    }
                    break;


                // The option swaps the mapping. When set, Down runs NextChannel_OrVolumeDown and
                // Up runs PrevChannel_OrVolumeUp; when clear, the reverse.
                case Actions.MyKeycode.DpadDown:
                case Actions.MyKeycode.PageDown:

                    if (IsFullScreenVideo(processByGui))
                    {
                        if (args.bIsDown)
                        {
                            PlatformDepended.API.UiSounds.PlayDown();
                            Actions.ActionsManager._m.Execute(Options.bNextChannelByUpKey ? Actions.EAction.NextChannel_OrVolumeDown : Actions.EAction.PrevChannel_OrVolumeUp);
                        }
                        if (TALSALIA.Engines.Settings.CpcEnginesOptions.LogEnabled == BaseEngine.ELogMode.Verbose)
                        {
                            TALSALIA.UILog.Log("keys: res=Down");
                        }
                        return true;
                    }
                    break;


                case Actions.MyKeycode.DpadUp:
                case Actions.MyKeycode.PageUp:
                    if (IsFullScreenVideo(processByGui))
                    {
                        if (args.bIsDown)
                        {
                            PlatformDepended.API.UiSounds.PlayUp();
                            Actions.ActionsManager._m.Execute(Options.bNextChannelByUpKey ? Actions.EAction.PrevChannel_OrVolumeUp : Actions.EAction.NextChannel_OrVolumeDown);
                        }
                        if (TALSALIA.Engines.Settings.CpcEnginesOptions.LogEnabled == BaseEngine.ELogMode.Verbose)
                        {
                            TALSALIA.UILog.Log("keys: res=Up");
                        }
                        return true;
                    }
                    break;
                case Actions.MyKeycode.DpadLeft:
                case Actions.MyKeycode.DpadRight:
                    if (IsFullScreenVideo(processByGui))
                    {
                        if (args.bIsDown)
                        {
                            if (key == Actions.MyKeycode.DpadLeft)
                            {
                                PlatformDepended.API.UiSounds.PlayLeft();
                            }
                            else
                            {
                                PlatformDepended.API.UiSounds.PlayRight();
                            }

                            Actions.ActionsManager._m.DoFirstLeftRight(this, key);
                        }
                        if (TALSALIA.Engines.Settings.CpcEnginesOptions.LogEnabled == BaseEngine.ELogMode.Verbose)
                        {
                            TALSALIA.UILog.Log("keys: res=Left/Right");
                        }
                        return true;
                    }
                    break;
                // Unknown keys are always reported as handled.
                case Actions.MyKeycode.Unknown:
                    if (TALSALIA.Engines.Settings.CpcEnginesOptions.LogEnabled == BaseEngine.ELogMode.Verbose)
                    {
                        TALSALIA.UILog.Log("keys: res=Unknow");
                    }
                    return true;
            }
            return false;
        }


        /// <summary>
        /// MinValue means no recent Back. Subtracting it from the current time gives a huge span,
        /// so a first press never counts as a double.
        /// </summary>
        private DateTime _LastBackButtonTime = DateTime.MinValue;
        private Managers.LongBackToExitDetection _LongBackToExitDetection = new Managers.LongBackToExitDetection();

        /// <summary>
        /// Last chance for Back keys the dispatcher did not consume. Both down and up events of
        /// Back return true; other keys return false.
        /// </summary>
        public bool FinalDispatchNotProcessedKeyEvent(UICKeyEventArgs args)
        {
            if (args.UpdatedKey == Actions.MyKeycode.Back)
            {
                if (args.bIsDown)
                {
                    UIC.PlatformDepended.API.UiSounds.PlayClick();

                    if (UIC.PlatformDepended.API.VirtKeyboard.HideKeyboardIfNeed())
                    {
                        return true;
                    }


                    // With long and double Back disabled, every Back is a plain back. Repeats use
                    // NormalAndNoCloseMessageBox so held keys do not close message boxes.
                    if (TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.NoLongOrDoubleBack))
                    {
                        IUIMainApi_Back(args.RepeatCount0ForFirst == 0 ? EBackType.Normal : EBackType.NormalAndNoCloseMessageBox, ELeftSideDialogButton.Unknow, true);
                    }
                    else if (args.bIsLongPress || args.RepeatCount0ForFirst > 0)
                    {
                        CloseWindowOrApp();
                    }
                    else
                    {
                        // Only a first press (repeat count 0) reaches this point. Example: Back at
                        // 0 ms stores the time and goes back. Back at 300 ms is within 500 ms:
                        // with bDoubleBackForExit it closes and resets the timer; without it, a
                        // tooltip is shown and a normal back runs.
                        DateTime now = DateTime.UtcNow;

                        bool bDone = false;

                        if ((now - _LastBackButtonTime) <= TimeSpan.FromMilliseconds(500))
                        {
                            if (Options.bDoubleBackForExit)
                            {
                                CloseWindowOrApp();
                                _LastBackButtonTime = DateTime.MinValue;
                                bDone = true;
                            }
                            else
                            {
                                //show tooltips
                                TALSALIA.UI.TooltipsManager._m.OnEvent(
                                    this,
                                    TALSALIA.UI.TooltipsManager.EID.LongBackForExit,
                                    null);

                            }
                        }

                        if (!bDone)
                        {
                            _LastBackButtonTime = now;
                            IUIMainApi_Back(args.RepeatCount0ForFirst == 0 ? EBackType.Normal : EBackType.NormalAndNoCloseMessageBox, ELeftSideDialogButton.Unknow, true);
                        }
                    }
                }

                if (TALSALIA.Engines.Settings.CpcEnginesOptions.LogEnabled == BaseEngine.ELogMode.Verbose)
                {
                    TALSALIA.UILog.Log("keys: res=UIC back");
                }
                return true;
            }

            return false;
        }

        /// <summary>
        /// Turns the wheel into a volume change over video or radio when the mouse is outside the
        /// menu panel. delta is scaled by 120 / VolumeStep, so delta 120 with VolumeStep 5 gives
        /// 120 / 24 = 5. A negative delta gives a negative change.
        /// </summary>
        public bool OnGlobalMouseWheelHook(float delta)
        {
            if (RightSideManager != null && !PanelsLayout.IsMouseInMenuPanel())
            {
                var mode = RightSideManager.RightSideMode;
                if (mode == RightSide.ERightSideMode.Video2 || mode == RightSide.ERightSideMode.RadioOnRight || mode == RightSide.ERightSideMode.RadioOnTop2)
                {
                    Actions.Items.VolumeDown.AddDeltaVolume100(delta / (120f / Options.VolumeStep));
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Follows orientation. Portrait over full-screen video opens the EPG or channel list, and
        /// landscape closes a left panel over video. It exits early until DisplayState and
        /// LeftSideManager are set.
        /// </summary>
        public void OnRotate()
        {
            if (DisplayState == null || LeftSideManager == null)
            {
                return;
            }

            if (DisplayState.IsMobilePortraitMode)
            {
                if (LeftSideManager.LeftSideMode == LeftSide.ELeftSideMode.None && RightSideManager.RightSideMode == RightSide.ERightSideMode.Video2)
                {
                    MenuModels.MenuPanelFunctions.ShowEpgOrTvChannelList(this);
                }
            }
            else
            {
                if (LeftSideManager.LeftSideMode != LeftSide.ELeftSideMode.None && RightSideManager.RightSideMode == RightSide.ERightSideMode.Video2)
                {
                    IUIMainApi_SwitchMode(LeftSide.ELeftSideMode.None, RightSide.ERightSideMode.NoChange, new DlgPanelInitParams());
                }
            }
        }
    }
}
