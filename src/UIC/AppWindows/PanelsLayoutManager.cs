/*
 * Chooses how the owning window's panels are laid out from its right-side content mode and screen
 * orientation. It also tracks the menu width category that selects which stored width fraction
 * applies. Rotation and mode changes funnel into AfterMainActivitySetModeAndRecalculationLayout,
 * which picks a layout mode, passes it to SetPlmMode2, refreshes the width category and calls
 * UpdatePanelSizes. Both hooks are empty here. A counter lets callers suspend layout work, and a
 * key-driven resize mode changes the menu width in steps of 0.01.
 */
using NoPCL;

using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.RightSide;



using UIC.Actions;

using static UIC.DisplayState;

namespace UIC.AppWindows
{
    public class PanelsLayoutManager
    {
        #region EPLMMode

        /// <summary>
        /// None is an alias of Unknow2, so both compare equal.
        /// </summary>
        public enum EPLMMode { Unknow2, MenuOverVideoOrOnlyMenu, VideoRight, VideoTop2, RadioTop, EpgTop, None = Unknow2 }
        #endregion

        public AppWindow OwnerAppWindow;

        /// <summary>
        /// Within this class it is only reset by AfterRotate; the panel width getters read it to
        /// choose between height-based and width-based sizes.
        /// </summary>
        public EPLMMode _PlmMode;

        public PanelsLayoutManager(AppWindow wnd)
        {
            OwnerAppWindow = wnd;
        }

        /// <summary>
        /// screen was rotate
        /// </summary>
        public virtual void AfterRotate(double width, double height)
        {
            // The description panel is hidden and the layout mode reset first, so nothing sized
            // for the old orientation stays.
            OwnerAppWindow.ChRightDescriptionPanelManager.Hide(false);
            _PlmMode = EPLMMode.Unknow2;

            // Radio content flips between its side and top placements to match the rotated screen,
            // e.g. RadioOnRight becomes RadioOnTop2, keeping the current left-side mode and menu
            // parameters.
            switch (OwnerAppWindow.IUIMainApi_VideoPanel_GetMode())
            {
                case ERightSideMode.RadioOnRight:
                    OwnerAppWindow.IUIMainApi_SwitchMode(OwnerAppWindow.LeftSideManager.LeftSideMode,
                        ERightSideMode.RadioOnTop2, OwnerAppWindow.LeftSideManager.CurrentMenuPanelParam);
                    break;
                case ERightSideMode.RadioOnTop2:
                    OwnerAppWindow.IUIMainApi_SwitchMode(OwnerAppWindow.LeftSideManager.LeftSideMode,
                        ERightSideMode.RadioOnRight, OwnerAppWindow.LeftSideManager.CurrentMenuPanelParam);
                    break;
            }

            // The mode is read again after the switch so the layout uses the new radio placement.
            var vpm = OwnerAppWindow.IUIMainApi_VideoPanel_GetMode();
            AfterMainActivitySetModeAndRecalculationLayout(vpm);
        }


        /// <summary>
        /// screen was resize
        /// </summary>
        public virtual void OnMainScreenResize()
        {
            ERightSideMode mode = OwnerAppWindow.IUIMainApi_VideoPanel_GetMode();
            // Only radio modes depend on orientation here: portrait wants RadioOnTop2 and
            // landscape RadioOnRight. The switch happens only when the current placement differs,
            // and it passes fresh default dialog parameters.
            if (mode == ERightSideMode.RadioOnTop2 || mode == ERightSideMode.RadioOnRight)
            {
                var nvpm = (ERightSideMode)(OwnerAppWindow.DisplayState.IsPortrait ? ERightSideMode.RadioOnTop2 : ERightSideMode.RadioOnRight);
                if (nvpm != mode)
                {
                    OwnerAppWindow.IUIMainApi_SwitchMode(OwnerAppWindow.LeftSideManager.LeftSideMode,
                        nvpm, new DlgPanelInitParams());
                }
            }
        }
        #region StopLayoutCalculation, ResumeLayoutCalculation

        public virtual void OnBeginResize(bool fromTouch)
        {
            if (BeginResizeEvent != null)
                BeginResizeEvent.Invoke();
        }

        public virtual void OnEndResize()
        {
            if (EndResizeEvent != null)
                EndResizeEvent.Invoke();
        }

        /// <summary>
        /// Count of pending layout suppressions: StopLayoutCalculation adds one, while
        /// ResumeLayoutCalculation and each layout recalculation remove one, never going below
        /// zero.
        /// </summary>
        protected int _SkipLayoutUpdate;

        protected virtual void UpdatePanelSizes(bool force, bool inResizeTime)
        {

        }

