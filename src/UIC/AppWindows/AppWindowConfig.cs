/*
 * Persists and restores a window's bounds and full-screen mode per window class, storing each as
 * one colon-separated string in Options.OsIni under a shared folder, keyed by the class's text
 * alias. LoadPxl first computes a default rectangle: it is scaled from the display, capped to a
 * per-class DIP size for non-main windows, and placed over the owner window when one is given.
 * internalLoadWindowPositionPxl then swaps that default for the stored rectangle if the stored
 * value parses and passes the owner's monitor check. After loading, OnResizeOrMovePxl keeps the
 * normal-mode bounds in memory, and SwitchMode3 or an explicit Save writes them out.
 */
using System;
using UIC.PlatformDepended;

namespace UIC.AppWindows
{
  public class AppWindowConfig
  {
        /// <summary>
        /// Supplies the monitor check used when restoring; it must be non-null whenever a stored
        /// rectangle is found, because internalLoadWindowPositionPxl calls it directly.
        /// </summary>
        protected IOwner Owner = null;
        /// <summary>
        /// May be null, and the config then acts as the main window; non-main loading and
        /// owner-relative placement read its DisplayState.
        /// </summary>
        protected AppWindow OwnerAppWindow = null;
        /// <summary>
        /// Falls back to Main when there is no owner window, and KeyName derives from it, so each
        /// window class reads and writes its own stored entry.
        /// </summary>
        protected MultiAppWindow.EWCID WindowClassID { get { return OwnerAppWindow == null ? MultiAppWindow.EWCID.Main : OwnerAppWindow.WindowClassID; } }

        /// <summary>
        /// Section shared by every window class's entry; the key inside it is the class alias or a
        /// subclass's own key.
        /// </summary>
        private const string KeyFolder = "WinBoundsPxl";
        protected string KeyName { get { return MultiAppWindow.GetTextAlias(WindowClassID); } }
        /// <summary>
        /// LoadPxl only reports the stored mode through its out parameter; this field changes only
        /// through SwitchMode3.
        /// </summary>
        protected EAppMainWindowFullScreenMode _State = EAppMainWindowFullScreenMode.Normal;
        /// <summary>
        /// The rectangle to restore; LoadPxl sets it to whichever rectangle won, OnResizeOrMovePxl
        /// updates it while Normal, and Save writes it.
        /// </summary>
        protected UICRectInt _LastNormalBounds = new UICRectInt();

        public interface IOwner
        {
            /// <summary>
            /// Returns whether a restored pixel rectangle is acceptable for the current monitors;
            /// false makes loading fall back to the computed default and Normal mode.
            /// </summary>
            bool AppWindowConfig_MonitorsCheckPxl(UICRectInt rect);
        }
        #region Construtor, CPC, Public Methods
  
        public AppWindowConfig(AppWindow wnd, IOwner o)
        {
            OwnerAppWindow = wnd;
            Owner = o;
        }

        /// <summary>
        /// The base ignores the mode and always reports the normal rectangle; subclasses can return
        /// per-mode bounds.
        /// </summary>
        public virtual UICRectInt GetCurrentWindowBoundsPxl()
        {
            return _LastNormalBounds;
        }

        /// <summary>
        /// Returns true only when the mode actually changes, but it saves on every call, including
        /// calls that leave the mode unchanged.
        /// </summary>
        public bool SwitchMode3(EAppMainWindowFullScreenMode m)
        {
            bool res = _State != m;
            _State = m;
            Save();
            return res;
        }

        public EAppMainWindowFullScreenMode GetCurrentState()
        {
            return _State;
        }

        /// <summary>
        /// Only Normal mode records, so moves or resizes in other modes do not overwrite the
        /// rectangle that should come back later.
        /// </summary>
        public virtual void OnResizeOrMovePxl(UICRectInt p)
        {
            if (_State == EAppMainWindowFullScreenMode.Normal)
                _LastNormalBounds = p;
        }

        public virtual void Save()
        {
            SaveRect(this.KeyName, _LastNormalBounds, _State);
        }

