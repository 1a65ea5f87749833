/*
 * Coordinates the right side of an AppWindow. It tracks the current ERightSideMode, holds the
 * active UicRightSideUiFragment, and forwards back, menu, simple-command and lifecycle calls to
 * that fragment when one exists. SetMode acts only on a real mode change: it calls the overridable
 * CreateAndSetPanel and then notifies the window. For windows of class Main it also creates the
 * ProgTVMultiChannelManager singleton and forwards destroy, resume and suspend to it. Saving
 * writes the mode as an int; restoring only keeps the bundle in _InstanceState.
 */
using UIC.AppWindows;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.UIElementModels;
using TALSALIA.Customization;
using TALSALIA.Engines;
using static UIC.PlatformDepended.API;
using UIC.MultiChannel;
using NoPCL;
using static TALSALIA.Engines.Main;

namespace UIC.RightSide
{
    /// <summary>
    /// Static classifiers: three modes count as EPG panels, and the video mode plus two radio
    /// layouts count as playback.
    /// </summary>
    public class RightSideMode
    {
        public static bool IsEpgPanel(ERightSideMode m)
        {
            if (m == ERightSideMode.EPG_GridNormal
                || m == ERightSideMode.EPG_GridTV
                || m == ERightSideMode.EPG_List
                )
                return true;
            return false;
        }
        public static bool IsPlayback(ERightSideMode m)
        {
            if (m == ERightSideMode.Video2
                || m == ERightSideMode.RadioOnRight
                || m == ERightSideMode.RadioOnTop2
                )
                return true;
            return false;
        }

    }

    public class RightSideManager
    {
        /// <summary>
        /// Starts at Unknow, so an early SetMode(Unknow) or OnReset returns false and builds
        /// nothing.
        /// </summary>
        private ERightSideMode _RightSideMode = ERightSideMode.Unknow;
        protected UicRightSideUiFragment _UiFragment = null;
        protected MyBundle _InstanceState = null;

        public AppWindow OwnerAppWindow = null;
        public RightSideManager(AppWindow wnd)
        {
            OwnerAppWindow = wnd;
            // The multichannel singleton exists only for ProgTV windows. OnSuspend calls it
            // only for ProgTV windows.
            if (wnd.WindowClassID == AppWindows.EAppWindowClassID.Main)
                ProgTVMultiChannelManager._m = new ProgTVMultiChannelManager(wnd);
        }

        public ERightSideMode RightSideMode { get { return _RightSideMode; } }
        public bool IsTimeshiftNavigationMode()
        {
            // True only when timeshift has a limited duration and the right side is in Video2
            // mode.
            return HybridTimeShift._m.IsLimitedDuration && this.RightSideMode == ERightSideMode.Video2;
        }
        public bool IsPanelPresent { get { return _UiFragment != null; } }


        public void OnSaveInstanceState(MyBundle state)
        {
            state.PutInt("RightSideMode", (int)RightSideMode);
        }
        public void OnRestoreInstanceState(MyBundle state)
        {
            _InstanceState = state;
        }

        public bool OnBackPressed2(EBackType bt, bool isHardwareKey)
        {
            // In NoneExt2 mode back presses are never routed to the fragment, even if one exists.
            if (_UiFragment != null && _RightSideMode != ERightSideMode.NoneExt2 && _UiFragment.OnBackPressed(bt, isHardwareKey))
                return true;
            return false;
        }

        public bool OnMenuButton(MenuEventParams menuEventParams, ref MenuListResult result)
        {
            // Both forwarders return false when no fragment exists.
            return _UiFragment != null && _UiFragment.OnMenuButton(menuEventParams, ref result);
        }
        public bool SendSimpleCommand(EUICSimpleCommands cmd)
        {
            return _UiFragment != null && _UiFragment.SendSimpleCommand(cmd);
        }

        public virtual void LeftSideShowOnRight(ELeftSideMode m, DlgPanelInitParams p)
        {
            if (_UiFragment != null)
                _UiFragment.LeftSideShowOnRight(m, p);
        }

        /// <summary>
        /// Does nothing in this class, so _UiFragment remains null unless a derived manager sets it
        /// here.
        /// </summary>
        protected virtual void CreateAndSetPanel(ERightSideMode mode, DlgPanelInitParams imps)
        { }

        public bool SetMode(ERightSideMode mode, DlgPanelInitParams imps)
        {
            // A repeated mode is ignored and reported as false, with no rebuild and no
            // notification.
            if (_RightSideMode == mode)
                return false;
            // The field is updated before CreateAndSetPanel runs, so an override reading
            // RightSideMode already sees the new mode.
            _RightSideMode = mode;

            CreateAndSetPanel(mode, imps);

            OwnerAppWindow.RaiseChangedVideoMode();
            return true;
        }


        public void OnBeforeDestroy2()
        {
            // The fragment is told first; the multichannel singleton is shut down only for Main
            // windows, matching where the constructor created it.
            if (_UiFragment != null)
                _UiFragment.OnBeforeDestroyView();
            if (OwnerAppWindow.WindowClassID == AppWindows.EAppWindowClassID.Main)
                ProgTVMultiChannelManager._m.OnDestroy();
        }
        public void OnAfterDestroy()
        {
            if (_UiFragment != null)
                _UiFragment.OnAfterDestroyView();
        }
        public void OnResume()
        {
            // The multichannel manager resumes before the fragment, and OnSuspend keeps the same
            // order.
            if (OwnerAppWindow.WindowClassID == AppWindows.EAppWindowClassID.Main) {
                ProgTVMultiChannelManager._m.OnResume();
            }
            if (_UiFragment != null)
                _UiFragment.OnResume();
        }

        public void OnSuspend()
        {
            if (OwnerAppWindow.WindowClassID == AppWindows.EAppWindowClassID.Main)
                ProgTVMultiChannelManager._m.OnSuspend();
            if (_UiFragment != null)
                _UiFragment.OnSuspend();
        }


        /// <summary>
        /// Set RightSideMode = ERightSideMode.Unknow
        /// </summary>
        public void OnReset()
        {
            // Sends a fresh, empty DlgPanelInitParams; this has no effect if the mode is already
            // Unknow.
            SetMode(ERightSideMode.Unknow, new DlgPanelInitParams());
        }
    }
}
