using System;
using System.Collections.Generic;

namespace UIC
{
    /// <summary>
    /// Screen state of one app window: size in dip and pixels, density, orientation and the size
    /// class derived from them; plus the display format and menu widths shared by all windows.
    /// </summary>
    public class DisplayState
    {
        public enum EMenuWithMode { TV = 0, Epg2 = 1, Radio = 2, Scheduler = 3, None, NoExtPanel, VodInfo, ExtPanel }
        /// <summary>size class of the window, by its smaller side and its pixels</summary>
        public enum ESizeMode { Small = 0, Normal = 1, Large = 2, FourK = 3 }
        public enum EDisplayOrientation { Landscape, Portrait }

        public static EDisplayFormat DisplayFormat2 = EDisplayFormat.Phone;
        public static double OrigenalScaledDensity = 1;
        public static bool bAllowIgnoreSafeArea = false;
        public static bool IsOsSupportedDragAndDropWnd = false;

        public event Action OnChangeOrientation;

        readonly AppWindows.AppWindow _Owner;
        public float ScreenWidthDip { get; private set; }
        public float ScreenHeightDip { get; private set; }
        public double Density { get; private set; } = 1;
        public double ScreenWidthPixels { get { return ScreenWidthDip * Density; } }
        public double ScreenHeightPixels { get { return ScreenHeightDip * Density; } }
        public bool IsPortrait { get { return ScreenHeightDip > ScreenWidthDip; } }
        public ESizeMode SizeMode { get; private set; } = ESizeMode.Normal;
        /// <summary>phone-sized screen: menus and lists take the whole screen</summary>
        public bool bForceAllScreenOnSmallScreen { get { return DisplayFormat2 == EDisplayFormat.Phone || SizeMode == ESizeMode.Small; } }
        public bool IsMobilePortraitMode { get { return IsPortrait && bForceAllScreenOnSmallScreen; } }
        public bool bAllScreenMode { get { return bForceAllScreenOnSmallScreen || Options.GetChListOnAllScreen(_Owner); } }
        public bool bMinimumOsdInfo { get { return SizeMode == ESizeMode.Small || IsMobilePortraitMode; } }
        public bool bIsPossibleForExtWidthPanel { get { return !bForceAllScreenOnSmallScreen && ScreenWidthDip >= 640; } }

        public DisplayState(AppWindows.AppWindow owner)
        {
            _Owner = owner;
        }
        public void OnCreate()
        {
            UpdateScreenSize();
        }
        /// <summary>
        /// Reads the size from the platform (API.DisplayPlatformApi).
        /// </summary>
        public void UpdateScreenSize()
        {
            var api = PlatformDepended.API.DisplayPlatformApi;
            if (api == null)
                return;
            api.GetScreenSize(_Owner, out double w, out double h, out double density);
            if (density > 0)
                Density = density;
            UpdateScreenSize(w, h);
        }
        /// <summary>
        /// Stores the new size in dip; raises OnChangeOrientation when the orientation changed.
        /// </summary>
        public void UpdateScreenSize(double widthDip, double heightDip)
        {
            if (widthDip < 1 || heightDip < 1)
                return;
            bool wasPortrait = IsPortrait, first = ScreenWidthDip < 1;
            ScreenWidthDip = (float)widthDip;
            ScreenHeightDip = (float)heightDip;
            double min = Math.Min(widthDip, heightDip);
            if (Math.Max(ScreenWidthPixels, ScreenHeightPixels) >= 3000)
                SizeMode = ESizeMode.FourK;
            else if (min < 400)
                SizeMode = ESizeMode.Small;
            else if (min < 720)
                SizeMode = ESizeMode.Normal;
            else
                SizeMode = ESizeMode.Large;
            if (!first && wasPortrait != IsPortrait)
                OnChangeOrientation?.Invoke();
        }
        public int DipToPixels(double dip)
        {
            return (int)Math.Round(dip * Density);
        }
        public float PixelsToDip(double pixels)
        {
            return (float)(pixels / Density);
        }

        #region menu widths (Managers.MenuWidthCollection, saved in the OS ini)
        static Managers.MenuWidthCollection _MenuWidths;
        static Managers.MenuWidthCollection MenuWidths
        {
            get
            {
                if (_MenuWidths == null)
                {
                    var m = new Managers.MenuWidthCollection();
                    m.Load(Options.OsIni);
                    _MenuWidths = m;
                }
                return _MenuWidths;
            }
        }
        /// <summary>width of the menu as a fraction of the window</summary>
        public static float GetMenuWidth(AppWindows.AppWindow w, EMenuWithMode mode)
        {
            return MenuWidths.GetValue(w, mode);
        }
        public static void SetMenuWidth(AppWindows.AppWindow w, EMenuWithMode mode, float v)
        {
            MenuWidths.SetValue(w, mode, v);
        }
        #endregion

        static readonly HashSet<object> _KeepScreenOnOwners = new HashSet<object>();
        /// <summary>
        /// The screen stays on while any owner (a playback panel) asks for it.
        /// </summary>
        public static void SetKeepScreenOn(object owner, bool enabled)
        {
            bool on;
            lock (_KeepScreenOnOwners)
            {
                if (enabled)
                    _KeepScreenOnOwners.Add(owner);
                else
                    _KeepScreenOnOwners.Remove(owner);
                on = _KeepScreenOnOwners.Count > 0;
            }
            PlatformDepended.API.DisplayPlatformApi?.SetKeepScreenOn(on);
        }
    }
}