        protected void SaveRect(string name, UICRectInt r, EAppMainWindowFullScreenMode state)
        {
            // A null rectangle, or one with a width or height of 1 or less, is not written, and
            // the earlier stored value stays in place.
            if (r != null && r.Width > 1 && r.Height > 1)
            {
                // Writes five fields as left:top:width:height:mode, with the mode as its integer
                // value, e.g. 100:50:800:600 followed by the mode number.
                Options.OsIni.WriteString(KeyFolder, name, string.Format("{0}:{1}:{2}:{3}:{4}", r.Left, r.Top, r.Width, r.Height, (int)state));
            }
        }


        /// <summary>
        /// Returns true only when a stored rectangle was accepted; defSizePixel returns the default
        /// size that was actually used, and the chosen rectangle becomes _LastNormalBounds.
        /// </summary>
        public virtual bool LoadPxl(UICRectInt currentDisplay, out EAppMainWindowFullScreenMode state, out UICSizeInt defSizePixel, UICRectInt ownerWinPositionAndSize)
        {
            defSizePixel = CalculDefaultSizeOfMainWindowPxl(currentDisplay);

            MultiAppWindow.EWCID wcID = WindowClassID;

            // For non-main windows the pixel default goes to DIP, is capped by the class's table
            // size and comes back to pixels; e.g. a 1000x700 DIP default for Options stays
            // 1000x700, because both sides are below 1200x800.
            if (wcID != MultiAppWindow.EWCID.Main)
            {
                var displayState = OwnerAppWindow.DisplayState;
                
                var defSizeDIP = GetDefaultSizeDIP(wcID, new UICSize(displayState.PixelsToDip(defSizePixel.Width), displayState.PixelsToDip(defSizePixel.Height)));
                defSizePixel = new UICSizeInt(displayState.DipToPixels(defSizeDIP.Width), displayState.DipToPixels(defSizeDIP.Height));
            }


            // The display-centred rectangle is the fallback; non-main windows are nudged 20 px
            // down and right.
            UICRectInt middleOfCurrentDisplay = CalculMiddleOfRectPxl(currentDisplay, defSizePixel, wcID == MultiAppWindow.EWCID.Main);
            
            // A positive owner width switches to owner-relative placement instead of display
            // centring.
            if (ownerWinPositionAndSize.Width > 0)
            {
                // A window narrower than two thirds of the owner is centred on it; e.g. an 800-px
                // window over a 1500-px owner (800 < 1000) sits 350 px in from the owner's left.
                if (defSizePixel.Width < ownerWinPositionAndSize.Width * 2 / 3)
                {
                    middleOfCurrentDisplay = new UICRectInt(
                          ownerWinPositionAndSize.Left + (ownerWinPositionAndSize.Width - defSizePixel.Width) / 2,
                          ownerWinPositionAndSize.Top + (ownerWinPositionAndSize.Height - defSizePixel.Height) / 2,
                          defSizePixel.Width, defSizePixel.Height);
                }
                else
                {
                    // A wider window is cascaded from the owner's top-left corner by 20 scaled by
                    // density; e.g. a density of 1.5 gives a 30 px offset.
                    int dec = (int)(20 * OwnerAppWindow.DisplayState.Density);
                    middleOfCurrentDisplay = new UICRectInt(
                          ownerWinPositionAndSize.Left + dec,
                          ownerWinPositionAndSize.Top + dec,
                          defSizePixel.Width, defSizePixel.Height);

                    // Only the right and bottom edges are clamped: a rectangle that overflows the
                    // display is pulled back so that it ends on the display edge, and left and top
                    // are not checked.
                    if (middleOfCurrentDisplay.Width + middleOfCurrentDisplay.Left > currentDisplay.Left + currentDisplay.Width)
                        middleOfCurrentDisplay.Left = currentDisplay.Left + currentDisplay.Width - defSizePixel.Width;

                    if (middleOfCurrentDisplay.Height + middleOfCurrentDisplay.Top > currentDisplay.Top + currentDisplay.Height)
                        middleOfCurrentDisplay.Top = currentDisplay.Top + currentDisplay.Height - defSizePixel.Height;

                }

            }

            bool result = false;
            var r = internalLoadWindowPositionPxl(middleOfCurrentDisplay, out state, ref result);

            // Whichever rectangle wins, stored or default, becomes the restore rectangle, so the
            // next Save writes it back.
            this._LastNormalBounds = r;

            return result;

        }

