using Microsoft.Maui.Platform;
using Microsoft.UI.Xaml.Controls;
using System;
using UIC;
using UIC.AppWindows;
using UIC.PlatformDepended;
using UIC.UIControls;
using Windows.Graphics;
using WinUIEx;

namespace PriroRel.WinUI3Windows;

/// <summary>
/// Owns one lazily created Win32 child window that serves as the parent for video output, sized to
/// the main window in physical pixels.
/// </summary>
internal class WinUI3VlcOwerWindow
{
    /// <summary>
    /// Parent for video wondow
    /// </summary>
    private nint _WindowHandle = IntPtr.Zero;

    private MyMauiWinUI3WindowHandler _MyMauiWinUI3Window;

    public WinUI3VlcOwerWindow (MyMauiWinUI3WindowHandler w)
    {
        _MyMauiWinUI3Window = w;
    }

    /// <summary>
    /// Create window handle for all app
    /// </summary>
    /// <returns></returns>
    public nint GetWindowHandle ()
    {
        CreateIfNeed();
        return _WindowHandle;
    }

    void CreateIfNeed ()
    {
        // The handle is created at most once; later calls reuse it until OnDestroy clears it.
        if (_WindowHandle != IntPtr.Zero)
        {
            return;
        }

        //Создаем родительское окно для VLC
        {
            _WindowHandle = CommonWin32.Win32Gui.MyCreateWindow(_MyMauiWinUI3Window.WinUI3Window.GetWindowHandle(), "ProgVlcOwnerWndHost");

            var uw = _MyMauiWinUI3Window.WinUI3Window.GetWindow();
            // Placed at the bottom of the Z order and without activation so the host never covers
            // or takes focus from the MAUI content; the DIP size is converted to pixels because
            // SetWindowPos works in physical pixels.
            CommonWin32.Win32Gui.SetWindowPos(_WindowHandle, CommonWin32.Win32Gui.HWND_BOTTOM,
                0, 0, _MyMauiWinUI3Window.OwnerAppWindow.DisplayState.DipToPixels(uw.Width), _MyMauiWinUI3Window.OwnerAppWindow.DisplayState.DipToPixels(uw.Height), CommonWin32.Win32Gui.SWP_NOACTIVATE);
        }
    }


    /// <summary>
    /// Уничтожить контейнер прогДВБ
    /// </summary>
    public void OnDestroy ()
    {
        if (_WindowHandle != IntPtr.Zero)
        {
            //АТТЕНЦИЯ ВАЖНО возможна ошибка, если еще VLC использует родительское окно
            CommonWin32.Win32Gui.DestroyWindow(_WindowHandle);
            // Cleared so a later GetWindowHandle creates a fresh window instead of returning a
            // destroyed handle.
            _WindowHandle = IntPtr.Zero;
        }
    }

    /// <summary>
    /// Изменить размер родительского окна под размер основного окна
    /// </summary>
    /// <param name="width"></param>
    /// <param name="height"></param>
    public void OnSize (double width, double height)
    {
        // Before the host exists there is nothing to resize; it takes its size from the main
        // window when first created.
        if (_WindowHandle != IntPtr.Zero)
        {
            CommonWin32.Win32Gui.SetWindowPos(_WindowHandle, CommonWin32.Win32Gui.HWND_BOTTOM,
                0, 0, _MyMauiWinUI3Window.OwnerAppWindow.DisplayState.DipToPixels(width), _MyMauiWinUI3Window.OwnerAppWindow.DisplayState.DipToPixels(height), CommonWin32.Win32Gui.SWP_NOACTIVATE);
        }
    }
}
