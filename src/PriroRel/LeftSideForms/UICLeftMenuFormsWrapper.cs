using System;
using Microsoft.Maui.Controls;
using PriroRel.FtvAppWindows;
using PriroRel.UIElements;
using UIC.AppWindows;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.UIElementModels;

namespace PriroRel.LeftSideForms
{
	/// <summary>
	/// One menu page (options, dialogs, channel list ...) in MAUI views: it creates the page model
	/// of the mode (DlgPanelsFactory), lets the model put its element views into a stack (in a
	/// scroll view unless it is a list page), adds the OK/Cancel/custom buttons and passes the
	/// buttons, commands and focus requests between the page and the window.
	/// </summary>
	public class UICLeftMenuFormsWrapper : UIElementModelsViewCreator.IButtonsControl, UIElementModelsViewCreator.ILeftMenuPageOwnerApi
	{
		public readonly ELeftSideMode Mode;
		DlgPanelInitParams _Imps;
		readonly bool _bRightOptionsMode;
		readonly AppWindow _Wnd;
		public BaseDlgPanel Model;
		StackLayout _Items;
		View _Root;
		LeftSideButtonsPanel _ButtonsPanel;

		public UICLeftMenuFormsWrapper(DlgPanelInitParams imps, ELeftSideMode mode, bool rightOptionsMode, AppWindow wnd)
		{
			_Imps = imps ?? new DlgPanelInitParams();
			Mode = mode;
			_bRightOptionsMode = rightOptionsMode;
			_Wnd = wnd;
		}

		public View CreateView(MyBundle state, IGroup dbgParent, ref View buttonsLayoutOrNull)
		{
			_Items = new StackLayout() { Spacing = UIC.Dimentions.VerticalGroupsDiv, HorizontalOptions = LayoutOptions.Fill };
			var creator = new UIElementModelsViewCreator(new MyStackLayoutGroup(_Items), this, this);
			Model = DlgPanelsFactory.Create(new DlgPanelsFactory.CreateParams(Mode, _Imps, state, creator, _Wnd, _bRightOptionsMode, 0), _Imps);
			if (Model == null)
				return null;
			// a list page whose list view is not placed yet (the guide in place of the menu) gives it here
			if (Model.GetViewObjectForListMode() is View listView && listView.Parent == null)
				_Items.Children.Add(listView);
			_Root = BaseDlgPanel.IsListModeDialog(Mode) || BaseDlgPanel.IsNeedFillToParent(Mode)
				? _Items : new ScrollView() { Content = _Items, Orientation = ScrollOrientation.Vertical };
			if (Model.IsNeedButtons())
			{
				_ButtonsPanel = new LeftSideButtonsPanel(this, _Wnd);
				_ButtonsPanel.AddButtonsPanelToView(null, Model, Model.GetOKButtonCaptionOrNull(), Model.GetCustomButtonCaptionOrNull(), Model.GetSecondCustomButtonCaptionOrNull());
				buttonsLayoutOrNull = _ButtonsPanel.ButtonPanelView;
			}
			// A channel list goes into its place here: the left side gives it the place as parent.
			if (IsChannelList() && dbgParent != null)
			{
				dbgParent.AddStarChild(_Root);
				TryAfterRealAddView();
			}
			return _Root;
		}

		/// <summary>Runs once the page is in the window: the page finishes itself and may take the focus.</summary>
		public void TryAfterRealAddView()
		{
			if (Model == null || Model.bAfterCreateLeftPanelCalled)
				return;
			Model.bAfterCreateLeftPanelCalled = true;
			Model.AfterCreateLeftPanel();
			if (BaseDlgPanel.IsNeedFocusAfterCreate(_Wnd))
				FindFocus();
		}

		public void OnBeforeDestroy()
		{
			Model?.BeforeDestroy();
		}

		public void OnDestroy()
		{
			_ButtonsPanel?.OnDestroy();
			_ButtonsPanel = null;
		}

		/// <summary>True when the page keeps the button for itself (and stays open).</summary>
		public bool OnDialogButton(ELeftSideDialogButton btn, bool isHardwareKey)
		{
			if (Model == null)
				return false;
			switch (btn)
			{
				case ELeftSideDialogButton.OK:
					var top = PopupDialogs.PopupDialogsManager.TopDialogOrNull();
					if (Model.DoSelfOK(isHardwareKey) == BaseDlgPanel.EResult.NoClose)
						return true;
					if (PopupDialogs.PopupDialogsManager.TopDialogOrNull() == top)
						return false;
					// a popup the OK raised (the TV sources' scan offer) stays over the page it goes back to
					_Wnd.IUIMainApi_Back(EBackType.NormalAndNoCloseMessageBox, ELeftSideDialogButton.OK);
					return true;
				case ELeftSideDialogButton.Cancel:
					return Model.OnCancel();
				case ELeftSideDialogButton.Custom:
					return Model.DoCustomButton();
				case ELeftSideDialogButton.SecondCustom:
					return Model.DoSecondCustomButton();
			}
			return false;
		}

		/// <summary>The first focusable view of the page, else its first button (a page of texts only: OK takes Enter).</summary>
		public bool FindFocus()
		{
			var fm = (_Wnd as AppWindowForms)?.FocusManager;
			return fm != null && _Root != null && (fm.FindFocus(_Root) || _ButtonsPanel?.ButtonPanelView != null && fm.FindFocus(_ButtonsPanel.ButtonPanelView));
		}

		public bool IsChannelList()
		{
			return Mode.IsChannelList();
		}

		public bool SendSimpleCommand(EUICSimpleCommands cmd)
		{
			return Model != null && Model.SendSimpleCommand(cmd);
		}

		public void OnUpdateOfParameter(DlgPanelInitParams imps)
		{
			// A rebuilt view (UpdateMenuPanelView) creates its page with the new parameters.
			_Imps = imps ?? _Imps;
			Model?.OnUpdateOfParameter(imps);
		}

		public void SetButtonVisible(ELeftSideDialogButton btn, bool visible)
		{
			_ButtonsPanel?.SetButtonVisible(btn, visible);
		}

		public void SetButtonText(ELeftSideDialogButton btn, string text)
		{
			_ButtonsPanel?.SetButtonText(btn, text);
		}

		public void ILeftMenuPageOwnerApi_SetFocus(int index)
		{
			if (_Items == null || index < 0 || index >= _Items.Children.Count)
				return;
			var fm = (_Wnd as AppWindowForms)?.FocusManager;
			if (fm == null)
				return;
			var v = _Items.Children[index] as View;
			if (!fm.DoRequestFocus(v) || !fm.IsPossibleFocusable(v))
				fm.FindFocus(v);
		}

		public void ILeftMenuPageOwnerApi_UpdateAfterVisibleChange()
		{
			(_Items as IView)?.InvalidateMeasure();
		}

		public void ILeftMenuPageOwnerApi_AddButtonsTo(BaseDlgPanel context, IGroup panel)
		{
			_ButtonsPanel ??= new LeftSideButtonsPanel(this, _Wnd);
			_ButtonsPanel.AddButtonsPanelToView(panel, context, context.GetOKButtonCaptionOrNull(), context.GetCustomButtonCaptionOrNull(), context.GetSecondCustomButtonCaptionOrNull());
		}

		public IntPtr GetParentWndForDialog()
		{
			var api = (_Wnd as AppWindowForms)?.OsWindowApi;
			return api != null ? api.GetWindowHandle() : IntPtr.Zero;
		}
	}
}
