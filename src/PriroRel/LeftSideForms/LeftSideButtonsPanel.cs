/*
 * Builds and runs the row of dialog buttons (OK, Back or Cancel, and up to two custom buttons)
 * under a left-side form, and sends their clicks to the owning wrapper. AddButtonsPanelToView must
 * run first: it creates the horizontal layout, and CreateButton and the lookups all use it. Each
 * click first asks the owner's OnDialogButton, and only if that returns false does the owning
 * window go back or send a command. The panel subscribes to the static localization event when it
 * is built and unsubscribes in OnDestroy, which refreshes the Back/Cancel caption on a language
 * change.
 */
using static TALSALIA.Loc;
using Microsoft.Maui.Controls;
using UIC.DialogPanels;
using UIC.Actions;
using UIC.Helpers;
using UIC.AppWindows;
using UIC.UIElementModels;
using PriroRel.MyViews.Helpers;
using PriroRel.MyViews;
using PriroRel;

namespace PriroRel.LeftSideForms
{
	public class LeftSideButtonsPanel
	{
		StackLayout _ButtonPanelView;
		TextButtonView _OKButton;
		TextButtonView _BackButton;

		TextButtonView _CustomButton;
		TextButtonView _SecondButton;

		UICLeftMenuFormsWrapper _Owner;

		public AppWindow OwnerAppWindow;

		internal StackLayout ButtonPanelView
		{
			get
			{
				return _ButtonPanelView;
			}
		}

		/// <summary>
		/// The localization handler is attached here rather than per build, so one OnDestroy call
		/// balances it; without that call the static event keeps this panel reachable and keeps
		/// invoking its handler.
		/// </summary>
		public LeftSideButtonsPanel(UICLeftMenuFormsWrapper o, AppWindow wnd)
		{
			_Owner = o;

			OwnerAppWindow = wnd;

			UIC.Loc.OnLocalizationChanged += Loc_OnLocalizationChanged;
		}

		void Loc_OnLocalizationChanged()
		{
			if (_BackButton != null)
			{
				_BackButton.Text = GetBackCaption();
			}
		}

		/// <summary>
		/// Resets all four button references so lookups never return buttons from an earlier build,
		/// even though the old layout is not removed here.
		/// </summary>
		public void AddButtonsPanelToView(IGroup parentView, BaseDlgPanel context, string caption = null, string customCaption = null, string custom2OrNull = null)
		{
			_CustomButton = null;
			_OKButton = null;
			_SecondButton = null;
			_BackButton = null;

			_ButtonPanelView = new StackLayout()
			{
				Orientation = StackOrientation.Horizontal,
				Margin = new Thickness(0, parentView != null ? UIC.Dimentions.VerticalDivForButtons : UIC.Dimentions.LeftRightBorder, UIC.Dimentions.LeftRightBorder, UIC.Dimentions.LeftRightBorder),
				HorizontalOptions = new LayoutOptions(LayoutAlignment.End, true),
				Spacing = UIC.Dimentions.ButtonsDiv
			};

			if (parentView != null)
			{
				parentView.AddChild(_ButtonPanelView);
			}

			// True unless the dialog is in right-options mode on the main window; it decides
			// whether a default OK button and a Back button are created.
			bool  bOkAdded =  !context.bRightOptionsMode || OwnerAppWindow.WindowClassID != MultiAppWindow.EWCID.Main;


			// NO_OK_BUTTON suppresses OK outright; otherwise an explicit caption forces OK even
			// when bOkAdded is false, and a null caption falls back to the localized OK text.
			if (caption != BaseDlgPanel.NO_OK_BUTTON)
			{
				if (bOkAdded || (caption != null))
				{
					if (caption == null)
					{
						caption = TALSALIA.Loc.g.GetString("Button_OK");
					}

					_OKButton = CreateButton(caption, this.okButton_Click);
				}
			}

			// Must come after the OK step, because GetBackCaption reads _OKButton to choose
			// between Back and Cancel.
			if (bOkAdded)
			{
				_BackButton = CreateButton(GetBackCaption(), backButton_Click);
			}

			if ((customCaption != null) && (customCaption.Length != 0))
			{
				_CustomButton = CreateButton(customCaption, this.customButton_Click);
			}

 			if ((custom2OrNull != null) && (custom2OrNull.Length != 0))
 			{
 			    _SecondButton = CreateButton(custom2OrNull, this.secondCustomButton_Click);
 			}
		}

