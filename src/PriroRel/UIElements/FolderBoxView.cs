/*
 * Edits a folder path with a caption, a native text entry and a description stacked vertically. On
 * touch devices a menu-icon button next to the entry also opens the folder browser. A click on the
 * whole block calls the model's BrowserButton_Click, leaving folder picking to the model, which
 * pushes the text back through SetValue or SetUIValue. GetValue returns whatever the entry holds,
 * including text typed by hand. SetEnabled changes the block's enabled state as well as the
 * entry's colours.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls.Shapes;
using Microsoft.Maui.Graphics;
using Microsoft.Maui.Layouts;
using Microsoft.Maui.Controls.Platform;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Controls.Xaml;
using Microsoft.Maui.Controls;

using TALSALIA;
using UIC;
using ProgSharedRes;
using UIC.MenuModels;
using UIC.AppWindows;
using UIC.UIElementModels;
using UIC.UIElementModels.Folder;
using UIC.Managers;

using PriroRel.MyViews;

namespace PriroRel.UIElements
{
    //==================================================================
    class FolderBoxView : IFolderView, IBaseUIElementView
    {
        /// <summary>
        /// The NativeEntry is built with the model's owning window, so the model must be known
        /// before the entry exists.
        /// </summary>
        protected NativeEntry _EditText;
        private BaseModel _FolderPanel;

        FocusableStackLayout _Main = new FocusableStackLayout(true);
        CaptionLabel _Caption = new CaptionLabel();
        DescriptionLabel _Description = new DescriptionLabel();

        //==================================================================
        public FolderBoxView(IGroup place, BaseModel panel)
        {
            _FolderPanel = panel;
            _EditText = new NativeEntry(panel.OwnerAppWindow);

            _Main.HorizontalOptions = LayoutOptions.FillAndExpand;
            _Main.Padding = new Microsoft.Maui.Thickness(Dimentions.LeftRightBorder, Dimentions.ChannelsItemsBorderDip, Dimentions.LeftRightBorder, Dimentions.ChannelsItemsBorderDip);
            _Main.Orientation = StackOrientation.Vertical;

            _Caption.HorizontalOptions = LayoutOptions.FillAndExpand;
            _Caption.Margin = new Microsoft.Maui.Thickness(0.0, 0.0,Dimentions.LeftRightBorder,0.0);
            _Main.Children.Add(_Caption);

            _EditText.HorizontalOptions = LayoutOptions.FillAndExpand;
            // When touch input is present, the entry shares a horizontal row with a browse button;
            // otherwise the entry alone sits in the stack.
            if (InputTypeManager.bTouchPressent)
            {
                StackLayout stackFol = new StackLayout() { Orientation = StackOrientation.Horizontal };
                stackFol.HorizontalOptions = LayoutOptions.FillAndExpand;

                // A minimum width of 1 lets the entry give up width to the fixed-size button
                // beside it.
                _EditText.MinimumWidthRequest = 1;
                stackFol.Children.Add(_EditText);

                ImageButtonView btition = new ImageButtonView(false);

                // The button is square, MenuCaptionButtonWidth on each side, with a
                // SmallLogoAndCaptionDivSpace gap to its left.
                btition.HeightRequest = Dimentions.MenuCaptionButtonWidth;
                btition.WidthRequest = Dimentions.MenuCaptionButtonWidth;
                btition.Margin = new Microsoft.Maui.Thickness(Dimentions.SmallLogoAndCaptionDivSpace, 0.0, 0.0, 0.0);


                btition.Source = ProgSharedRes.UIImagesManager.MyImageFromResource("toolbar_menu");
                // Both this button and the whole block, wired below, call the same handler, so on
                // touch there are two ways to open the browser.
                btition._FormsMyControlHelper.Click += BrowserButton_Click;
                stackFol.Children.Add(btition);
                _Main.Children.Add(stackFol);
            }
            else
            {
                _Main.Children.Add(_EditText);
            }

            _Description.HorizontalOptions = LayoutOptions.FillAndExpand;
            _Main.Children.Add(_Description);
            _Main._FormsMyControlHelper.IsFocusable = true;
            _Main._FormsMyControlHelper.Click += BrowserButton_Click;
            _Main._FormsMyControlHelper.bLeftToBack = true;

            place.AddChild(_Main);
        }

        //==================================================================
        public void SetCaption(string s)
        {
            _Caption.Text = s;
        }
        //==================================================================
        public void SetTooltip(string s)
        {
             _Description.SetTextAndHideIfEmpty(s);
        }
        //==================================================================
        public void SetValue(string s)
        {
            _EditText.Text = s;
        }
        //==================================================================
        public string GetValue()
        {
            return _EditText.Text;
        }
        //==================================================================
        public void SetEnabled(bool en)
        {
            _Main.IsEnabled = en;
            _EditText.IsEnabled = en;
            // The entry's back and text colours are set explicitly for each state: EditorBackColor
            // and EditorTextColor when enabled, and the disabled variants otherwise.
            _EditText.BackgroundColor = en ? MyColors.EditorBackColor : MyColors.EditorDisabledBackColor;
            _EditText.TextColor = en ? MyColors.EditorTextColor : MyColors.EditorDisabledTextColor;
        }
        //==================================================================
        public void SetVisible(bool v)
        {
            _Main.IsVisible = v;
        }

        #region IBaseUIElementView
        //==================================================================
        public void OnSkinChanged()
        {
        }
        //==================================================================
        public void SetUIValue(string s)
        {
            // SetUIValue does the same as SetValue and only sets the entry text.
            _EditText.Text = s;
        }

        #endregion


        //==================================================================
        protected void BrowserButton_Click()
        {
            // The view does no browsing itself and passes the request to the model.
            _FolderPanel.BrowserButton_Click();
        }
    }
}
