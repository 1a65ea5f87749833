/*
 * Extends the window configuration for the main window with a second stored rectangle for TvWindow
 * mode, kept under its own key beside the normal one. OnResizeOrMovePxl and
 * GetCurrentWindowBoundsPxl pick the rectangle that matches the current mode, Save writes both,
 * and LoadPxl restores both and applies the startup-position option. The default TV rectangle is
 * sized in DIP and converted using the effective DPI of the monitor nearest the display centre,
 * obtained through Win32 calls.
 */
using System;
using System.Runtime.InteropServices;
using UIC.PlatformDepended;

namespace UIC.AppWindows
{
    public class MainAppWindowConfig : AppWindowConfig
    {
        private const string TvWindowKeyName = "TvWin";
        /// <summary>
        /// Makes MonitorFromPoint return the nearest monitor instead of none when the point lies
        /// off every screen.
        /// </summary>
        private const UInt32 MONITOR_DEFAULTTONEAREST = 2;

        [DllImport("User32.dll")]
        private static extern IntPtr MonitorFromPoint(POINT pt, UInt32 dwFlags);

        [DllImport("Shcore.dll")]
        private static extern int GetDpiForMonitor(IntPtr hmonitor, MonitorDpiType dpiType, out uint dpiX, out uint dpiY);

        enum MonitorDpiType
        {
            MDT_EFFECTIVE_DPI = 0,
            MDT_ANGULAR_DPI = 1,
            MDT_RAW_DPI = 2,
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int X;
            public int Y;
        }

        /// <summary>
        /// Converts the monitor's effective horizontal DPI to a factor over 96; e.g. 144 DPI gives
        /// 1.5. Only dpiX is used.
        /// </summary>
        private static double GetScaleForPoint(int pixX, int pixY)
        {
            POINT pt = new POINT();
            pt.X = pixX;
            pt.Y = pixY;
            IntPtr hMon = MonitorFromPoint(pt, MONITOR_DEFAULTTONEAREST);

            var hr = GetDpiForMonitor(hMon, MonitorDpiType.MDT_EFFECTIVE_DPI, out uint dpiX, out uint dpiY);
 
            double scaleFactor = (double)dpiX / 96;
            return scaleFactor;
        }


        /// <summary>
        /// Placeholder until LoadPxl replaces it with the stored or default TV rectangle.
        /// </summary>
        private UICRectInt _TvWindowBounds = new UICRectInt(0, 0, 400, 100);

        #region Construtor, CPC, Public Methods


        public MainAppWindowConfig(AppWindow wnd, AppWindowConfig.IOwner o) : base(wnd, o)
        {
        }


        /// <summary>
        /// Modes other than Normal and TvWindow report the normal rectangle.
        /// </summary>
        public override UICRectInt GetCurrentWindowBoundsPxl()
        {
            switch (_State)
            {
                case EAppMainWindowFullScreenMode.Normal:
                    return _LastNormalBounds;

                case EAppMainWindowFullScreenMode.TvWindow:
                    return _TvWindowBounds;
            }
            return _LastNormalBounds;
        }

        /// <summary>
        /// Moves in any mode other than Normal or TvWindow are not recorded.
        /// </summary>
        public override void OnResizeOrMovePxl(UICRectInt p)
        {
            switch (_State)
            {
                case EAppMainWindowFullScreenMode.Normal:
                    _LastNormalBounds = p;
                    break;

                case EAppMainWindowFullScreenMode.TvWindow:
                    _TvWindowBounds = p;
                    break;
            }
        }

        /// <summary>
        /// Both rectangles are saved with the same current mode value, each under its own key.
        /// </summary>
        public override void Save()
        {
            base.Save();

            SaveRect(TvWindowKeyName, _TvWindowBounds, _State);
        }

        public override bool LoadPxl(UICRectInt currentDisplayPxl, out EAppMainWindowFullScreenMode state, out UICSizeInt defSizePxl, UICRectInt ownerWinPositionAndSize)
        {
            // The owner rectangle is ignored, and a fresh rectangle is passed, so the main window
            // is placed from the display alone.
            bool res = base.LoadPxl(currentDisplayPxl, out state, out defSizePxl, new UICRectInt());
            if (res)
            {
                // Applies only when a stored rectangle was accepted: Default discards it and
                // re-centres the default size in Normal mode, Fullscreen keeps the rectangle but
                // forces full screen, and any other option keeps what was stored.
                switch (Options.StartupWindowPosition)
                {
                    case Options.EStartupWindowPosition.Default: state = EAppMainWindowFullScreenMode.Normal; _LastNormalBounds = CalculMiddleOfRectPxl(currentDisplayPxl, CalculDefaultSizeOfMainWindowPxl(currentDisplayPxl), true); break;                  
                    case Options.EStartupWindowPosition.Fullscreen:
                        state = EAppMainWindowFullScreenMode.Fullscreen;
                        break;
                }
            }

            bool ignore = false;
            UICRectInt tvRect = this.CalculDefaultTvWindowRect(currentDisplayPxl);
            // The TV rectangle loads from its own key with the DPI-scaled default as fallback; its
            // stored mode and success flag are discarded.
            _TvWindowBounds = internalLoadWindowPositionPxl(tvRect, out EAppMainWindowFullScreenMode dummyState, ref ignore, TvWindowKeyName);

            return res;
        }

        #endregion

        /// <summary>
        /// Example: at scale 1.5 the 400x300 DIP default becomes 600x450 px, centred on
        /// 0,0,1920,1080 at left 660 and top 315.
        /// </summary>
        public UICRectInt CalculDefaultTvWindowRect(UICRectInt currentDisplay)
        {        
            double scale = GetScaleForPoint(currentDisplay.Left + currentDisplay.Width/2, currentDisplay.Top + currentDisplay.Height / 2);

            // defSize - in DIP
            int w = (int)(400 * scale);
            int h = (int)(300 * scale);

            // make rect center in display
            return new UICRectInt(currentDisplay.Left + (currentDisplay.Width - w) / 2, currentDisplay.Top + (currentDisplay.Height - h) / 2, w, h);
        }

    }
}