		/// <summary>
		/// Returns "Button_Back" when there is no OK button and "Button_Cancel" when there is one,
		/// so a lone button reads as Back and a pair reads OK/Cancel.
		/// </summary>
		string GetBackCaption()
		{
			if (_OKButton == null)
			{
				return g.GetString("Button_Back");
			}
			return g.GetString("Button_Cancel");
		}

		public void OnDestroy()
		{
			UIC.Loc.OnLocalizationChanged -= Loc_OnLocalizationChanged;

			_ButtonPanelView = null;
		}

		/// <summary>
		/// Buttons are appended in call order, so the row shows OK, Back, custom, second custom,
		/// aligned to the end.
		/// </summary>
		private TextButtonView CreateButton(string caption, Action proc)
		{
			TextButtonView button = new TextButtonView() { Text = caption};

			button._FormsMyControlHelper.Click += proc;

			if (UIC.Options.bCyclicMoving)
			{
				button._FormsMyControlHelper.MyKeyPress += DownKeyPressProc;
			}

			_ButtonPanelView.Children.Add(button);

			return button;
		}

		/// <summary>
		/// Marks every Down key event as handled, both press and release, so Down never travels
		/// further. It moves focus to the window's back button only on the press, and only if that
		/// button exists.
		/// </summary>
		void DownKeyPressProc(object sender, UICKeyEventArgs args, ref bool handled)
		{
			if (args.Key == MyKeycode.DpadDown)
			{
				if ((args.bIsDown) && (OwnerAppWindow.BackButton !=  null))
				{
					OwnerAppWindow.BackButton.FocusToBackButton();
				}
				handled = true;
			}
		}

		/// <summary>
		/// Returns null for a button that was not created, which turns SetButtonText,
		/// SetButtonVisible and SetButtonFocus into no-ops.
		/// </summary>
		TextButtonView FindButtonByID(ELeftSideDialogButton btn)
		{
			switch (btn)
			{
				case ELeftSideDialogButton.Cancel: return _BackButton;
				case ELeftSideDialogButton.Custom: return _CustomButton;
				case ELeftSideDialogButton.SecondCustom: return _SecondButton;
				case ELeftSideDialogButton.OK: return _OKButton;
			}
			return null;
		}

		public void SetButtonText(ELeftSideDialogButton btn, string text)
		{
			var target = FindButtonByID(btn);

			if (target != null)
			{
				target.Text = text;
			}
		}

		public void SetButtonVisible(ELeftSideDialogButton btn, bool visible)
		{
			var target = FindButtonByID(btn);

			if (target != null)
			{
				target.IsVisible = visible;
			}
		}

		protected void SetButtonFocus(ELeftSideDialogButton btn)
		{
			var target = FindButtonByID(btn);

			if (target != null)
			{
				(OwnerAppWindow as PriroRel.FtvAppWindows.AppWindowForms).FocusManager.DoRequestFocus(target);
			}
		}

		private void okButton_Click()
		{
			if (!_Owner.OnDialogButton(ELeftSideDialogButton.OK, false))
			{
				OwnerAppWindow.IUIMainApi_Back(UIC.AppWindows.EBackType.Normal, ELeftSideDialogButton.OK);
			}
		}

		void secondCustomButton_Click()
		{
			if (!_Owner.OnDialogButton(ELeftSideDialogButton.SecondCustom, false))
			{
				OwnerAppWindow.IUIMainApi_Back(UIC.AppWindows.EBackType.Normal, ELeftSideDialogButton.SecondCustom);
			}
		}

		void customButton_Click()
		{
			if (!_Owner.OnDialogButton(ELeftSideDialogButton.Custom, false))
			{
				OwnerAppWindow.IUIMainApi_Back(UIC.AppWindows.EBackType.Normal, ELeftSideDialogButton.Custom);
			}
		}

		/// <summary>
		/// When the owner does not handle the click, right-options mode on the main window sends a
		/// Cancel command instead of navigating back.
		/// </summary>
		void backButton_Click()
		{
			if (!_Owner.OnDialogButton(_Owner.Model.IsCancelBackButton() ? ELeftSideDialogButton.Cancel : ELeftSideDialogButton.Cancel, false))
			{
				if ((_Owner.Model != null) && (_Owner.Model.bRightOptionsMode && (OwnerAppWindow == AppWindowsManager.MainWindow)))
				{
					OwnerAppWindow.IUIMainApi_SendSimpleCommand(EUICSimpleCommands.Cancel);
					return;
				}
				OwnerAppWindow.IUIMainApi_Back(UIC.AppWindows.EBackType.Normal, ELeftSideDialogButton.Cancel);
			}
		}
	}
}
