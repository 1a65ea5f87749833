/*
 * Shows a caption with a colour swatch on its right, and a tap opens a popup colour dialog seeded
 * with the current value. The colour is held as a uint in _ColorValue. SetValue stores it and
 * paints the swatch with Color.FromUint, and the dialog's choice comes back through OnPopupClick
 * into the same SetValue. GetValue returns the stored uint rather than reading anything from the
 * swatch. Picking a colour notifies no model, so callers read the result with GetValue.
 */
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Layouts;



using UIC.AppWindows;
using ProgSharedRes;

using PriroRel.PopupDialogs;
using PriroRel.MyViews;
using PriroRel.Code;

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
    using UIC.UIElementModels.ColorSelector;
    using UIC.AppWindows;

    using static FrameworkConverter;
    using PriroRel.MyViews;
    using PriroRel.MyViews.Helpers;





    //==================================================================
    class ColorSelectorView : IColorSelectorView
    {
        /// <summary>
        /// This stays 0 until SetValue is first called, so 0 is what the dialog receives if it
        /// opens before then.
        /// </summary>
        private uint _ColorValue;
        private Microsoft.Maui.Controls.Label _Label = new CaptionLabel();
        private FocusableGrid _MainLayout = new FocusableGrid(true);
        FrameBorder _ColorFrame = new FrameBorder();

        public ColorSelectorView(IGroup parentFrame, UIC.UIElementModels.ColorSelector.BaseModel model)
        {
            _MainLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            _MainLayout.Padding = new Microsoft.Maui.Thickness(Dimentions.LeftRightBorder, 0.0, 0.0, Dimentions.ChannelsItemsBorderDip);

            // The Star column lets the label take the remaining width, and the Auto column sizes
            // to the swatch.
            _MainLayout.ColumnDefinitions.Add(new Microsoft.Maui.Controls.ColumnDefinition() { Width = GridLength.Star });
            _MainLayout.ColumnDefinitions.Add(new Microsoft.Maui.Controls.ColumnDefinition() { Width = GridLength.Auto });
            _MainLayout.RowDefinitions.Add(new Microsoft.Maui.Controls.RowDefinition() { Height = GridLength.Auto });

            _Label.HorizontalOptions = LayoutOptions.FillAndExpand;
            FrameworkConverter.GridAdd(_MainLayout, _Label, 0, 0);

            _ColorFrame.Margin = 2;
            _ColorFrame.Padding = 1;

            _ColorFrame.SetBorderColor(MyColors.Black);


            // The swatch has a fixed width of TextBoxShortWidth, whatever the caption's length.
            _ColorFrame.WidthRequest = Dimentions.TextBoxShortWidth;
            // This assignment replaces the uniform margin of 2 set above, leaving the swatch only
            // a right gap of LeftRightBorder.
            _ColorFrame.Margin = new Microsoft.Maui.Thickness(0.0, 0.0, Dimentions.LeftRightBorder, 0.0);

            FrameworkConverter.GridAdd(_MainLayout, _ColorFrame, 1, 0);


            _MainLayout._FormsMyControlHelper.Click += OnClick;
            _MainLayout._FormsMyControlHelper.bLeftToBack = true;
            _MainLayout._FormsMyControlHelper.IsFocusable = true;

            parentFrame.AddChild(_MainLayout);
        }

        private void OnClick()
        {
            // The dialog is attached to whatever window AppWindowsManager reports as current. It
            // receives the stored value, the "ColorSelect" string and the callback.
            var dialog = new PopupColorSelectionDialog(AppWindowsManager.CurrentWindow);
            dialog.Show(_ColorValue, "ColorSelect", OnPopupClick);
        }

        private void OnPopupClick(uint c)
        {
            SetValue(c);
        }

        public void SetValue(uint s)
        {
            _ColorValue = s;

            // Color.FromUint turns the packed uint into the swatch background, so the swatch
            // always matches the stored value.
            _ColorFrame.BackgroundColor = Microsoft.Maui.Graphics.Color.FromUint(s);
        }

        public uint GetValue()
        {
            return _ColorValue;
        }

        public void SetCaption(string s)
        {
            _Label.Text = s;
        }
        //==================================================================
        public void SetVisible(bool v)
        {
            _MainLayout.IsVisible = v;
        }

    }
}// namespace PriroRel::UIElements
