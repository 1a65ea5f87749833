/*
 * Sets up the chrome of the main WinUI 3 window that hosts the MAUI app: the title bar, presenter
 * flags, DWM attributes, backdrop transparency and XAML theme brushes. Init runs the steps in
 * order: it collapses the title bar height, configures the overlapped presenter, picks how content
 * extends into the title bar, applies DWM attributes, makes the input bridge child window layered
 * when transparency is on, and pushes colors into application resources. Fullscreen repeats the
 * presenter and title bar part whenever the window state changes. The static flag
 * bNeedWindowsTitleBar is shared state read by Init, Fullscreen, EnableOsAppTitle and
 * GetToolbarHeightPx, so it should be set before Init runs.
 */
using CommonWin32;
using TALSALIA.Customization;
using CPC.ExternalPlayer.WinVLCPlayer;
using CPC.PlatformDepended;
using CPC.Shared;
using ChromelessTabbedBrowser;
using Microsoft.Maui.Platform;
using Microsoft.UI.Windowing;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.Web.WebView2.Core;
using PriroRel;
using System.Runtime.InteropServices;
using Windows.UI;
using Windows.UI.ViewManagement;
using static ProgSharedRes.MyColors;
using Color = System.Drawing.Color;
using PInvoke = CommonWin32.Win32Gui;

namespace PriroRel.WinUI3Windows {
    class WinUI3WindowSetup {
        /// <summary>
        /// When false, the OS title bar, minimize and maximize are all turned off and the toolbar
        /// height reported to core logic is 0.
        /// </summary>
        public static bool bNeedWindowsTitleBar = false;

        // Increment when changes are made, to confirm DLL is being built/loaded (shows in log header).
        internal const int ChromeRevision = 18;

        /// <summary>
        /// Writes a diagnostic header line with the assembly path, its last write time and whether
        /// title bar customization is supported; every failure is swallowed so logging never breaks
        /// startup.
        /// </summary>
        internal static void LogChromeVersion() {
            try {
                string path = typeof(WinUI3WindowSetup).Assembly.Location;
                string mtime = "";
                // If the file time can't be read, mtime stays empty and the header is still
                // logged.
                try { mtime = System.IO.File.GetLastWriteTime(path).ToString("yyyy-MM-dd HH:mm:ss"); } catch { }
                TALSALIA.UILog.Log("ChromeRev=" + ChromeRevision + " (Release) dll=" + mtime + " " + path);
                try {
                    bool custom = Microsoft.UI.Windowing.AppWindowTitleBar.IsCustomizationSupported();
                    // wantExtend is simply the negation of customSupported, matching the fallback
                    // EnableOsAppTitle takes when customization is unsupported.
                    TALSALIA.UILog.Log("TitlebarPath: customSupported=" + custom + " wantExtend=" + (!custom) + " os=" + Environment.OSVersion.Version?.ToString());
                } catch (Exception ex) { TALSALIA.UILog.Log("TitlebarPath check failed: " + ex.Message); }
            } catch { }
        }

        private static Grid s_Win10EmptyTitleBar;

        /// <summary>
        /// Class name of the child window found by GetDesktopChildSiteBridgeHwnd; the transparency
        /// setup in Init changes its extended style.
        /// </summary>
        private const string UIWin32HelperWindow = "Microsoft.UI.Content.DesktopChildSiteBridge";
        private const string UIWin32HelperNonClinet = "Non Client Input Sink Window";
        private const string UIWin32HelperReunion = "ReunionCaptionControlsWindow";

        /// <summary>
        /// Expects the window's presenter to be an OverlappedPresenter, since the cast result is
        /// used without a null check.
        /// </summary>
        public static void Init(WinUI3WindowManager m) {
            try {
                if(AppWindowTitleBar.IsCustomizationSupported()) {
                    // Collapsing is attempted only where customization is supported; any exception
                    // is logged and setup continues.
                    m.MauiWindow.TitleBar.PreferredHeightOption = TitleBarHeightOption.Collapsed;
                }
            }
            catch(Exception ex) {
                TALSALIA.UILog.Log("PreferredHeightOption crash: " + ex.ToString());
            }
            var presenter = m.MauiWindow.Presenter as OverlappedPresenter;
            presenter.IsAlwaysOnTop = false;
            presenter.IsResizable = true;
            // Minimize and maximize follow the title bar flag, so a chromeless window offers
            // neither button.
            presenter.IsMinimizable = bNeedWindowsTitleBar;
            presenter.IsMaximizable = bNeedWindowsTitleBar;
            presenter.SetBorderAndTitleBar(
                hasBorder: true,
                hasTitleBar: bNeedWindowsTitleBar);

            EnableOsAppTitle(m, bNeedWindowsTitleBar);
            ClearTitleBarDragRegions(m);
            DwmSetup(m.WinUI3Window, false);
            if(GlobalUI.bTransparentUiBackground) {
                // WS_EX_LAYERED is added only if missing, then the layer attributes are applied on
                // every call.
                var hwnd = GetDesktopChildSiteBridgeHwnd(m.WinUI3Window);
                uint ex_style = WinApiWrapper.GetWindowLong(hwnd, (int)Win32_WindowLongIndexFlags.GWL_EXSTYLE);
                if((ex_style & (uint)Win32_WindowExStyle.WS_EX_LAYERED) == 0) {
                    WinApiWrapper.SetWindowLong(hwnd, (int)Win32_WindowLongIndexFlags.GWL_EXSTYLE, new IntPtr(ex_style | (uint)Win32_WindowExStyle.WS_EX_LAYERED));
                }
                WinApiWrapper.SetLayeredWindowAttributes(hwnd, 0, 0, 1);
            }
            SetXamlColors();
        }

