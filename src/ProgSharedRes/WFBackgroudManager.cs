/*
 * Holds the application background look: three gradient colors, the gradient's center and radius
 * values, and the OSD transparency. Without a skin, the colors come from the selected color
 * scheme. In skin mode (SkinManager.g_bSkinMode) they come from values that ApplyValue stored
 * while a skin file was parsed. SaveToText writes the same keys that ApplyValue reads, so its
 * output can be loaded back as a skin. ResetSkin restores only the geometry; the skin colors and
 * the skin transparency keep their last values.
 */
using System;
using System.Collections.Generic;
using Microsoft.Maui.Graphics;
using Tools;
using UIC;

#nullable enable

namespace ProgSharedRes
{
    public class WFBackgroudManager
    {
        public enum EType
        {
            OSD,
            Global,
            Dialog,
            LeftPanel,
            FullscreenLeftPanel,
        };

        protected enum EUseBackground
        {
            Unknow,

            Root,
            Left,
            LeftAndRight
        }

        protected EUseBackground _UseBackground = EUseBackground.Unknow;
        
        /// <summary>
        /// These defaults are repeated in ResetSkin, so both places must change together.
        /// </summary>
        public static float g_RadiusX = 1.25048f;
        public static float g_RadiusY = 2.22308f;
        public static float g_CenterX = 0.8f;
        public static float g_CenterY = 1.03887f;

        /// <summary>
        /// Used only in skin mode. ResetSkin does not reset it, so a skin without an
        /// OsdTransparency line keeps the value left by the previous skin.
        /// </summary>
        private static byte g_OsdTransparency = 192;

        /// <summary>
        /// Priority runs from a user option of 0 or more, to the skin value, to 224 for the Grey
        /// and Light schemes, to 192. For example, an option of -1 with no skin and the Light
        /// scheme gives 224.
        /// </summary>
        public static byte GetOsdTransparency()
        {
            if (UIC.Options.OsdTransparency >= 0)
                return (byte)UIC.Options.OsdTransparency;

            if (TALSALIA.Managers.SkinManager.g_bSkinMode)
                return g_OsdTransparency;

            if (UIC.Options.ColorScheme == UIC.Options.EColorScheme.Grey || UIC.Options.ColorScheme == UIC.Options.EColorScheme.Light)
                return 224;

            return 192;
        }

        /// <summary>
        /// Follows the same order and the same values as GetOsdTransparency, kept as a separate
        /// method.
        /// </summary>
        public static byte GetLeftPanelTransparency()
        {
            if (UIC.Options.OsdTransparency >= 0)
                return (byte)UIC.Options.OsdTransparency;

            if (TALSALIA.Managers.SkinManager.g_bSkinMode)
                return g_OsdTransparency;

             if (UIC.Options.ColorScheme == UIC.Options.EColorScheme.Grey || UIC.Options.ColorScheme == UIC.Options.EColorScheme.Light)
                    return 224;

            return 192;
        }

        public static Microsoft.Maui.Graphics.Color GetPopupMenuBackgroundColor()
        {
            // The middle gradient color at full opacity (alpha 255).
            return CreateGradientBackgroundColor(255)[1];
        }

        /// <summary>
        /// Set only by ApplyValue from BGGradientColor0..2 and read only in skin mode.
        /// </summary>
        private static Color g_SkinColor0;
        private static Color g_SkinColor1;
        private static Color g_SkinColor2;

