/*
 * Shows a dialog panel, built by DlgPanelsFactory for a left-side mode, inside a popup and wires
 * the popup's OK, Cancel and Custom buttons to that panel. Show creates the meta panel, then the
 * layout, then the panel, and only then sets the caption and shows the popup. The later lifecycle
 * overrides (animation end, parent init, close) all forward to the same panel held in _UIEContext.
 */
using UIC.DialogPanels.DlgPanelsMetaParams;
using PriroRel.MyViews;
using ProgSharedRes;
using NoPCL;
using UIC;
using UIC.AppWindows;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.PlatformDepended;
using static UIC.PlatformDepended.API;
using UIC.UIElementModels;

namespace PriroRel.PopupDialogs
{
    internal class PopupBaseUIElementsDlg : PopupBaseDialog, UIElementModelsViewCreator.IButtonsControl
	{
		/// <summary>
		/// Panel returned by the factory; it is null until Show gets one, which IsTextBoxPresent
		/// and OnCloseDialog check for.
		/// </summary>
		private BaseDlgPanel _UIEContext;
        private BaseMetaDlgPanel _MetaDlgPanel;

        public PopupBaseUIElementsDlg(AppWindow appWindow) : base(appWindow, false, 0f)
        {

        }

        public override bool IsTextBoxPresent()
        {
            return _UIEContext != null && _UIEContext.IsTextBoxPresent();
        }

        public bool Show(ELeftSideMode id, DlgPanelInitParams pip)
        {
            // Set before any layout exists; IsWideDialog reads it and answers false while it is
            // null.
            _MetaDlgPanel = DlgPanelsFactory.CreateMetaDlgPanel(id, pip);

			if (!CreateLayout2("test", null, id.ToString()))
			{
				return false;
			}
			UIElementModelsViewCreator uievc = new UIElementModelsViewCreator(_PopupChildElementsGroup, this);
			DlgPanelsFactory.CreateParams cp = new DlgPanelsFactory.CreateParams(id, pip, new MyBundle(), uievc, pip.OwnerAppWindowForPpopup);

            // Lets the panel's init parameters close this popup through its Close method.
            pip.PopupDoCloseOnwer2 += new SimpleEventHandler(Close);
            _UIEContext = DlgPanelsFactory.Create(cp, pip);

			// If the factory returns no panel, nothing is shown and false goes back to the caller; the popup,
			// counted open since its constructor, is closed (else the next Back closes it instead of what is shown).
			if (_UIEContext == null)
			{
				Close();
				return false;
			}
			SetCaption(_UIEContext.GetCaption());
			AfterAllControlsAdded(_UIEContext.IsNeedButtons());

			string OKCaptionorNull = _UIEContext.GetOKButtonCaptionOrNull();
            string CancelCaption = _UIEContext.GetCancelCaption();
            string customCaptionOrNull = _UIEContext.GetCustomButtonCaptionOrNull();

            // OK hands the decision to the panel via OnOk, while Cancel and Custom always run
            // their panel handler and then close.
            SetButton(ELeftSideDialogButton.OK, OKCaptionorNull, () =>
            {
                OnOk();
            });

            SetButton(ELeftSideDialogButton.Cancel, CancelCaption, () =>
            {
                _UIEContext.OnCancel();
                Close();
            });

            SetButton(ELeftSideDialogButton.Custom, customCaptionOrNull, () =>
            {
                _UIEContext.DoCustomButton();
                Close();
            });

			Show();
			return true;
		}

		protected override bool IsWideDialog()
		{
			return _MetaDlgPanel != null && _MetaDlgPanel.IsNeedWideDialog();
		}

         protected override void OnAppearingAnimationEnd()
         {
			base.OnAppearingAnimationEnd();
            _UIEContext.AfterFinishAnimation();
         }

         protected override void OnParentInit()
		{
			// AfterCreateLeftPanel runs at most once per panel; the flag stays set for any later
			// parent init.
			if (!_UIEContext.bAfterCreateLeftPanelCalled)
			{
				_UIEContext.AfterCreateLeftPanel();
			}
			_UIEContext.bAfterCreateLeftPanelCalled = true;
		}

		private void OnOk()
		{
			// Only EResult.NoClose keeps the popup open; every other result closes it.
			if (_UIEContext.DoSelfOK(false) != BaseDlgPanel.EResult.NoClose)
			{
				Close();
			}
		}

		public void IPopupLeftSideBasePageOwner_Close()
		{
			Close();
		}

		protected override void OnCloseDialog()
		{
			if (_UIEContext != null)
			{
				_UIEContext.BeforeDestroy();
			}
			// The on-screen keyboard is hidden whether or not a panel was created.
			VirtKeyboard.HideKeyboardForActivity(null);
		}

		public void SetButtonVisible(ELeftSideDialogButton btn, bool visible)
		{

		}

		public void SetButtonText(ELeftSideDialogButton btn, string text)
		{
			SetButtonTextHelper(btn, text);
		}


		internal static void ShowCH(BaseTypes.Channel ch, bool isNew, ChList.Node node, AppWindow w)
		{
			// A null channel or node leaves that parameter at its default; the popup itself is
			// opened through the window's RaisePopupDlgPanel in ChannelProperties mode.
			DlgPanelInitParams pars = new DlgPanelInitParams();
			if (ch != null)
			{
				pars.ObjectParam = ch;
			}
			pars.BoolParam = isNew;
			if (node != null)
			{
				pars.Node = node;
			}
			w.RaisePopupDlgPanel(ELeftSideMode.ChannelProperties, pars);
		}
    }
}
