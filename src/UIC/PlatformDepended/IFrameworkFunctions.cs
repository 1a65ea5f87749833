/*
 * Framework hooks whose defaults convert nothing and whose tooltip helper ignores text, plus
 * static build-mode flags that InitUIC sets.
 */
using System;

namespace UIC.PlatformDepended
{
    public class IFrameworkFunctions
    {
        public static bool bIsDEBUGVersion = false;
        public static bool bIsRelease = true;
        /// <summary>
        /// Stores the release flag. When a release build also has bIsDEBUGVersion set, it writes to
        /// the console and sets the shared Sync to null, so any later use of Sync finds no
        /// instance.
        /// </summary>
        public static void InitUIC(bool isRelease)
        {
            bIsRelease = isRelease;
            if (isRelease && bIsDEBUGVersion)
            {
                Console.WriteLine("Why DEBUG?");
                TALSALIA.PlatformDepended.Sync = null;
            }
        }

        public virtual bool ConvertBitmap(TALSALIA.Engines.Settings.RecordSettings.EScreenshotFormat format, string fname, string newName)
        {
            return false;
        }
        public virtual object ConvertNativeBitmapToPlatform(BaseEngine.BitmapSubtitlesParams p)
        {
            return null;
        }
        public virtual ToolTipHelper CreateToolTipHelper()
        {
            return new ToolTipHelper();
        }
        public class ToolTipHelper
        {
            public virtual void SetText(object mauiView, string text)
            {
            }
        }

    }
}
