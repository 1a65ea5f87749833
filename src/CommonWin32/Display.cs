/*
 * Windows helpers built on Win32 calls through P/Invoke. They read a window's DPI from its device
 * context, turn that DPI into a scale relative to 96 DPI, and read the desktop work area as a
 * UICRect.
 */
using Microsoft.Maui.Graphics;
using System;
using System.Drawing.Text;
using System.Runtime.InteropServices;
using UIC;

namespace CommonWin32
{
    public class Display
    {
        private const Int32 LOGPIXELSX = 88; // Logical pixels/inch in X
        private const Int32 LOGPIXELSY = 90; // Logical pixels/inch in Y
        private const uint SPI_GETWORKAREA = 0x0030;

        [DllImport("gdi32.dll")]
        static extern Int32 GetDeviceCaps(IntPtr hDc, Int32 nIndex);

        [DllImport("user32.dll")]
        static extern IntPtr GetDC(IntPtr hWnd);

        [DllImport("user32.dll")]
        static extern Int32 ReleaseDC(IntPtr hWnd, IntPtr hDc);

        [DllImport("user32.dll", EntryPoint = "SystemParametersInfo", SetLastError = true)]
        static extern bool SystemParametersInfo(uint uiAction, uint uiParam, out WinApiWrapper.WIN32RECT pvParam, uint fWinIni);

        /// <summary>
        /// The device context is released after both values are read. If GetDC fails, both axes
        /// report 96 and the result is false.
        /// </summary>
        public static bool GetDPI(IntPtr hwnd, out int x, out int y)
        {
            IntPtr dc = GetDC(hwnd);
            if (dc != IntPtr.Zero)
            {
                x = GetDeviceCaps(dc, LOGPIXELSX);
                y = GetDeviceCaps(dc, LOGPIXELSY);
                ReleaseDC(hwnd, dc);
                return true;
            }
            else
            {
                x = 96;
                y = 96;
                return false;
            }
        }

        /// <summary>
        /// GetDPI's result is ignored, so a failed lookup gives the 96 DPI fallback and a density
        /// of 1.
        /// </summary>
        public static double GetDisplayDensity(IntPtr wnd)
        {
            try
            {
                int dpi_x, dpi_y;
                Display.GetDPI(wnd, out dpi_x, out dpi_y);
                // The larger axis wins: at 144 DPI on both axes this gives 144 / 96 = 1.5.
                return Math.Max(dpi_x, dpi_y) / 96.0;
            }
            catch
            {
            }
            return 1;
        }

        public static UICRect GetDesktopRect()
        {
            WinApiWrapper.WIN32RECT rt = new WinApiWrapper.WIN32RECT();
            // SPI_GETWORKAREA gives the primary desktop area without the taskbar. If the call
            // fails, UICRect.Zero is returned instead.
            if (!SystemParametersInfo(SPI_GETWORKAREA, 0, out rt, 0))
                  return UICRect.Zero;

            return UICRect.FromLTRB(rt.left, rt.top, rt.right, rt.bottom);
        }
    }
}
