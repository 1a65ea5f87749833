/*
 * Builds a tappable, focusable vertical block with a centred caption above a description, adds it
 * to a parent group, and forwards clicks to the button model's OnClick. After construction the
 * model drives the view through the IOptionsButtonView_ methods. These change the caption text,
 * the description text, visibility, the enabled state together with the caption colour, and
 * keyboard focus. Focus requests go through the focus manager of the model's owning window, which
 * is cast to AppWindowForms.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Controls.Platform;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Platform;
using Microsoft.Maui.Graphics.Text;

using UIC;
using UIC.UIElementModels;
using ProgSharedRes;
using PriroRel.MyViews;
using PriroRel.FtvAppWindows;



namespace PriroRel.UIElements
{
    public class ButtonView : IOptionsButtonView
    {
        /// <summary>
        /// The model supplies both the click handler wired in the constructor and the owning window
        /// used for focus requests.
        /// </summary>
        private UIC.UIElementModels.ButtonModel _Model;

        protected FocusableStackLayout _MainLayout = new FocusableStackLayout(true);
        CaptionLabel _Caption = new CaptionLabel();
        DescriptionLabel _Description = new DescriptionLabel();


        //==========================================================================
        public ButtonView(IGroup parentFrame, ButtonModel panel)
        {
            _Model = panel;

            _MainLayout.HorizontalOptions = LayoutOptions.Fill;
            // Only the bottom margin is set, which leaves a ChannelsItemsBorderDip gap below each
            // button when buttons are stacked.
            _MainLayout.Margin = new Microsoft.Maui.Thickness(0.0, 0.0, 0.0, Dimentions.ChannelsItemsBorderDip);
            _MainLayout.Orientation = StackOrientation.Vertical;
            _MainLayout.Spacing = Dimentions.CaptionAndDescriptionMinusDiv;
            _MainLayout.BackgroundColor = MyColors.ButtonBackColor;

            _Caption.HorizontalOptions = LayoutOptions.Fill;
            _Caption.Margin = new Microsoft.Maui.Thickness(Dimentions.LeftRightBorder, 0.0,0.0, 0.0);
            _Caption.HorizontalTextAlignment = Microsoft.Maui.TextAlignment.Center;
            _MainLayout.Children.Add(_Caption);
            _Description.HorizontalOptions = LayoutOptions.Fill;
            _MainLayout.Children.Add(_Description);
            // The model's OnClick is subscribed directly, so the model alone decides what a click
            // does and this view keeps no click state.
            _MainLayout._FormsMyControlHelper.Click += _Model.OnClick;
            // Together with IsFocusable below, this lets the focus helper treat the block as a
            // focus target.
            _MainLayout._FormsMyControlHelper.bLeftToBack = true;
            _MainLayout._FormsMyControlHelper.IsFocusable = true;
            parentFrame.AddChild(_MainLayout);
        }

        //==========================================================================
        public void IOptionsButtonView_SetCaption(string c)
        {
            _Caption.Text = c;
        }
        //==========================================================================
        public void IOptionsButtonView_SetTooltip(string tooltip)
        {
            _Description.SetTextAndHideIfEmpty(tooltip);
        }
        //==========================================================================
        public void IOptionsButtonView_SetVisible(bool v)
        {
            _MainLayout.IsVisible = v;
        }
        //==========================================================================
        public void IOptionsButtonView_SetEnabled(bool v)
        {
            _MainLayout.IsEnabled = v;
            // The enabled state is shown through the caption colour: MainColor when enabled,
            // DisabledMainColor when not. The description's colour is left unchanged.
            _Caption.TextColor = v ? MyColors.MainColor : MyColors.DisabledMainColor;
        }
        //==========================================================================
        public void IOptionsButtonView_RequestFocus()
        {
            (_Model.OwnerAppWindow as AppWindowForms).FocusManager.DoRequestFocus(_MainLayout);
        }
    }
}
