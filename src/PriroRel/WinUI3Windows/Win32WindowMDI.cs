/*
 * Subclasses a Win32 window procedure so that selected messages can be changed before or after the
 * previous procedure runs. Win32WindowProcBase swaps in a delegate and forwards messages to the
 * old procedure. Win32WindowMDI, built on it, enforces a minimum track size taken from the
 * handler, extends the client area upward into the top frame, and can restyle the frame and
 * corners.
 */
using UIC;
using CommonWin32;
using System.Runtime.InteropServices; // Marshal

namespace PriroRel.WinUI3Windows;

public class Win32WindowMDI : Win32WindowProcBase
{
    MyMauiWinUI3WindowHandler _MyMauiWinUI3Window;

    internal Win32WindowMDI(MyMauiWinUI3WindowHandler m) : base(m.WinUI3WindowHandle)
    {
        _MyMauiWinUI3Window = m;
    }

    public virtual IntPtr GetVideoParentWindowHandle()
    {
        return IntPtr.Zero;
    }

    public void SetBroderStyle()
    {
        // Clears the style bits outside the mask and asks DWM for the corner preference value. It
        // then forces a frame recalculation without moving, resizing or activating the window, so
        // the changed style takes effect.
        IntPtr hwnd = _MyMauiWinUI3Window.WinUI3WindowHandle;

        uint winStyle = WinApiWrapper.GetWindowLong(hwnd, WinApiWrapper.GWL_STYLE);
        // du kan tilføje eller fjerne broderstyles og caption
        winStyle &= 0xFF30FFFF;
        WinApiWrapper.SetWindowLong(hwnd, WinApiWrapper.GWL_STYLE, (IntPtr)winStyle);

        uint v = 1;
        Dwm.DwmSetWindowAttribute(hwnd, Dwm.DWMWINDOWATTRIBUTE.DWMWA_WINDOW_CORNER_PREFERENCE, ref v, 4);
        Win32Gui.SetWindowPos(hwnd, IntPtr.Zero, 0, 0, 0, 0, Win32Gui.SWP_NOMOVE | Win32Gui.SWP_NOSIZE | Win32Gui.SWP_NOZORDER | Win32Gui.SWP_NOACTIVATE | Win32Gui.SWP_FRAMECHANGED); // do not activate, and re-style frame      
    }

    protected override IntPtr MyWindowProc(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam)
    {
        if (Msg == WinApiWrapper.WM_GETMINMAXINFO)
        {
            // Only the minimum track size is changed; the message then falls through to the
            // previous procedure carrying the edited structure.
            WinApiWrapper.MINMAXINFO mmi = Marshal.PtrToStructure<WinApiWrapper.MINMAXINFO>(lParam);
            mmi.ptMinTrackSize.X = _MyMauiWinUI3Window.MinWindowWidthPxl;
            mmi.ptMinTrackSize.Y = _MyMauiWinUI3Window.MinWindowHeightPxl;
            Marshal.StructureToPtr(mmi, lParam, true);
        }
        else if (Msg == WinApiWrapper.WM_NCCALCSIZE && wParam != IntPtr.Zero)
        {
            IntPtr p = base.MyWindowProc(hWnd, Msg, wParam, lParam);
            if (p == IntPtr.Zero)
            {
                WinApiWrapper.WIN32RECT t = Marshal.PtrToStructure<WinApiWrapper.WIN32RECT>(lParam);
                double density = Display.GetDisplayDensity(hWnd);
                t.top -= (int)(6 * density);
                Marshal.StructureToPtr(t, lParam, false);
            }
            return p;
        }

        return base.MyWindowProc(hWnd, Msg, wParam, lParam);
    }
}

public class Win32WindowProcBase
{
    /// <summary>
    /// Held in a field so the delegate is not garbage collected while Windows still calls the
    /// function pointer made from it.
    /// </summary>
    WinApiWrapper.WinProc _NewWndProc;
    IntPtr _OldWndProc = IntPtr.Zero;

    internal Win32WindowProcBase(IntPtr hwnd)
    {
        _NewWndProc = new WinApiWrapper.WinProc(MyWindowProc);
        // SetWindowLong returns the previous procedure, and every unhandled message is forwarded
        // to it.
        _OldWndProc = WinApiWrapper.SetWindowLong(hwnd, WinApiWrapper.GWLP_WNDPROC, Marshal.GetFunctionPointerForDelegate(_NewWndProc));
    }

    protected virtual IntPtr MyWindowProc(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam)
    {
        // An exception from the previous procedure is logged, and the message is reported as
        // returning zero.
        try
        {
            return WinApiWrapper.CallWindowProc(_OldWndProc, hWnd, Msg, wParam, lParam);
        }
        catch (Exception ex)
        {
            TALSALIA.UILog.Log(ex.ToString());
        }

        return IntPtr.Zero;
    }
}
