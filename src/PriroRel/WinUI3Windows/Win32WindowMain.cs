/*
 * Extends the MDI subclassing for the main window by also subclassing its DesktopChildSiteBridge
 * child, which is made layered and translucent. It answers background, paint, user and composition
 * messages. When the global transparent-background flag is set, erase and paint messages are
 * swallowed so nothing is drawn over the backdrop. WM_USER messages go to the engine platform API
 * when one exists.
 */
using CommonWin32;
using TALSALIA.Engines.ProgEngine;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using WinUIEx;

namespace PriroRel.WinUI3Windows;

public class Win32WindowMain : Win32WindowMDI
{
    /// <summary>
    /// This field references the child-window subclass, so it stays reachable as long as this
    /// object is.
    /// </summary>
    Win32WindowChildOdMain _Win32WindowChildOdMain;
    IntPtr _hMainWnd;

    internal Win32WindowMain(MyMauiWinUI3WindowHandler m) : base(m)
    {
        _hMainWnd = m.WinUI3WindowHandle;
        // The bridge window is found by its class name as a direct child of the main window.
        _Win32WindowChildOdMain = new Win32WindowChildOdMain(GetDesktopChildSiteBridgeHwnd(_hMainWnd));
		SetTransparent(m.WinUI3Window, true);
	}

    /// <summary>
    /// Video is parented to the main window itself, whereas the MDI base returns no handle.
    /// </summary>
    public override IntPtr GetVideoParentWindowHandle()
    {
        return _hMainWnd;
    }

    protected override IntPtr MyWindowProc(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam)
    {
        switch (Msg)
        {
            case WinApiWrapper.WM_ERASEBKGND:
                // Returning 1 reports the background as erased, so the default erase is skipped.
                if (TALSALIA.Customization.GlobalUI.bTransparentUiBackground)
                    return (IntPtr)1;
                break;
            case 0x0400: // WM_USER
                {
                    var engineapi = EnginePlatformApiCPCImp.GetEnginePlatformApi();
                    // The engine's return value becomes the message result; without an engine, the
                    // message is answered with 1.
                    if (engineapi != null)
                        return engineapi.EnAPI_SendWmMessage((int)Msg, wParam, lParam);

                    return 1;
                }
        }

        return base.MyWindowProc(hWnd, Msg, wParam, lParam);
    }

    static IntPtr GetDesktopChildSiteBridgeHwnd(IntPtr hwnd)
    {
        return CommonWin32.Win32Gui.FindWindowEx(hwnd, IntPtr.Zero, "Microsoft.UI.Content.DesktopChildSiteBridge", null);
    }

    public static void SetTransparent(Microsoft.UI.Xaml.Window window, bool isTransparent)
    {
        try
        {
            // With the flag off, isTransparent is forced to true, so the else branch runs only
            // when the flag is set and the caller passes false.
            if (!TALSALIA.Customization.GlobalUI.bTransparentUiBackground)
                isTransparent = true;
            if (isTransparent)
            {
                IntPtr hwnd = Microsoft.Maui.Platform.WindowExtensions.GetWindowHandle(window);
                IntPtr hDesktopChildSiteBridgeHwnd = GetDesktopChildSiteBridgeHwnd(hwnd);
                if (hDesktopChildSiteBridgeHwnd != IntPtr.Zero)
                {
                    // WS_EX_LAYERED is added only when it is missing, and then the layered alpha
                    // is set to 20 out of 255 through LWA_ALPHA.
                    uint WindowLong = WinApiWrapper.GetWindowLong(hDesktopChildSiteBridgeHwnd, WinApiWrapper.GWL_EXSTYLE);
                    if ((WindowLong & WinApiWrapper.WS_EX_LAYERED) == 0)
                        WinApiWrapper.SetWindowLong(hDesktopChildSiteBridgeHwnd, WinApiWrapper.GWL_EXSTYLE, (IntPtr)(WindowLong | WinApiWrapper.WS_EX_LAYERED));

                    WinApiWrapper.SetLayeredWindowAttributes(hDesktopChildSiteBridgeHwnd, 0, 20, WinApiWrapper.LWA_ALPHA);
                }

                // A transparent tint backdrop replaces any system backdrop, and DWM blur-behind is
                // turned off. Exceptions in any step are logged and not rethrown.
                window.SystemBackdrop = new TransparentTintBackdrop();
                CommonWin32.Dwm.DwmDisableBlurBehindWindow(hwnd);
            }
            else
                window.SystemBackdrop = null;
        }
        catch (Exception ex)
        {
            TALSALIA.UILog.Log("SetTransparent Error! " + ex.ToString());
        }
    }
}

/// <summary>
/// Subclasses the content bridge child window so its erase, paint and composition messages can be
/// intercepted.
/// </summary>
public class Win32WindowChildOdMain : Win32WindowProcBase
{
    internal Win32WindowChildOdMain(IntPtr hwnd) : base(hwnd)
    {
    }

    protected override IntPtr MyWindowProc(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam)
    {
        switch (Msg)
        {
            case WinApiWrapper.WM_ERASEBKGND:
                if (TALSALIA.Customization.GlobalUI.bTransparentUiBackground)
                    return (IntPtr)1;
                break;
            case WinApiWrapper.WM_PAINT:
                if (TALSALIA.Customization.GlobalUI.bTransparentUiBackground)
                {
                    // ValidateRect with a null rectangle marks the whole client area valid without
                    // painting, so Windows stops sending WM_PAINT for it.
                    WinApiWrapper.ValidateRect(hWnd, IntPtr.Zero);
                    return 0;
                }
                break;
            // Returned without calling the previous procedure, whatever the transparency flag.
            case 0x031E: // WM_DWMCOMPOSITIONCHANGED
                return IntPtr.Zero; // message handled 
        }

        return base.MyWindowProc(hWnd, Msg, wParam, lParam); 
    }

}
