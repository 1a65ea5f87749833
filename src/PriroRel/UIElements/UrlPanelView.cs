/*
 * Shows a vertical options row holding a caption, a URL text entry and a description inside a
 * focusable stack layout, and adds it to the given group. UrlPanelModel drives the view through
 * the IOptionsUrlPanelView_ methods, and the view sends entry text changes, taps, key presses and
 * panel clicks back to the model. On touch devices a menu image button sits beside the entry; the
 * menu key and that button lead to the same model call. The back key moves focus from the entry
 * back to the outer layout.
 */
using PriroRel.MyViews;
using PriroRel.MyViews.Helpers;
using UIC.Actions;
using UIC.DialogPanels;
using UIC.Managers;
using static UIC.PlatformDepended.API;
using UIC.UIElementModels;
using UIC.UIElementModels.Scanner;
using UIC;

using AppWin = UIC.AppWindows.AppWindow;
using Grd = Microsoft.Maui.Controls.Grid;

using Sys = System;
using ProgSharedRes;

namespace PriroRel.UIElements
{
    public class UrlPanelView : IOptionsUrlPanelView, IBaseUIElementView

    {
		/// <summary>
		/// Outer focusable container; it gets focus back when the user leaves the text editor with
		/// the back key.
		/// </summary>
		private FocusableStackLayout _MainLayout = new FocusableStackLayout(true);

		private CaptionLabel _Caption = new CaptionLabel();
		private DescriptionLabel _Description = new DescriptionLabel();

		private NativeEntry _EditText;

		private UrlPanelModel _Model;

		public UrlPanelView(IGroup place, UrlPanelModel panel)
		{
			_Model = panel;

			_EditText = new NativeEntry(_Model.OwnerAppWindow);

			_MainLayout.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.FillAndExpand;
			_MainLayout.Padding = new Microsoft.Maui.Thickness(Dimentions.LeftRightBorder, Dimentions.ChannelsItemsBorderDip, Dimentions.LeftRightBorder, Dimentions.ChannelsItemsBorderDip);
			_MainLayout.Orientation = Microsoft.Maui.Controls.StackOrientation.Vertical;


			Microsoft.Maui.Controls.StackLayout captinLayout = new Microsoft.Maui.Controls.StackLayout();
			captinLayout.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.FillAndExpand;
			captinLayout.Orientation = Microsoft.Maui.Controls.StackOrientation.Horizontal;

			_Caption.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.FillAndExpand;
			_Caption.Margin = new Microsoft.Maui.Thickness(0, 0, Dimentions.LeftRightBorder, 0);
			FrameworkConverter.StackAdd(captinLayout, _Caption);
			FrameworkConverter.StackAdd(_MainLayout, captinLayout);


			_EditText.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.FillAndExpand;
			_EditText.VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.Fill;
			// Text prediction is turned off and the platform URL keyboard layout is requested.
			_EditText.IsTextPredictionEnabled = false;
			_EditText.Keyboard = Microsoft.Maui.Keyboard.Url;
			_EditText.MyKeyPress += _EditText_KeyPress;

			_EditText.TextChanged += _EditText_TextChanged1;

			// Tapping the entry runs the model's TextEditorTap command.
			_EditText.GestureRecognizers.Add(new Microsoft.Maui.Controls.TapGestureRecognizer()
			{
				Command = new Microsoft.Maui.Controls.Command(_Model.TextEditorTap)
			});

			// On touch devices the entry and the menu button share a horizontal row; a minimum
			// width of 1 lets the entry shrink so the fixed-size button still fits.
			if (InputTypeManager.bTouchPressent)
			{
				Microsoft.Maui.Controls.StackLayout hor = new Microsoft.Maui.Controls.StackLayout() { Orientation = Microsoft.Maui.Controls.StackOrientation.Horizontal };
				hor.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.FillAndExpand;

				_EditText.MinimumWidthRequest = 1;
				FrameworkConverter.StackAdd(hor, _EditText);

				ImageButtonView logo = new ImageButtonView(false);
				logo.HeightRequest = Dimentions.MenuCaptionButtonWidth;
				logo.WidthRequest = Dimentions.MenuCaptionButtonWidth;
				logo.Margin = new Microsoft.Maui.Thickness(Dimentions.SmallLogoAndCaptionDivSpace, 0, 0, 0);

				logo.Source = UIImagesManager.MyImageFromResource("toolbar_menu");
				// The button click and the menu key both end in OptionsUrlPanel_Click, so each one
				// starts the same model action.
				logo._FormsMyControlHelper.Click += OptionsUrlPanel_Click;

				FrameworkConverter.StackAdd(hor, logo);

				FrameworkConverter.StackAdd(_MainLayout, hor);
			}
			else
			{
				FrameworkConverter.StackAdd(_MainLayout, _EditText);
			}


			_Description.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.FillAndExpand;
			FrameworkConverter.StackAdd(_MainLayout, _Description);

			// A click anywhere on the outer panel goes to the model's OnMainPanelClick.
			_MainLayout._FormsMyControlHelper.Click += _Model.OnMainPanelClick;

			_MainLayout._FormsMyControlHelper.bLeftToBack = true;
			_MainLayout._FormsMyControlHelper.IsFocusable = true;

			place.AddChild(_MainLayout);
		}