        /// <summary>
        /// Divides both display sides by a factor chosen from the width: above 1920 px it is 1.7,
        /// above 1200 px it is 1.1, otherwise 1.0; e.g. 2560x1440 gives 1505x847 and 1920x1080
        /// gives 1745x981.
        /// </summary>
        public UICSizeInt CalculDefaultSizeOfMainWindowPxl(UICRectInt currentDisplayPxl)
        {
            int width = currentDisplayPxl.Width;
            int height = currentDisplayPxl.Height;
            int larger = width;


            double div = 1.0;

            if (larger > 1920) div = 1.7;
            else if (larger > 1200) div = 1.1;

            return new UICSizeInt((int)(width / div), (int)(height / div));
        }

        /// <summary>
        /// Centres the size on the display; e.g. 1745x981 on 0,0,1920,1080 gives left 87 and top
        /// 49, plus 20 on both for non-main windows.
        /// </summary>
        public UICRectInt CalculMiddleOfRectPxl(UICRectInt currentDisplay, UICSizeInt size, bool isMainWindow)
        {
            int dec = isMainWindow ? 0 : 20;

            return new UICRectInt(
              currentDisplay.Left + ((currentDisplay.Width - size.Width) / 2) + dec,
              currentDisplay.Top + ((currentDisplay.Height - size.Height) / 2) + dec,
              size.Width, size.Height);
        }