        /// <summary>
        /// Posts the update to the UI thread, so callers on any thread may use it and the brushes
        /// change after the call returns.
        /// </summary>
        public static void SetXamlColors() {
            TALSALIA.PlatformDepended.Sync.UIRunAsync(() => {
                var r = Microsoft.UI.Xaml.Application.Current.Resources;

                r["MenuBackgroundBrush"] = new SolidColorBrush(ProgSharedRes.MyColors.PopupMenuBackgroundColor.ToWindowsColor());
                r["HighlightedBackgroundBrush"] = new SolidColorBrush(ProgSharedRes.MyColors.FocusedColor.ToWindowsColor());
                r["NormalBorderBrush"] = new SolidColorBrush(ProgSharedRes.MyColors.PopupBorderColor2.ToWindowsColor());
                r["SolidMenuFontBrush"] = new SolidColorBrush(ProgSharedRes.MyColors.MainColor.ToWindowsColor());
                r["SolidMenuDisabledFontBrush"] = new SolidColorBrush(ProgSharedRes.MyColors.DisabledMainColor.ToWindowsColor());
                // Stores a font size rather than a brush under this key.
                r["CaptionFontSize"] = UIC.Dimentions.Font_Large;
            });
        }

        /// <summary>
        /// Returns the platform toolbar height in physical pixels so core logic never hardcodes it.
        /// </summary>
        public static int GetToolbarHeightPx(UIC.AppWindows.AppWindow w) {
            if(!bNeedWindowsTitleBar) {
                return 0;
            }
            // For example, with bNeedWindowsTitleBar true every window reports 48, regardless of
            // the window passed in.
            return 48;
        }

        public static void ClearTitleBarDragRegions(WinUI3WindowManager m) {
        }

        /// <summary>
        /// With en true, the MAUI title bar does not extend content while the XAML window does;
        /// with en false both stop extending unless customization is unsupported, in which case
        /// both extend and SetWin10EmptyTitleBar is called.
        /// </summary>
        private static void EnableOsAppTitle(WinUI3WindowManager w, bool en) {
            if(en) {
                w.MauiWindow.TitleBar.ExtendsContentIntoTitleBar = false;
                w.WinUI3Window.ExtendsContentIntoTitleBar = true;
            }
            else {
                w.WinUI3Window.ExtendsContentIntoTitleBar = false;
                w.MauiWindow.TitleBar.ExtendsContentIntoTitleBar = false;
                if(!AppWindowTitleBar.IsCustomizationSupported()) {
                    TALSALIA.UILog.Log("!IsCustomizationSupported");
                    w.WinUI3Window.ExtendsContentIntoTitleBar = true;
                    w.MauiWindow.TitleBar.ExtendsContentIntoTitleBar = true;
                    SetWin10EmptyTitleBar(w);
                }
            }
            // Styling depends on the global flag, not on en, so it is still applied when
            // Fullscreen passes en as false.
            if(bNeedWindowsTitleBar) {
                // Uses the second color of the gradient built with 255 as its argument.
                var color = ProgSharedRes.WFBackgroudManager.CreateGradientBackgroundColor(255)[1];
                w.MauiWindow.TitleBar.BackgroundColor = color.ToWindowsColor();
                w.MauiWindow.TitleBar.ButtonForegroundColor = ProgSharedRes.MyColors.MainColor.ToWindowsColor();
                w.MauiWindow.Title = "ProgDVB";
            }
        }

