/*
 * Converts between MAUI types and the UIC framework's types, and wraps a few MAUI layout calls
 * behind static helpers. Rectangles are copied field by field in both directions, and a color is
 * packed into one ARGB integer. The grid helpers add and remove children and change a child's
 * z-order. The scroll helper brings a CollectionView item into view. A resize hook runs a callback
 * on the UI thread shortly after each size change. The helpers share no state; each acts only on
 * the view or value passed in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using UIC;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Controls;
using TALSALIA;
using Microsoft.Maui.Handlers;
using UIC;
using System.Reflection.Metadata.Ecma335;
using Microsoft.Maui.Controls.Shapes;

namespace PriroRel
{
    public static class FrameworkConverter
    {
        public static UIC.UICRect ToUICRect(Rect r)
        {
            return new UIC.UICRect(r.Left, r.Top, r.Width, r.Height);
        }

        public static Rect FromUICRect(UIC.UICRect r)
        {
            return new Rect(r.Left, r.Top, r.Width, r.Height);
        }

        public static void GridAdd(this Grid g, View v, int left, int top = 0)
        {
            g.Add(v, left, top);
        }

        public static void StackAdd(Layout l, View v)
        {
            l.Children.Add(v);
        }

        public static void GridRemove(Grid g, View v)
        {
            g.Remove(v);
        }

        /// <summary>
        /// Packs the components as alpha in bits 24-31, red in 16-23, green in 8-15 and blue in
        /// 0-7. Each 0..1 component is scaled to 0..255 first, so the shifted parts never overlap
        /// and the sum equals a bitwise OR. For example, opaque red (1,0,0,1) gives 0xFF000000 +
        /// 0x00FF0000 = 0xFFFF0000.
        /// </summary>
        public static uint ColorToInt32(Microsoft.Maui.Graphics.Color color)
        {
            uint A = ((uint)(color.Red * 255)) << 16;
            uint B = ((uint)(color.Green * 255)) << 8;
            uint C = ((uint)(color.Blue * 255)) << 0;
            uint D = ((uint)(color.Alpha * 255)) << 24;
            uint ret = D + A + B + C;
            return ret;
        }

        public static void ForceLayout(View v)
        {
        }

        /// <summary>
        /// Does nothing when the grid has at most one child or when v is already its first child.
        /// Otherwise it sets v's ZIndex to 0. Any exception is logged and swallowed, so the caller
        /// never sees a failure.
        /// </summary>
        public static void GridLowerChild(Grid g, View v)
        {
            if (g.Count <= 1)
            {
                return;
            }
            if (g.First() == v)
            {
                return;
            }
            try
            {
                v.ZIndex = 0;
            }
            catch (Exception ex)
            {
                TALSALIA.UILog.Log("Maui GridLowerChild Error! " + ex.ToString());
            }
        }

        public class FrameBorder : Frame
        {
            public FrameBorder() : base()
            {
                // Конструктор без параметров
            }

            public void SetBorderColor(Microsoft.Maui.Graphics.Color color)
            {
                BorderColor = color;
            }
            public void SetCornerRadius(float v)
            {
                CornerRadius = v;
            }
            public void SetHasShadow(bool v)
            {
                HasShadow = v;
            }
        }

        public static void CollectionViewEnsureView(this Microsoft.Maui.Controls.CollectionView cw, int index, bool smooth)
        {
            // Passing -1 as the group index scrolls a flat, ungrouped list to the item at index.
            cw.ScrollTo(index, -1, ScrollToPosition.MakeVisible, smooth);
        }

        /// <summary>
        /// Each SizeChanged event starts its own task, which waits 20 ms and then posts OnResize to
        /// the UI thread, so several quick resizes lead to several callbacks. The method always
        /// returns false.
        /// </summary>
        public static bool SetDelayedSizeChangedIfNeed(Layout l, Action OnResize)
        {
            l.SizeChanged += (sender, e) =>
            {
                Task.Run(async () =>
                {
                    await Task.Delay(20);
                    TALSALIA.PlatformDepended.Sync.UIRunAsync(OnResize);
                });
            };
            return false;
        }
    }
}
