/*
 * Provides two spacers that stack inside a group. DivLineView adds a line one unit high in
 * ThirdColor, with VerticalDivForElements margins above and below; it can be shown or hidden and
 * repaints its colour on a skin update. VerticalDivForButtonsView adds an empty label of height
 * VerticalDivForButtons as a fixed gap and offers no further control.
 */
namespace PriroRel.UIElements
{
    using Microsoft.Maui.Controls;
    using Microsoft.Maui;
    using Microsoft.Maui.Controls.Shapes;
    using Microsoft.Maui.Layouts;
    using Microsoft.Maui.Controls.Platform;
    using Microsoft.Maui.Graphics;
    using Microsoft.Maui.Controls.Internals;
    using Microsoft.Maui.Controls.Xaml;

    using UIC;
    using UIC.UIElementModels;
    using ProgSharedRes;
    using PriroRel.MyViews;
    using static PriroRel.UIElements.DivLineView;

    
    //==================================================================
    public class DivLineView : IDivLineView
    {
        MyDivLabel _View = new MyDivLabel();

        public DivLineView(IGroup parent)
        {
            parent.AddChild(_View);
        }

        #region IDivLineView
        public void IDivLineView_SetVisible(bool v)
        {
            _View.IsVisible = v;
        }
        #endregion

        #region classes

        public class MyDivLabel : Microsoft.Maui.Controls.Label, ISkinUpdate
        {
            public MyDivLabel()
            {
                // The label has no text, so its background colour is what draws the line.
                BackgroundColor = MyColors.ThirdColor;
                HorizontalOptions = LayoutOptions.Fill;
                HeightRequest = 1;
                Margin = new Microsoft.Maui.Thickness(0, Dimentions.VerticalDivForElements, 0, Dimentions.VerticalDivForElements);
            }
            public double GetFixedHeight()
            {
                // This is the line's height plus both margins. With VerticalDivForElements at 4,
                // for example, it gives 1 + 8 = 9. It must stay in step with the HeightRequest and
                // Margin set in the constructor.
                return 1.0 + (Dimentions.VerticalDivForElements * 2.0);
            }

            public void ISkinUpdate_Update()
            {
                // Only the colour is re-read on a skin update; the height and margins keep their
                // constructor values.
                BackgroundColor = MyColors.ThirdColor;
            }
        }
        #endregion
    }

    //==================================================================
    class VerticalDivForButtonsView
    {
        private Microsoft.Maui.Controls.Label _View = new Microsoft.Maui.Controls.Label();
        public VerticalDivForButtonsView(IGroup  parent)
        {
            _View.HorizontalOptions = LayoutOptions.Fill;
            // The label gets no text or colour, so it only takes up vertical space.
            _View.HeightRequest = Dimentions.VerticalDivForButtons;
            parent.AddChild(_View);
        }
    }

} // namespace PriroRel::UIElements