        public static Color[] CreateGradientBackgroundColor(byte tr)
        {
            Color v0, v1, v2;

            if (TALSALIA.Managers.SkinManager.g_bSkinMode)
            {
                try
                {
                    // The alpha byte is scaled to 0..1 and applied to every skin color; for
                    // example, tr = 192 passes 192 / 255 ≈ 0.753 to MultiplyAlpha.
                    double fAlpha = tr / 255.0;
                    return new Color[]
                    {
                        ColorConv.MultiplyAlpha(g_SkinColor0, fAlpha),
                        ColorConv.MultiplyAlpha(g_SkinColor1, fAlpha),
                        ColorConv.MultiplyAlpha(g_SkinColor2, fAlpha),
                    };
                }
                catch
                {
                    // After logging, control falls through to the scheme colors below, so a
                    // failing skin still yields a gradient.
                    TALSALIA.UILog.Log("CreateGradientBackgroundColor Error!");
                }
            }

            // In every case index 0 is the brightest color and index 2 the darkest, and tr becomes
            // the alpha of all three. Any scheme without its own case gets the blue set in
            // default.
            switch (UIC.Options.ColorScheme)
            {
                case UIC.Options.EColorScheme.Black:
                    {
                        v0 = ColorConv.FromRgba(48, 48, 48, tr);
                        v1 = ColorConv.FromRgba(30, 30, 30, tr);
                        v2 = ColorConv.FromRgba(6, 6, 6, tr);
                    }
                    break;

                case UIC.Options.EColorScheme.Grey:
                    {
                        v0 = ColorConv.FromRgba(96, 96, 96, tr);
                        v1 = ColorConv.FromRgba(61, 61, 61, tr);
                        v2 = ColorConv.FromRgba(11, 11, 11, tr);
                    }
                    break;

                case UIC.Options.EColorScheme.Red:
                    {
                        v0 = ColorConv.FromRgba(200, 116, 115, tr);
                        v1 = ColorConv.FromRgba(168, 50, 49, tr);
                        v2 = ColorConv.FromRgba(113, 35, 34, tr);
                    }
                    break;

                case UIC.Options.EColorScheme.Green2:
                    {
                        v0 = ColorConv.FromRgba(0, 136, 64, tr);
                        v1 = ColorConv.FromRgba(1, 82, 37, tr);
                        v2 = ColorConv.FromRgba(2, 38, 11, tr);
                    }
                    break;

                case UIC.Options.EColorScheme.Light:
                    {
                        v0 = ColorConv.FromRgba(255, 255, 255, tr);
                        v1 = ColorConv.FromRgba(248,248,248, tr);
                        v2 = ColorConv.FromRgba(240,240,240, tr);
                    }
                    break;

                default:
                    {
                        v0 = ColorConv.FromRgba(0, 64, 136, tr);
                        v1 = ColorConv.FromRgba(1, 37, 82, tr);
                        v2 = ColorConv.FromRgba(2, 11, 38, tr);
                    }
                    break;
            }

            return new Color[] { v0, v1, v2 };
        }

        /// <summary>
        /// Colors are written at alpha 255. In skin mode they are the skin colors; otherwise they
        /// are the current scheme's colors. ImageFileName is always written empty.
        /// </summary>
        public static void SaveToText(List<string> text)
        {
            Color[] v = CreateGradientBackgroundColor(255);

            text.Add("#app background");
            text.Add("ImageFileName=");
            text.Add("BGGradientColor0=" + v[0].ToHex());
            text.Add("BGGradientColor1=" + v[1].ToHex());
            text.Add("BGGradientColor2=" + v[2].ToHex());
            text.Add("BGCenterX=" + g_CenterX.ToString());
            text.Add("BGCenterY=" + g_CenterY.ToString());
            text.Add("BGRadiusX=" + g_RadiusX.ToString());
            text.Add("BGRadiusY=" + g_RadiusY.ToString());
            // Written as '#' plus two hex digits, for example 192 gives "#C0", which is the form
            // ApplyValue expects when it drops the first character.
            text.Add("OsdTransparency=#" + g_OsdTransparency.ToString("X2"));
        }

        public static void ResetSkin()
        {
            g_RadiusX = 1.25048f;
            g_RadiusY = 2.22308f;
            g_CenterX = 0.8f;
            g_CenterY = 1.03887f;
        }

        /// <summary>
        /// Returns true when the name is one of this class's keys, which tells ParseText to stop
        /// offering the line to other handlers. Any other name returns false and changes nothing.
        /// </summary>
        public static bool ApplyValue(String name, String value)
        {
            switch (name)
            {
                case "BGGradientColor0":
                    g_SkinColor0 = ColorConv.FromHex(value);
                    break;

                case "BGGradientColor1":
                    g_SkinColor1 = ColorConv.FromHex(value);
                    break;

                case "BGGradientColor2":
                    g_SkinColor2 = ColorConv.FromHex(value);
                    break;

                case "BGCenterX":
                    g_CenterX = (float)Tools.MyStrings.SafeToDouble1(value);
                    break;

                case "BGCenterY":
                    g_CenterY = (float)Tools.MyStrings.SafeToDouble1(value);
                    break;

                case "BGRadiusX":
                    g_RadiusX = (float)Tools.MyStrings.SafeToDouble1(value);
                    break;

                case "BGRadiusY":
                    g_RadiusY = (float)Tools.MyStrings.SafeToDouble1(value);
                    break;

                case "OsdTransparency":
                    {
                        // Substring(1) drops the leading '#', so the value needs at least one
                        // character. A malformed value such as "#zz" sets the transparency to 0,
                        // because TryParse writes 0 when it fails.
                        byte.TryParse(value.Substring(1), System.Globalization.NumberStyles.HexNumber, null, out g_OsdTransparency);
                        break;
                    }

                default:
                    return false;
            }
            return true;
        }

        public virtual void ApplyTheme(bool ApplyTheme)
        {
        }
    }

}
