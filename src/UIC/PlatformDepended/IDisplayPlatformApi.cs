/*
 * Abstract display service. A platform must supply the screen size in DIPs with density,
 * keep-screen-on, a font-size update and OSD transparency; the other hooks default to doing
 * nothing.
 */
using TALSALIA.Helpers;
using UIC.AppWindows;

namespace UIC.PlatformDepended
{
    public abstract class IDisplayPlatformApi
    {
        public abstract void GetScreenSize(AppWindow ownerAppWindow, out double WidthDip, out double HeightDip, out double density);
        public abstract void SetKeepScreenOn(bool enabled);
        public virtual void UpdateDisplayFormat(ref EDisplayFormat format)
        {
        }
        public abstract void UpdateFontSize();
        public virtual void ApplyLockOrientation(ELockOrientation lo)
        {
        }
        public virtual void SetupSafeAreaAndOtherOSParams()
        {
        }
        public virtual void SetBrightness(double v)
        {
        }
        /// <summary>
        /// Returns -1 when a platform does not override this.
        /// </summary>
        public virtual double GetBrightness()
        {
            return -1;
        }
        public abstract int GetCurrentOsdTransparency();
    }
}