		/// <summary>
		/// Every entry text change goes to the model, including a change made through
		/// IOptionsUrlPanelView_SetValue when the new text differs.
		/// </summary>
		private void _EditText_TextChanged1(object sender, Microsoft.Maui.Controls.TextChangedEventArgs e)
		{
			_Model.OnTextChange(e.NewTextValue);
		}


		/// <summary>
		/// Each action runs only on key down, but the event is marked handled on both down and up,
		/// so neither half reaches other handlers. The back key plays a click, hides the virtual
		/// keyboard and moves focus to the outer layout. The menu key plays a click and opens the
		/// model's panel action.
		/// </summary>
		private void _EditText_KeyPress(object sender, MyExtKeyPressEventArgs args)
		{
			if (MyKeycodes.IsBackFromTextEditor(args.UicArgs.Key))
			{

				if (args.UicArgs.bIsDown)
				{
					UiSounds.PlayClick();
					VirtKeyboard.HideKeyboard(_EditText.GetKeybordObject());

					((FtvAppWindows.AppWindowForms)_Model.OwnerAppWindow).FocusManager.DoRequestFocus(_MainLayout);
				}
				args.Handled = true;
			}

			if (MyKeycodes.IsMenuKey(args.UicArgs.Key))
			{
				if (args.UicArgs.bIsDown)
				{
					UiSounds.PlayClick();
					OptionsUrlPanel_Click();
				}
				args.Handled = true;
			}
		}


		public void IOptionsUrlPanelView_SetDescription(string description)
		{
			_Description.SetTextAndHideIfEmpty(description);
		}



		public void IOptionsUrlPanelView_SetValue(string s)
		{
			_EditText.Text = s;
		}
		public string IOptionsUrlPanelView_GetValue()
		{
			return _EditText.Text;
		}


		public string IOptionsUrlPanelView_GetEpgAliasValueOrNull()
		{
			return null;
		}

		/// <summary>
		/// The caption is hidden when null or empty and shown otherwise.
		/// </summary>
		public void IOptionsUrlPanelView_SetCaption(string caption)
		{
			_Caption.IsVisible = !string.IsNullOrEmpty(caption);
			_Caption.Text = caption;
		}

		/// <summary>
		/// The outer layout, the entry and the caption are switched; the description and the menu
		/// button keep their state.
		/// </summary>
		public void IOptionsUrlPanelView_SetEnabled(bool en)
		{
			_MainLayout.IsEnabled = en;
			_EditText.IsEnabled = en;
			_Caption.IsEnabled = en;
		}

		/// <summary>
		/// Focus and the keyboard are requested through the window's focus manager. This needs
		/// OwnerAppWindow to be an AppWindowForms, or the cast throws InvalidCastException.
		/// </summary>
		public void IOptionsUrlPanelView_DoEnterText()
		{
			((FtvAppWindows.AppWindowForms)_Model.OwnerAppWindow).FocusManager.DoRequestFocusAndShowKeyboard(_EditText);
		}


		private void _MyTimer_Elapsed(object sender, Sys.Timers.ElapsedEventArgs e)
		{
			VirtKeyboard.ShowKeyboard(_EditText.GetKeybordObject());
			_EditText.Focus();
		}

		/// <summary>
		/// The parameter is converted to a width for the owner window, and only the entry's minimum
		/// width is set.
		/// </summary>
		public void IOptionsUrlPanelView_SetMinWidthID(ESetMinWidthIDParam param)
		{
			double w = UIElementModelsViewCreator.MinWidthIDParam2Dimen(_Model.OwnerAppWindow, param);
			_EditText.MinimumWidthRequest = w;
		}


        /// <summary>
        /// Passes true to the model's click handler for both the menu key and the touch button.
        /// </summary>
        private void OptionsUrlPanel_Click()
        {
            _Model.OptionsUrlPanel_Click(true);
        }



        public void OnSkinChanged()
        {

        }


        /// <summary>
        /// Hides or shows the whole panel, caption and description included.
        /// </summary>
        public void SetVisible(bool visible)
        {
            _MainLayout.IsVisible = visible;
        }



		/// <summary>
		/// Gives the virtual keyboard the same native object that the back-key handler uses to hide
		/// it.
		/// </summary>
		public object IOptionsUrlPanelView_GetEditorObjectForVirtKeyboard()
		{
			return _EditText.GetKeybordObject();
		}


	}


}
