/*
 * Mutable geometry holders for the UI: rectangles and sizes in double and int forms, with public
 * fields and no validation, so a negative width or height is stored as given.
 */
namespace UIC
{
    public class UICRect
    {
        public double Left;
        public double Top;
        public double Width;
        public double Height;

        public UICRect(double left, double top, double width, double height)
        {
            Left = left;
            Top = top;
            Width = width;
            Height = height;
        }
        /// <summary>
        /// Converts edges to a size: left 10, top 20, right 110, bottom 70 give width 100 and
        /// height 50; a right edge left of the left edge gives a negative width.
        /// </summary>
        public static UICRect FromLTRB(double left, double top, double right, double bottom)
        {
            return new UICRect(left, top, right - left, bottom - top);
        }
        public UICRect()
        {
            Left = Top = Width = Height = 0;
        }
        /// <summary>
        /// Returns a new instance on each call, so a caller that changes it does not affect other
        /// users of Zero.
        /// </summary>
        public static UICRect Zero
        {
            get { return new UICRect(); }
        }
    }

    public class UICRectInt
    {
        public int Left;
        public int Top;
        public int Width;
        public int Height;

        public UICRectInt(int left, int top, int width, int height)
        {
            Left = left;
            Top = top;
            Width = width;
            Height = height;
        }
        public UICRectInt()
        {
            Left = Top = Width = Height = 0;
        }
        public static UICRect Zero
        {
            get { return new UICRect(); }
        }
    }

    public class UICSize
    {
        public double Width;
        public double Height;

        public UICSize(double w, double h)
        {
            Width = w;
            Height = h;
        }
    }

    public class UICSizeInt
    {
        public int Width;
        public int Height;

        public UICSizeInt(int w, int h)
        {
            Width = w;
            Height = h;
        }
    }
}
