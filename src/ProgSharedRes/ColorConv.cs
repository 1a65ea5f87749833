/*
 * Wraps Microsoft.Maui.Graphics.Color, converting double alphas to float and adding hex
 * conversions as extension methods.
 */
using Microsoft.Maui.Controls.PlatformConfiguration;
using Microsoft.Maui.Graphics;

namespace ProgSharedRes
{
    static class ColorConv
    {
        /// <summary>
        /// Black with alpha tr; for example, 0.5 gives half-transparent black.
        /// </summary>
        public static Color FromTransparency(double tr) { return new Color(0, 0, 0, (float)tr); }

        /// <summary>
        /// The hex string includes the alpha component.
        /// </summary>
        public static string ToHex(this Color s) => s.ToArgbHex(true);

        public static Color MultiplyAlpha(Color s, double alpha) => s.MultiplyAlpha((float)alpha);

        public static Color FromHex(this string h) => Color.FromArgb(h);
        public static Color FromRgba(int r, int g, int b, int at) => Color.FromRgba(r, g, b, at);
        public static Color FromUint(uint argb) => Color.FromUint(argb);
    }
}