        /// <summary>
        /// Reads the entry under name (default KeyName); on a missing, short or rejected entry it
        /// returns def with result false and mode Normal.
        /// </summary>
        public UICRectInt internalLoadWindowPositionPxl(UICRectInt def, out EAppMainWindowFullScreenMode fs, ref bool result, string name = null)
        {
            if (name == null)
                name = KeyName;

           result = false;
            fs = EAppMainWindowFullScreenMode.Normal;

            string rect = Options.OsIni.ReadString(KeyFolder, name, "");
            if (!String.IsNullOrEmpty(rect))
            {
                string[] s = rect.Split(':');
 
                // Entries with fewer than five fields are ignored, and def is returned.
                if(s.Length >= 5) 
                {
                    double left = def.Left, top = def.Top, width = def.Width, height = def.Height;
                    int state = (int)fs;
                    // Tries invariant culture first; if the first field fails, all four fields are
                    // re-parsed with the current culture. Any field that fails its parse becomes
                    // 0, because TryParse zeroes its out value, so the default coordinates do not
                    // survive.
                    if (!Double.TryParse(s[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out left))
                    {
                        Double.TryParse(s[0], out left);
                        Double.TryParse(s[1], out top);
                        Double.TryParse(s[2], out width);
                        Double.TryParse(s[3], out height);
                     }
                    else
                    {
                        Double.TryParse(s[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture,out top);
                        Double.TryParse(s[2], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out width);
                        Double.TryParse(s[3], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out height);
                    }

                    // An unparsable mode field leaves the mode at Normal.
                    if (Int32.TryParse(s[4], out state))
                    {
                        fs = (EAppMainWindowFullScreenMode)state;
                    }

                    // While GlobalCPC.ScreenShortMode is anything but None, the stored size is
                    // replaced by 1920x1080 and the stored position is kept.
                    if(TALSALIA.Customization.GlobalCPC.ScreenShortMode != TALSALIA.Customization.GlobalCPC.EScreenShotMode.None)
                    {
                        width = 1920;
                        height = 1080;
                    }


                    // Casting truncates any fractional part of the parsed values.
                    UICRectInt ret = new UICRectInt((int)left, (int)top, (int)width, (int)height);

                    // Only a rectangle the owner accepts is used; a rejected one also resets the
                    // mode to Normal before def is returned.
                    if (Owner.AppWindowConfig_MonitorsCheckPxl(ret))
                    {
                        result = true;
                        return ret;
                    }

                    fs = EAppMainWindowFullScreenMode.Normal;
                } 

            }

            return def;
        }

        /// <summary>
        /// Fixed DIP sizes per window class; any id without a case, Main included, gets defSize
        /// back unchanged.
        /// </summary>
        private static UICSize GetDefaultSizeDIPhelper(MultiAppWindow.EWCID id, UICSize defSize)
        {
            switch(id)
            {
                case MultiAppWindow.EWCID.Scheduler: return new UICSize(1200, 800);
                case MultiAppWindow.EWCID.Guide: return new UICSize(1200, 800);
                case MultiAppWindow.EWCID.Options: return new UICSize(1200, 800);
                case MultiAppWindow.EWCID.TVSources: return new UICSize(800, 800);
                case MultiAppWindow.EWCID.TVSourceProperties: return new UICSize(740, 500);
                case MultiAppWindow.EWCID.ChannelInfo: return new UICSize(600, 150);
                case MultiAppWindow.EWCID.About: return new UICSize(400, 400);
                case MultiAppWindow.EWCID.Scanner: return new UICSize(800, 800);
                case MultiAppWindow.EWCID.Update: return new UICSize(600, 300);
                case MultiAppWindow.EWCID.Teletext: return new UICSize(706, 513);
                case MultiAppWindow.EWCID.ChProperties: return new UICSize(500, 580);
                case MultiAppWindow.EWCID.DownloadInstaller: return new UICSize(500, 200);
                case MultiAppWindow.EWCID.NewVersionNotify: return new UICSize(500, 300);
                case MultiAppWindow.EWCID.OpenURL: return new UICSize(650, 140);
                case MultiAppWindow.EWCID.Rename: return new UICSize(400, 100);
                case MultiAppWindow.EWCID.ParentControl: return new UICSize(400, 200);
                case MultiAppWindow.EWCID.AskPassword: return new UICSize(400, 200);
                case MultiAppWindow.EWCID.LearnKey: return new UICSize(400, 300);
                case MultiAppWindow.EWCID.SchedulerTask: return new UICSize(500, 400);
                case MultiAppWindow.EWCID.ReminderPropertiesTask: return new UICSize(400, 200);
                case MultiAppWindow.EWCID.DoReminder: return new UICSize(400, 200);
                case MultiAppWindow.EWCID.MessageBox: return new UICSize(500, 200);
                case MultiAppWindow.EWCID.SleepTimer: return new UICSize(400, 300);
                case MultiAppWindow.EWCID.PurchasesDlg: return new UICSize(550, 330);
                case MultiAppWindow.EWCID.DownloadSkin: return new UICSize(500, 300);
                case MultiAppWindow.EWCID.RecordingInfoDlg: return new UICSize(500, 200);
                case MultiAppWindow.EWCID.RecordingEditDlg: return new UICSize(500, 300);
            }

            return defSize;
        }

        /// <summary>
        /// A null display size becomes the -1,-1 sentinel, and the table size is then returned
        /// without a cap. Otherwise each side is the smaller of display and table, e.g. a 1000x900
        /// display with Scheduler gives 1000x800. An unknown id with a null size returns -1,-1.
        /// </summary>
        public static UICSize GetDefaultSizeDIP(MultiAppWindow.EWCID id, UICSize displyaSizeDip = null)
        {
            if (displyaSizeDip == null)
                displyaSizeDip = new UICSize(-1, -1);
            UICSize test = GetDefaultSizeDIPhelper(id, displyaSizeDip);
            if (displyaSizeDip.Width < 0) return test; // request to get size
            return new UICSize(Math.Min(displyaSizeDip.Width, test.Width), Math.Min(displyaSizeDip.Height, test.Height));
        }
        #endregion
    }
}
