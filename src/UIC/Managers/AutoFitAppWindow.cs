using System;
using TALSALIA.Engines;

namespace UIC.Managers
{
    /// <summary>
    /// Fits the main window to the video size: a zoom in percent (50..200) or -2 (keep the width) /
    /// -1 (keep the height); optionally again after every channel change. Exists only where the
    /// platform can size the window (GlobalUI.bPossibleAutoFitAppWindow).
    /// </summary>
    public class AutoFitAppWindow
    {
        const string Key = "AppWindowFit";
        static AutoFitAppWindow _Inst;
        public static AutoFitAppWindow _m
        {
            get
            {
                if (_Inst == null && TALSALIA.Customization.GlobalUI.bPossibleAutoFitAppWindow)
                    _Inst = new AutoFitAppWindow();
                return _Inst;
            }
        }

        public int ZoomValue { get; private set; }
        public bool bAutoSizeAppWindow { get; private set; }

        AutoFitAppWindow()
        {
            ZoomValue = Options.OsIni.ReadInt(Key, "Zoom", 100);
            bAutoSizeAppWindow = Options.OsIni.ReadBool(Key, "Auto", false);
            Main.OnAfterChannelOrFileChange += (graph, ch, fname, isFile, isCurrent, usedEngine) =>
            {
                if (bAutoSizeAppWindow && isCurrent)
                    TALSALIA.PlatformDepended.Sync?.UIRunAsync(() => Apply());
            };
        }
        public bool SetZoom(int v)
        {
            ZoomValue = v;
            Options.OsIni.WriteInt(Key, "Zoom", v);
            return Apply();
        }
        public bool SwitchAuto()
        {
            bAutoSizeAppWindow = !bAutoSizeAppWindow;
            Options.OsIni.WriteBool(Key, "Auto", bAutoSizeAppWindow);
            return !bAutoSizeAppWindow || Apply();
        }
        /// <summary>
        /// Sizes the main window for the video now; false when there is no video size yet.
        /// </summary>
        public bool Apply()
        {
            var w = AppWindows.AppWindowsManager.MainWindow?.PlatformDependedWindowApi;
            if (w == null || !w.IAppMainWindow_IsAppWindowSizeSupported())
                return false;
            var mi = Main.CurrentGraph_GetMediaInfo();
            if (mi == null || mi.m_Width <= 0 || mi.m_Height <= 0)
                return false;
            int vw, vh;
            if (ZoomValue > 0)
            {
                vw = mi.m_Width * ZoomValue / 100;
                vh = mi.m_Height * ZoomValue / 100;
            }
            else
            {
                var cur = w.IAppMainWindow_GetAppWindowSize();
                if (cur == null)
                    return false;
                if (ZoomValue == -2)
                {
                    vw = cur.Width;
                    vh = vw * mi.m_Height / mi.m_Width;
                }
                else
                {
                    vh = cur.Height;
                    vw = vh * mi.m_Width / mi.m_Height;
                }
            }
            w.IAppMainWindow_SetAppWindowSize(vw, vh);
            return true;
        }
    }
}
