using System;
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using PriroRel.MyViews;
using UIC;
using UIC.UIElementModels;
using UIC.UIElementModels.SearchPanel;
using static UIC.PlatformDepended.API;

namespace PriroRel.UIElements
{
	/// <summary>
	/// The search box of the tool bars: typed text goes to the searching implementation, keys to
	/// the search controller (digits of the remote may pick channels or letters), and the on-screen
	/// keyboard opens with the focus unless it is turned off.
	/// </summary>
	public class SearchTextPanelView : ISearchTextPanelView
	{
		readonly SearchTextModel _Model;
		readonly NativeEntry _Entry;
		bool _bMsgMode;
		bool _bNotShowVirtualKeyboard;

		public SearchTextPanelView(IGroup group, SearchTextModel model)
		{
			_Model = model;
			_Entry = new NativeEntry(model.OwnerAppWindow) { IsVisible = false, VerticalOptions = LayoutOptions.Center, MinimumWidthRequest = Dimentions.TextBoxShortWidth };
			_Entry.TextChanged += (s, e) =>
			{
				if (!_bMsgMode)
					_Model.SearchTextPanelModel?.SearchController?.SearchingImplementation?.ISearchingImplementation_OnTextChanged(e.NewTextValue ?? "");
			};
			_Entry.MyKeyPress += (s, a) =>
			{
				bool handled = false;
				_Model.SearchTextPanelModel?.SearchController?.OnKeyPress(a.UicArgs, ref handled);
				a.Handled = handled;
			};
			_Entry.MyFocusChange += f =>
			{
				if (f)
					_Model.SearchTextPanelModel?.SearchController?.OnTextBoxPanelFocus();
			};
			if (model.bStretchHorizontally)
				group.AddStarChild(_Entry, false);
			else
				group.AddChild(_Entry);
		}

		public void ISearchTextPanelView_EnableSearchMode(bool en) => _Entry.IsVisible = en;

		public void ISearchTextPanelView_SelectLastChar()
		{
			int len = _Entry.Text?.Length ?? 0;
			if (len > 0)
				_Entry.SetSelection(len - 1, 1);
		}

		public void ISearchTextPanelView_ResetSelectionAndCursorToEnd()
		{
			_Entry.SetSelection(_Entry.Text?.Length ?? 0);
		}

		public void ISearchTextPanelView_SetText(string s, bool msgMode)
		{
			_bMsgMode = msgMode;
			_Entry.Text = s ?? "";
			var c = msgMode ? ProgSharedRes.MyColors.SecondColor : ProgSharedRes.MyColors.EditorTextColor;
			if (c != null)
				_Entry.TextColor = c;
		}

		public string ISearchTextPanelView_GetText() => _Entry.Text ?? "";

		public void ISearchTextPanelView_ShowKeyboard()
		{
			if (!_bNotShowVirtualKeyboard)
				VirtKeyboard?.ShowKeyboard(_Entry.GetKeybordObject());
		}

		public void ISearchTextPanelView_HideKeyboard()
		{
			VirtKeyboard?.HideKeyboard(_Entry.GetKeybordObject());
		}

		public void ISearchTextPanelView_DoRequestFocus()
		{
			Code.FocusManagerForms.DoRequestFocus(_Model.OwnerAppWindow, _Entry);
		}

		public void ISearchTextPanelView_SetNotShowVirtualKeyboard(bool v) => _bNotShowVirtualKeyboard = v;

		/// <summary>Asks how the remote's digits type: as channel numbers or as letters.</summary>
		public void ISearchTextPanelView_ShowPopupKeyboardTypeDialog(EventHandler OnOK)
		{
			var names = new List<string>() { TALSALIA.Loc.g.GetString("Only numbers"), TALSALIA.Loc.g.GetString("Text by RC numbers") };
			int current = UIC.Managers.InputTypeManager.RcKeyboardMode == UIC.Managers.InputTypeManager.ETextInputType.TextByRcNumbers ? 1 : 0;
			PlatformDialogs.ShowCustomListDlg(names, current, TALSALIA.Loc.g.GetString("Channel_numbers_options"), index =>
			{
				UIC.Managers.InputTypeManager.RcKeyboardMode = index == 1 ? UIC.Managers.InputTypeManager.ETextInputType.TextByRcNumbers : UIC.Managers.InputTypeManager.ETextInputType.VirtualKeyboard;
				OnOK?.Invoke(this, EventArgs.Empty);
			}, false);
		}

		public bool ITopPanelItem_UpdateWidthPull(ref double parentWidth)
		{
			if (_Model.bStretchHorizontally || !_Entry.IsVisible)
				return false;
			double w = _Entry.MinimumWidthRequest;
			if (parentWidth < w)
				return false;
			parentWidth -= w;
			return true;
		}

		public bool ApplyWidth(ref double parentWidth)
		{
			if (!_Entry.IsVisible || parentWidth <= 0)
				return false;
			_Entry.WidthRequest = Math.Max(_Entry.MinimumWidthRequest, parentWidth);
			parentWidth = 0;
			return true;
		}
	}
}