        internal static void SetWin10EmptyTitleBar(WinUI3WindowManager w) {
        }
        /// <summary>
        /// For example, Maximization gives enTb true with an Overlapped presenter, so the title bar
        /// is hidden even when bNeedWindowsTitleBar is true; a normal window with the flag true
        /// keeps it.
        /// </summary>
        public static void Fullscreen(WinUI3WindowManager w, UIC.PlatformDepended.EAppMainWindowFullScreenMode state) {
            // enTb is true in fullscreen or maximization.
            var enTb = state == UIC.PlatformDepended.EAppMainWindowFullScreenMode.Fullscreen || state == UIC.PlatformDepended.EAppMainWindowFullScreenMode.Maximization;
            w.MauiWindow.SetPresenter(state == UIC.PlatformDepended.EAppMainWindowFullScreenMode.Fullscreen ? AppWindowPresenterKind.FullScreen : AppWindowPresenterKind.Overlapped);
            var presenter = w.MauiWindow.Presenter as OverlappedPresenter;
            // In FullScreen mode the presenter is not overlapped, so the cast gives null and the
            // border and title bar calls are skipped.
            if(presenter != null) {
                presenter.SetBorderAndTitleBar(true, bNeedWindowsTitleBar && !enTb);
                presenter.IsResizable = true;
            }
            EnableOsAppTitle(w, !enTb && bNeedWindowsTitleBar);
        }

        /// <summary>
        /// Windows Desktop DWM Settings. 
        /// We don't hide the title an well as the borders until maximization or fullscreen.
        /// </summary>
        public static void DwmSetup(Microsoft.UI.Xaml.Window w, bool hideTitleAndBorder) {
            try {
                try {
                    // Passes 1 when hiding, 0 otherwise; the size argument is four bytes, matching
                    // the uint.
                    uint CornerPreferenceOff = (uint)(hideTitleAndBorder ? 1 : 0);
                    Dwm.DwmSetWindowAttribute(
                        w.GetWindowHandle(),
                        Dwm.DWMWINDOWATTRIBUTE.DWMWA_WINDOW_CORNER_PREFERENCE,
                        ref CornerPreferenceOff,
                        (uint)Marshal.SizeOf(typeof(int)));
                }
                catch { }

                // Each attribute has its own try block, so a failure on one does not stop the
                // other.
                try {
                    uint ColorNone = 0;
                    Dwm.DwmSetWindowAttribute(
                        w.GetWindowHandle(),
                        Dwm.DWMWINDOWATTRIBUTE.DWMWA_CAPTION_COLOR,
                        ref ColorNone,
                        (uint)Marshal.SizeOf(typeof(int)));
                }
                catch { }
            }
            catch(Exception ex) {
                TALSALIA.UILog.Log("DwmSetup Error! " + ex.ToString());
            }
        }
        public static void OnStop() {
        }
        /// <summary>
        /// Returns the first child of the top-level window with that class name, or IntPtr.Zero if
        /// none is found.
        /// </summary>
        public static IntPtr GetDesktopChildSiteBridgeHwnd(Microsoft.UI.Xaml.Window w) {
            return PInvoke.FindWindowEx(w.GetWindowHandle(), 0, UIWin32HelperWindow, null);
        }

        public static void SetTransparent(Microsoft.UI.Xaml.Window window, bool isTransparent) {
            try {
                // With transparency turned off globally, the request is overridden and the
                // transparent tint backdrop is always applied.
                if(!GlobalUI.bTransparentUiBackground) {
                    isTransparent = true;
                }
                if(isTransparent) {
                    window.SystemBackdrop = new WinUIEx.TransparentTintBackdrop();
                    Dwm.DwmDisableBlurBehindWindow(window.GetWindowHandle());
                }
                else {
                    window.SystemBackdrop = null;
                }
            }
            catch(Exception ex) {
                TALSALIA.UILog.Log("SetTransparent Error! " + ex.ToString());
            }
        }
        /// <summary>
        /// A zero handle is ignored; otherwise the style bits in the mask are cleared.
        /// </summary>
        public static void RemoveCaption(IntPtr hwnd) {
            if(hwnd == IntPtr.Zero) {
                return;
            }
            uint _Style = WinApiWrapper.GetWindowLong(hwnd, (int)Win32_WindowLongIndexFlags.GWL_STYLE);
            _Style = _Style & ~(uint)0x00C00000;
            WinApiWrapper.SetWindowLong(hwnd, (int)Win32_WindowLongIndexFlags.GWL_STYLE, new IntPtr(_Style));
            // SWP_FRAMECHANGED makes the frame get recalculated with the new style, while the
            // other flags keep position, size and Z order unchanged.
            PInvoke.SetWindowPos(hwnd, IntPtr.Zero, 0, 0, 0, 0, Win32_SWPFlags.SWP_FRAMECHANGED | Win32_SWPFlags.SWP_NOMOVE | Win32_SWPFlags.SWP_NOSIZE | Win32_SWPFlags.SWP_NOZORDER);
        }
    }
}
