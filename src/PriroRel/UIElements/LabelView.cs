/*
 * Wraps one FocusableCaptionLabel as an ILabelView. The constructor chooses caption or description
 * style, sets the text and the side margins, decides whether the label can take focus, and adds it
 * to the parent when one is given. The remaining methods change the text, colour, visibility or
 * margins, attach click handlers, or hand out the label itself.
 */
using ProgSharedRes;
using System;

using Microsoft.Maui.Controls;
using Microsoft.Maui;

using PriroRel.MyViews;
using UIC;
using UIC.UIElementModels;

namespace PriroRel.UIElements
{
    //==================================================================
    public class LabelView : ILabelView
    {
        private FocusableCaptionLabel _Label;
        /// <summary>
        /// This is read only to choose the non-error colour in SetErrorColor.
        /// </summary>
        bool _IsStatusLine;

        //==================================================================
        public LabelView(IGroup parentFrame, string text, bool captionStyle, bool isWrapContent, bool isStatusLine, bool isFocusable)
        {
            _Label = new FocusableCaptionLabel();

            // Caption style is the default, and description style is applied only when
            // captionStyle is false.
            if (!captionStyle)
            {
                 _Label.SetDescriptionStyle();
            }
            _IsStatusLine = isStatusLine;
            _Label.Text =text;
            _Label.HorizontalOptions = LayoutOptions.Fill;
            _Label.Margin = new Microsoft.Maui.Thickness(Dimentions.LeftRightBorder, 0.0, Dimentions.LeftRightBorder, 0.0);

            // Focusability and the focus effect follow the same flag.
            _Label._FormsMyControlHelper.IsFocusable = isFocusable;
            _Label._FormsMyControlHelper.IsFocusEffect = isFocusable;
            // With a null parent the label is placed nowhere, and the caller can fetch it through
            // GetView and place it.
            if (parentFrame !=null)
            {
                parentFrame.AddChild(_Label);
            }
        }

        #region ILabelView
        //==================================================================
        public void SetErrorColor(bool error)
        {
            // An error gives ErrorColor. Otherwise a status line gets MainColor and any other
            // label gets SecondColor, replacing the colour from the style chosen in the
            // constructor.
            _Label.TextColor = error ? MyColors.ErrorColor : (_IsStatusLine ? MyColors.MainColor : MyColors.SecondColor);
        }
        //==================================================================
        public void SetText(string s)
        {
            _Label.Text = s;
        }
        //==================================================================
        public void SetVisible(bool v)
        {
            _Label.IsVisible = v;
        }
        //==================================================================
        public bool IsVisible()
        {
            return _Label.IsVisible;
        }
        //==================================================================
        public object GetView()
        {
            // This returns the label as object so callers can add it to a layout themselves.
            return _Label;
        }

        //==================================================================
        public void AddOnClick(System.Action ev)
        {
            // Handlers accumulate: each call adds one more and none are removed.
            _Label._FormsMyControlHelper.Click += ev;
        }
        //==================================================================
        public void SetMargin(double left, double top, double right, double bottom)
        {
            // This replaces the side margins set in the constructor, including top and bottom.
            _Label.Margin = new Microsoft.Maui.Thickness(left, top, right, bottom);
        }
        #endregion
    }
}
