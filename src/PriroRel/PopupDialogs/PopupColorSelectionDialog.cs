/*
 * Pops up a column of 27 colour swatches and returns the clicked colour, as a uint, through a
 * callback before closing. Show builds the palette. CreateListOfItems turns each colour into a
 * focusable row and remembers which row matches the colour passed in. At the end of the appearing
 * animation, focus moves to that row.
 */
using Microsoft.Maui.Controls;
using PriroRel.FtvAppWindows;
using PriroRel.MyViews;
using PriroRel.MyViews.Helpers;
using ProgSharedRes;
using Microsoft.Maui.Graphics;
using System;
using System.Collections.Generic;
using UIC;
using UIC.AppWindows;
using static UIC.PlatformDepended.API;

namespace PriroRel.PopupDialogs
{
    internal class PopupColorSelectionDialog : PopupBaseDialog
    {
        SelectColorEventHandler _OnSelect;
        /// <summary>
        /// Colour the dialog opened with; a row counts as current only if its colour equals this
        /// exactly.
        /// </summary>
        private Color _DelayedCurrentColor = MyColors.Transparent;
        /// <summary>
        /// Child index of the matching swatch, or -1 when no palette colour matched, in which case
        /// no focus is requested.
        /// </summary>
        private int _DelayedCurrentIndex = -1;

        public PopupColorSelectionDialog(AppWindow w) : base(w, false, 0)
        {

        }

        public bool Show(uint currentColor, string checkName, SelectColorEventHandler ev)
        {
            if (!CreateLayout2(null, null, checkName))
            {
                UiSounds.PlayError();// error 
                return false;
            }
            bForceDisableHideAnimation = true;
            _DelayedCurrentColor = Color.FromUint(currentColor);

            _OnSelect = ev;
            List<Color> list = new List<Color>();
            // Each channel steps through the levels 2, 1, 0, scaled by integer division to 255,
            // 127 and 0. That gives 3×3×3 = 27 colours, running from white (255,255,255) first to
            // black last.
            for (int r = 2; r >= 0; r--)
            {
                for (int g = 2; g >= 0; g--)
                {
                    for (int b = 2; b >= 0; b--)
                    {

                        Color color = Color.FromRgba((int)(r * 255 / 2), (int)(g * 255 / 2), (int)(b * 255 / 2), 255);
                        list.Add(color);
                    }

                }

            }
            CreateListOfItems(list);

            AfterAllControlsAdded(false);

            Show();
            return true;
        }

        private void CreateListOfItems(List<Color> list)
        {
            foreach (Color color in list)
            {
                if (color.Equals(_DelayedCurrentColor))
                {
                    // The child count before this row is added is recorded as the row's index,
                    // which OnAppearingAnimationEnd reads back to focus it.
                    _DelayedCurrentIndex = PopupChildElementsLayout.Children.Count;
                }

                FocusableStackLayout l = new FocusableStackLayout(true);
                l.Padding = new Microsoft.Maui.Thickness(6, 4, Dimentions.LeftRightBorder * 2, 6);


                Label colorLabel = new Label();
                colorLabel.WidthRequest = Dimentions.TextBoxWidth;
                colorLabel.HeightRequest = Dimentions.Font_Small * 0.8;
                colorLabel.BackgroundColor = color;

                l.Children.Add(colorLabel);
                l._FormsMyControlHelper.IsFocusable = true;
                l._FormsMyControlHelper.Click += () =>
                {
                    // Clicking a swatch converts its colour back to an integer for the callback
                    // and then closes the dialog.
                    _OnSelect(FrameworkConverter.ColorToInt32(color));
                    Close();
                };
                _PopupChildElementsGroup.AddChild(l);
            }
        }

        private void Scrollview_SizeChanged(object sender, EventArgs e)
        {
            ScrollView sv = (ScrollView)sender;
            double maxH = OwnerAppWindow.DisplayState.ScreenHeightDip * 2f / 3f;
            if (sv.Height > maxH)
            {
                sv.HeightRequest = maxH;
            }
        }

        protected override void OnAppearingAnimationBegin()
        {
            base.OnAppearingAnimationBegin();
        }

        protected override void OnAppearingAnimationEnd()
        {
            base.OnAppearingAnimationEnd();
            if (_DelayedCurrentIndex >= 0)
            {
                ((AppWindowForms)OwnerAppWindow).FocusManager.DoAsyncRequestFocus(PopupChildElementsLayout.Children[_DelayedCurrentIndex] as View);
            }
        }

        public delegate void SelectColorEventHandler(uint color);


    }
}
