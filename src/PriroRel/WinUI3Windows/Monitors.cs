/*
 * Enumerates display monitors through the Win32 EnumDisplayMonitors callback and checks whether a
 * rectangle overlaps any of them. GetScreens resets a shared static list, and MonitorEnumProc
 * appends one Screen per monitor whose info could be read. The list is therefore complete only
 * once the enumeration call returns.
 */
using System;
using System.Collections.Generic;
using Win32;

namespace PriroRel.WinUI3Windows;

static class Monitors
{
    /// <summary>
    /// Rebuilt on every GetScreens call and filled by the callback, so it is state shared between
    /// the two.
    /// </summary>
    static List<Screen> Screens;

    internal static List<Screen> GetScreens()
    {
        Screens = new List<Screen>();

        NativeMethods.DisplayDevicesMethods.EnumMonitorsDelegate iDelegate = MonitorEnumProc;
        NativeMethods.DisplayDevicesMethods.EnumDisplayMonitors(
            IntPtr.Zero, IntPtr.Zero, iDelegate, IntPtr.Zero);

        return Screens;
    }

    /// <summary>
    /// Insets the rectangle's left and top by 20 pixels while keeping its right and bottom edges,
    /// then returns true if that area touches any monitor, edges included. For example, Left 100,
    /// Top 50, Width 800, Height 600 gives x0 120, y0 70, x1 900, y1 650. A width or height of 20
    /// or less returns false before any monitor is queried.
    /// </summary>
    internal static bool CheckPxl(UIC.UICRectInt rect)
    {
        var x0 = rect.Left + 20;
        var y0 = rect.Top + 20;
        var x1 = rect.Width - 20 + x0;
        var y1 = rect.Height - 20 + y0;

        if (x0 >= x1 || y1 <= y0)
            return false;

        foreach (var s in GetScreens())
        {
            if (s.Top <= y1 && s.Top + s.Height >= y0 && s.Left + s.Width >= x0 && s.Left <= x1)
                return true;
        }

        return false;
    }

    static bool MonitorEnumProc(IntPtr hMonitor,
        IntPtr hdcMonitor, NativeMethods.DisplayDevicesMethods.RECT rect,
        IntPtr dwData)
    {
        NativeMethods.DisplayDevicesMethods.MONITORINFO mi = new NativeMethods.DisplayDevicesMethods.MONITORINFO();
        if (NativeMethods.DisplayDevicesMethods.GetMonitorInfo(hMonitor, mi))
        {
            // Bit 1 of dwFlags marks the primary monitor, and Math.Abs keeps the width and height
            // non-negative.
            Screens.Add(new Screen((mi.dwFlags & 1) == 1, mi.rcMonitor.Left, mi.rcMonitor.Top,
                Math.Abs(mi.rcMonitor.Right - mi.rcMonitor.Left),
                Math.Abs(mi.rcMonitor.Bottom - mi.rcMonitor.Top)));
        }
        // Returning true continues the enumeration to the next monitor.
        return true;
    }

    internal sealed class Screen
    {
        internal bool IsPrimary;
        internal int Left;
        internal int Top;
        internal int Width;
        internal int Height;

        internal Screen(bool primary, int x, int y, int w, int h)
        {
            IsPrimary = primary;
            Left = x;
            Top = y;
            Width = w;
            Height = h;
        }
    }
}