        protected virtual void SetPlmMode2(EPLMMode mode)
        {

        }

        public bool bSkipLayoutChanges { get { return _SkipLayoutUpdate > 0;  } }

        public void StopLayoutCalculation()
        {
            _SkipLayoutUpdate++;
        }

        public void ResumeLayoutCalculation()
        {
            if (_SkipLayoutUpdate > 0)
                _SkipLayoutUpdate--;
        }
        #endregion ;

        #region AfterMainActivitySetModeAndRecalculationLayout

        /// <summary>
        /// RootColumn computed sizes
        /// </summary>
        public void AfterMainActivitySetModeAndRecalculationLayout(ERightSideMode vpm)
        {
            // Each recalculation consumes one pending suppression, but the layout is computed
            // regardless.
            if (_SkipLayoutUpdate > 0)
                _SkipLayoutUpdate--;

            EPLMMode mode;
            // In portrait, video and radio get their top layouts, EPG grids and unlisted content
            // use EpgTop, and empty right sides use MenuOverVideoOrOnlyMenu. Example: portrait,
            // Video2, not all-screen gives VideoTop2; in all-screen mode it gives
            // MenuOverVideoOrOnlyMenu.
            if (OwnerAppWindow.DisplayState.IsPortrait)
                switch (vpm)
                {
                    case ERightSideMode.Video2:
                        mode = (EPLMMode)(OwnerAppWindow.DisplayState.bAllScreenMode ? EPLMMode.MenuOverVideoOrOnlyMenu : EPLMMode.VideoTop2);
                        break;

                    case ERightSideMode.EPG_GridNormal:
                    case ERightSideMode.EPG_GridTV:
                        mode = EPLMMode.EpgTop;
                        break;

                    case ERightSideMode.Unknow:
                    case ERightSideMode.NoneNone:
                    case ERightSideMode.NoneExtOrRadio:
                    case ERightSideMode.NoneExt2:
                        mode = EPLMMode.MenuOverVideoOrOnlyMenu;
                        break;

                    case ERightSideMode.RadioOnTop2:
                        mode = EPLMMode.RadioTop;
                        break;

                    default:
                        mode = EPLMMode.EpgTop;
                        break;
                }
            else
                switch (vpm)
                {
                    case ERightSideMode.Video2:
                        mode = (EPLMMode)(OwnerAppWindow.DisplayState.bAllScreenMode ? EPLMMode.MenuOverVideoOrOnlyMenu : EPLMMode.VideoRight);
                        break;

                    case ERightSideMode.RadioOnTop2:
                        mode = (EPLMMode)(OwnerAppWindow.DisplayState.IsPortrait ? EPLMMode.RadioTop : EPLMMode.VideoRight);
                        break;

                    default:
                        mode = EPLMMode.VideoRight;
                        break;
                }
            // The layout mode and width category are set before UpdatePanelSizes, so the size
            // update sees current values; it is called with force set and outside a user resize.
            SetPlmMode2(mode);
            UpdateWidthMode(vpm);
            UpdatePanelSizes(true, false);
        }
        #endregion

        /// <summary>
        /// При сочетании параметров Horizontal interface + Hide right banner  (отсутствует правый баннер),
        /// нужно отключить возможность изменения размера панели (меню или инфо панели).
        /// </summary>
        public bool IsResizePossible()
        {
            // Resizing needs both a visible left-side panel and a right-side panel to share space
            // with.
            if (LeftSideMode.IsNone(OwnerAppWindow.LeftSideManager.LeftSideMode))
                return false;
            if (!OwnerAppWindow.RightSideManager.IsPanelPresent)
                return false;
            return true;
        }

        #region IMV-2 Resize Mode

        /// <summary>
        /// handle events in resize mode
        /// </summary>
        public void DispatchKeyInResizeMode(MyKeycode updated_key, bool isDown)
        {
            // Only key-down events act. Left and right follow the menu's side: with the menu on
            // the right, DpadRight shrinks it and DpadLeft grows it. Up and volume up shrink, down
            // and volume down grow, and Back or Enter end resizing through OnEndResize.
            if (isDown)
            {
                switch (updated_key)
                {
                    case MyKeycode.DpadRight: DoChangeSize(!Options.RightMenuMode); break;
                    case MyKeycode.DpadLeft: DoChangeSize(Options.RightMenuMode); break;

                    case MyKeycode.DpadUp:
                    case MyKeycode.VolumeUp: DoChangeSize(false); break;

                    case MyKeycode.DpadDown:
                    case MyKeycode.VolumeDown: DoChangeSize(true); break;

                    case MyKeycode.Back:
                    case MyKeycode.Enter: OnEndResize(); break;
                }
            }
        }

