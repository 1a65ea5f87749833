#if WINDOWS
using PriroRel.WinUI3Windows;
using PriroRel.WinUI3Windows.PlatformDependedCode;
using WinRT.Interop;
using Microsoft.UI.Xaml.Controls;
#endif
using System.Linq;
using System;
using System.Runtime.InteropServices;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Platform;
#if WINDOWS
using Microsoft.UI.Xaml;
#endif
using CommonWin32;
using UIC;
using UIC.AppWindows;

namespace PriroRel.FtvAppWindows
{
    /// <summary>
    /// Manages child app windows on top of the shared AppWindowsManager: opening them centred,
    /// optionally blocking the owner while open, closing them, and applying skin and colour theme.
    /// </summary>
    class AppWindowsManagerForms: UIC.AppWindows.AppWindowsManager
    {
        const bool bOnlyOneWindowActive = false;//Если true, то пока открыто модальное окно другие окна не активируются - ошибка в Maui и в WindowUi3

        AppWindowContentPage _InitCP;
        MultiAppWindow.EWCID _InitID;

        [DllImport("user32.dll", SetLastError = true)]
        static extern bool EnableWindow(IntPtr hWnd, bool bEnable);

#if WINDOWS
        public override AppWindow CreateChildAppWindow(MultiAppWindow.EWCID id, bool modal)
        {
            // The id and page are stored in fields because SecondWindow_OnAfterInit reads them
            // later; a second call before that handler runs would overwrite them for the first
            // window.
            _InitID = id;
            _InitCP = new AppWindowContentPage();
            MyMauiWinUI3Window Window2 = new MyMauiWinUI3Window(new MyNavigationPage(_InitCP), false);
            Window2.MyMauiWinUI3WindowHandler.OnAfterInit += SecondWindow_OnAfterInit;

            // The owner is the window current at the time of the call; its handle is what gets
            // disabled for a modal child and re-enabled when the child is destroyed.
            var ownerWindowApi = (CurrentWindow as AppWindowForms).OsWindowApi as WinUI3OsWindowApi;

            var size = AppWindowConfig.GetDefaultSizeDIP(id);
            // A width of zero or less means no default size is configured, so the window keeps its
            // own size.
            if (size.Width > 0)
            {
                Window2.Width = size.Width;
                Window2.Height = size.Height;
            }

            // Centres on the screen in DIPs, clamped at 0 so a window larger than the screen
            // starts at the left or top edge, e.g. a screen 1920 wide and a window 800 wide gives
            // X = 560.
            Window2.X = Math.Max(0, MainWindow.DisplayState.ScreenWidthDip / 2 - Window2.Width / 2);
            Window2.Y = Math.Max(0, MainWindow.DisplayState.ScreenHeightDip / 2 - Window2.Height / 2);

            // The owner is re-enabled on every destroy, modal or not, so a modal child never
            // leaves its owner disabled; errors are swallowed because the owner may already be
            // gone.
            Window2.Destroying += (s, args) =>
            {
                try
                {
                    IntPtr hWnd = WindowNative.GetWindowHandle(ownerWindowApi.WinUI3Window);
                    if (hWnd != IntPtr.Zero)
                    {
                        WinApiWrapper.EnableWindow(hWnd, true);
                    }
                }
                catch (Exception ex)
                {
                }
            };

            if (modal)
            {
                WinApiWrapper.EnableWindow(ownerWindowApi.WinUI3Window.GetWindowHandle(), false);
            }

            // The returned MyAppWindow is only filled in by SecondWindow_OnAfterInit, so it may
            // still be null if the handler has not run by the time OpenWindow returns.
            Microsoft.Maui.Controls.Application.Current.OpenWindow(Window2);

            return _InitCP.MyAppWindow;
        }
        void SecondWindow_OnAfterInit(object sender, EventArgs e)
        {
            var mg = ((sender as MyMauiWinUI3WindowHandler));
            if (mg == null)
                return;
            // Order matters: the app window must exist before FirstInit, the caption, the theme
            // and registration, since each of these uses MyAppWindow.
            _InitCP.CreateAppWindow(mg, _InitID);
            _InitCP.FirstInit(mg);
            _InitCP.MyAppWindow.PlatformDependedWindowApi.IAppMainWindow_SetAppCaption(null, MultiAppWindow.GetCaption(_InitID));
            _InitCP.MyAppWindow.ApplySkinAndTheme();
            AddChildWindow(_InitCP.MyAppWindow);

            var h1 = ((AppWindowsManager.MainWindow as AppWindowForms).OsWindowApi).GetWindowHandle();
            var h2 = _InitCP.MyAppWindow.OsWindowApi.GetWindowHandle();
            if (h2 != IntPtr.Zero)
            {
                // Setting GWLP_HWNDPARENT makes the main window the owner of the child, which
                // keeps the child above it; this is skipped when the child handle is not yet
                // available.
                WinApiWrapper.SetWindowLong(h2, (-8)/*GWLP_HWNDPARENT*/, h1);
            }
            //parent has a ZX_Order, it needs a focus
            ActiveWindow(_InitCP.MyAppWindow);
        }
#else
        /// <summary>
        /// Child windows are made only by the Windows head; elsewhere no second window is opened
        /// and the caller gets null, as from the base manager.
        /// </summary>
        public override AppWindow CreateChildAppWindow(MultiAppWindow.EWCID id, bool modal)
        {
            return base.CreateChildAppWindow(id, modal);
        }
#endif

        public override void CloseChildAppWindow2(AppWindow w)
        {
            var w1 = w as AppWindowForms;
            if (w1 != null)
            {
#if WINDOWS
                var ownerWindowApi = (w1).OsWindowApi as WinUI3OsWindowApi;
                if (ownerWindowApi != null)
                {
                    ownerWindowApi.WinUI3Window.Close();
                }
#else
                // Elsewhere the platform window API of the child closes it.
                w1.OsWindowApi?.AsyncCloseWindow();
#endif
            }
        }

        /// <summary>
        /// The view argument is not used; this always returns the current window.
        /// </summary>
        public static AppWindowForms FindAppWindowForView(View w)
        {
            return CurrentWindow as AppWindowForms;
        }

        public override void ApplySkinAndTheme()
        {
            PriroRel.Code.SkinManagerForms._m.ApplySkin();
            // The first flag is true for both the Grey and Black schemes; the last is true only
            // for Light.
            ProgSharedRes.MyColors.OnColorScheme(
                UIC.Options.ColorScheme == UIC.Options.EColorScheme.Grey || UIC.Options.ColorScheme == UIC.Options.EColorScheme.Black,
                UIC.Options.bHiContrastFocus,
                UIC.Options.ColorScheme == UIC.Options.EColorScheme.Light
                );
            PriroRel.Code.SkinManagerForms._m.UpdateAppBackgroudColor();
            FtvPlatformDepended.PlatformUI.OnApplyTheme();
            // The skin and colours are applied before the base call, so whatever the base does
            // sees the new theme.
            base.ApplySkinAndTheme();
        }


    }
}
