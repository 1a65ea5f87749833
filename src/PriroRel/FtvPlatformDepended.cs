/*
 * Holds overridable platform hooks for the battery level and for text measuring and theming. Each
 * base implementation reports "not needed", returns zeros or does nothing. BatteryLevel starts as
 * the base object, and PlatformUI starts as null, so callers must check it before use. The debug
 * battery variant reports a level that changes with the clock.
 */
using TALSALIA.Customization;
using Microsoft.Maui.Graphics;
using PriroRel.MyViews;
using UIC.Helpers;

namespace PriroRel
{
    class FtvPlatformDepended
    {
        public static IBatteryLevel BatteryLevel = new();

        static public IPlatformUI? PlatformUI = null;

        public class IBatteryLevel
        {
            public virtual bool IsNeedBattery()
            {
                return false;
            }

            public virtual void OnCreate()
            {
            }

            public virtual void OnDestroy()
            {
            }
            public virtual float GetBatteryLevelF()
            {
                return 0;
            }
        }
        public class IDebugBatteryLevel : IBatteryLevel
        {
            public override bool IsNeedBattery()
            {
                return true;
            }
            /// <summary>
            /// Cycles through the range 0..59/60 once a minute: at second 30 of any minute it
            /// returns 0.5.
            /// </summary>
            public override float GetBatteryLevelF()
            {
                var t = DateTime.UtcNow;
                return ((float)(t.Second)) / 60;
            }
        }

        public class IPlatformUI
        {
            public virtual float GetFontDescentMinusAscent(float fontSize)
            {
                return 0;
            }

            /// <summary>
            /// The base version returns a width of 0 and sets all three heights to 0, whatever the
            /// label or lines are.
            /// </summary>
            public virtual double GetTextWidthForFont(Microsoft.Maui.Controls.Label label, List<string> lines, double maxWidthOrMinus,
                out double maxheight, out double sumHeights, out double emptyLineHeight)
            {
                maxheight = 0;
                sumHeights = 0;
                emptyLineHeight = 0;
                return 0;
            }

            public virtual double ScrollBarWidth()
            {
                return 0;
            }
            public virtual void OnApplyTheme()
            {
                
            }
        }

        public static bool IsNeedUseMyContextPopupMenus = false;
    }
}