        public void DoChangeSize(bool isInc)
        {
            // The width is a fraction read and written for the current width category; one step
            // changes it by 0.01, e.g. 0.30 becomes 0.31.
            float w = DisplayState.GetMenuWidth(OwnerAppWindow, _MenuWithMode);

            if (isInc)
                w += 0.01f;
            else
                w -= 0.01f;

            DisplayState.SetMenuWidth(OwnerAppWindow, _MenuWithMode, w);
            UpdatePanelSizes(false, this.bIsResizeMode);
        }

        public void PanelUserResizing()
        {
            UpdatePanelSizes(false, true);
        }

        protected bool _bIsResizeMode;
        public bool bIsResizeMode { get { return _bIsResizeMode; } }
        #endregion

        public EMenuWithMode _MenuWithMode = EMenuWithMode.None;
        public virtual  bool IsMouseInMenuPanel(){ return false; }
  
        public  NoPCL.SimpleEventHandler BeginResizeEvent;
        public  NoPCL.SimpleEventHandler EndResizeEvent;
        public virtual void BeforeResizingEvents(double width, double height){ }

        /// <summary>
        /// Maps the right-side content mode to the category under which the menu width is kept.
        /// Scheduler, ChannelsRelations and Teletext share one category, both EPG grids share Epg2,
        /// both radio placements share Radio, and unlisted modes use TV.
        /// </summary>
        void UpdateWidthMode(ERightSideMode vpm)
        {
            switch (vpm)
            {
                case ERightSideMode.Unknow:
                case ERightSideMode.NoneExt2:
                    _MenuWithMode = EMenuWithMode.ExtPanel;
                    break;

                case ERightSideMode.NoneExtOrRadio:
                    _MenuWithMode = EMenuWithMode.NoExtPanel;
                    break;

                case ERightSideMode.NoneNone:
                    _MenuWithMode = EMenuWithMode.NoExtPanel;
                    break;

                case ERightSideMode.Scheduler:
                    _MenuWithMode = EMenuWithMode.Scheduler;
                    break;

                case ERightSideMode.ChannelsRelations:
                    _MenuWithMode = EMenuWithMode.Scheduler;
                    break;

                case ERightSideMode.Teletext:
                    _MenuWithMode = EMenuWithMode.Scheduler;
                    break;

                case ERightSideMode.EPG_List:
                    _MenuWithMode = EMenuWithMode.TV;
                    break;

                case ERightSideMode.EPG_GridNormal:
                    _MenuWithMode = EMenuWithMode.Epg2;
                    break;

                case ERightSideMode.EPG_GridTV:
                    _MenuWithMode = EMenuWithMode.Epg2;
                    break;

                case ERightSideMode.RadioOnRight:
                    _MenuWithMode = EMenuWithMode.Radio;
                    break;

                case ERightSideMode.RadioOnTop2:
                    _MenuWithMode = EMenuWithMode.Radio;
                    break;

                case ERightSideMode.VOD_Info:
                    _MenuWithMode = EMenuWithMode.VodInfo;
                    break;
                default:
                    _MenuWithMode = EMenuWithMode.TV;
                    break;
            }
        }


        /// <summary>
        /// Always uses the Epg2 width fraction and returns -1 in RadioTop. In VideoTop2 and EpgTop
        /// the fraction scales the screen height, otherwise the width, truncated to int; e.g. 1000
        /// dip with 0.3 gives 300.
        /// </summary>
        public int GetEpgChListPanelWidth()
        {
            float w = DisplayState.GetMenuWidth(OwnerAppWindow, EMenuWithMode.Epg2);
            switch (_PlmMode)
            {
                case EPLMMode.RadioTop:
                    return -1;
                case EPLMMode.VideoTop2:
                case EPLMMode.EpgTop:
                    return (int)(OwnerAppWindow.DisplayState.ScreenHeightDip * w);
                default:
                    return (int)(OwnerAppWindow.DisplayState.ScreenWidthDip * w);
            }
        }

        /// <summary>
        /// Works like GetEpgChListPanelWidth but uses the width category last set by
        /// UpdateWidthMode.
        /// </summary>
        public int GetChListPanelWidth()
        {
            float w = DisplayState.GetMenuWidth(OwnerAppWindow, _MenuWithMode);
            switch (_PlmMode)
            {
                case EPLMMode.RadioTop:
                    return -1;
                case EPLMMode.VideoTop2:
                case EPLMMode.EpgTop:
                    return (int)(OwnerAppWindow.DisplayState.ScreenHeightDip * w);
                default:
                    return (int)(OwnerAppWindow.DisplayState.ScreenWidthDip * w);
            }
        }
    }

}
