using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Maui.Controls;
using PriroRel.MyViews.Helpers;
using UIC;
using UIC.AppWindows;
using UIC.Helpers;
using UIC.UIElementModels;
using UIC.UIElementModels.List;

namespace PriroRel.MyViews
{
	/// <summary>
	/// The list of the popup dialogs and the scheduler: it shows item models (ListItemBaseModel)
	/// in cells derived from ListItemViewCellBase, moves the selection by key (BaseListKeyImp),
	/// colours the items through ListStateAndBackground and raises OnItemClick for OK keys and
	/// item clicks.
	/// </summary>
	public class MyListView : ListView, IListItemBaseModelClickReceiver, BaseListKeyImp.IBaseListKeyImpOwner, IMyFocusable
	{
		/// <summary>
		/// Base of the cells: the caption label, and the click and colour wiring of AfterConstructor.
		/// </summary>
		public class ListItemViewCellBase : ViewCell
		{
			public CaptionLabel _Caption = new CaptionLabel();

			protected void AfterConstructor(View v, bool clickable = true)
			{
				v.SetBinding(VisualElement.BackgroundColorProperty, new Binding(nameof(ListItemBaseModel.BackColor)));
				if (!clickable)
					return;
				var tap = new TapGestureRecognizer();
				tap.Tapped += (s, e) =>
				{
					if (BindingContext is ListItemBaseModel m && m.ClickReceiver != null)
						m.ClickReceiver.OnItemClickFromItem(m, EClickSource.ShortTouch);
				};
				v.GestureRecognizers.Add(tap);
			}
		}

		/// <summary>The item of a list that has nothing to show.</summary>
		public class EmptyListItemModel : FTVListItemModelBase
		{
			public string Caption { get; set; }

			public EmptyListItemModel(MyListView lv) : base(lv.ListStateAndBackground, null)
			{
			}

			public override bool IsGroupHeaderOrFakeItem() => true;
			public override string GetTextForWidth() => Caption;
			public override bool IsSame(ListItemBaseModel p) => this == p;
		}

		public readonly AppWindow OwnerAppWindow;
		public readonly ListStateAndBackground ListStateAndBackground = new ListStateAndBackground();
		public readonly FormsMyControlHelper _FormsMyControlHelper;
		public List<object> _Items = new List<object>();
		public event Action<ListItemBaseModel> OnItemClick;
		/// <summary>Gets Left and Right at the list and its focus (the panel around the list).</summary>
		public IUIKeyEvent UIKeyEvent;
		readonly BaseListKeyImp _KeyImp;
		int _Current = -1;

		public MyListView(AppWindow wnd, bool isBackButtonPresent = false, bool isLeftRightAsPages = false) : base(ListViewCachingStrategy.RecycleElement)
		{
			OwnerAppWindow = wnd;
			_KeyImp = new BaseListKeyImp(wnd, this, isBackButtonPresent, isLeftRightAsPages);
			_FormsMyControlHelper = new FormsMyControlHelper(this) { IsFocusable = true };
			SelectionMode = ListViewSelectionMode.Single;
			SeparatorVisibility = SeparatorVisibility.None;
			ItemTapped += (s, e) =>
			{
				int i = _Items.IndexOf(e.Item);
				if (i >= 0)
					Select(i, false);
				if (e.Item is ListItemBaseModel m)
					OnItemClickFromItem(m, EClickSource.ShortTouch);
			};
		}

		/// <summary>Shows the items and selects current (none when it is negative).</summary>
		public void SetItems(List<object> items, int current, bool isEmptyOrFake, bool ensureVisible)
		{
			_Items = items ?? new List<object>();
			_Current = -1;
			ItemsSource = _Items;
			if (current >= 0 && current < _Items.Count)
				Select(current, ensureVisible);
		}

		/// <summary>Shows the items under group headers (each group a list of its items).</summary>
		public void SetGroups(List<object> groups, List<object> allItems, int current)
		{
			_Items = allItems ?? new List<object>();
			_Current = -1;
			ItemsSource = groups;
			if (current >= 0 && current < _Items.Count)
				Select(current, false);
		}

		public void SelectAndEnsureVisible(int index, EEnsureVisibleMode mode)
		{
			if (index < 0 || index >= _Items.Count)
				return;
			Select(index, true);
		}

		void Select(int index, bool scroll)
		{
			_Current = index;
			object item = _Items[index];
			SelectedItem = item;
			if (item is ListItemBaseModel m)
				ListStateAndBackground.OnSelect(m, true);
			if (scroll && Handler != null)
				ScrollTo(item, ScrollToPosition.MakeVisible, false);
		}

		public void OnItemClickFromItem(ListItemBaseModel p, EClickSource eClickSource)
		{
			if (p == null || p.IsGroupHeaderOrFakeItem())
				return;
			OnItemClick?.Invoke(p);
		}

		#region IBaseListKeyImpOwner
		public void IBaseListKeyImpOwner_SelectItem(int index, EEnsureVisibleMode evm) => SelectAndEnsureVisible(index, evm);
		public bool IBaseListKeyImpOwner_IsEnabled(int index) => index >= 0 && index < _Items.Count && !(_Items[index] is ListItemBaseModel m && m.IsGroupHeaderOrFakeItem());
		public bool IBaseListKeyImpOwner_IsBackButtonEnabled() => true;
		public void IBaseListKeyImpOwner_ToBackButton() { }
		public int IBaseListKeyImpOwner_GetItemCount() => _Items.Count;
		public int IBaseListKeyImpOwner_GetCurrentItemIndex() => _Current;
		public int IBaseListKeyImpOwner_GetPageUpDownCount() => BaseListKeyImp.PageUpDownSteps;
		#endregion

		#region IMyFocusable
		public bool IMyFocusable_IsFocusable() => IsVisible && IsEnabled && _Items.Count > 0;
		public void IMyFocusable_OnFocus(bool hasFocus)
		{
			ListStateAndBackground.OnFocus(hasFocus);
			_FormsMyControlHelper.OnFocus(hasFocus);
			if (hasFocus)
				UIKeyEvent?.IUIKeyEvent_OnFocus();
		}
		public UICRect IMyFocusable_GetCurrentFocusRectOrBounds() => FrameworkConverter.ToUICRect(Bounds);
		public FormsMyControlHelper IMyFocusable_Get() => _FormsMyControlHelper;

		/// <summary>Arrows and pages move the selection; OK clicks the selected item.</summary>
		public bool IMyFocusable_OnMyKeyCode(UICKeyEventArgs args)
		{
			if (_FormsMyControlHelper.CallKeyPress(args))
				return true;
			if (UIC.Actions.MyKeycodes.IsOKKey(args.UpdatedKey))
			{
				if (!args.bIsDown && _Current >= 0 && _Current < _Items.Count && _Items[_Current] is ListItemBaseModel m)
					OnItemClickFromItem(m, args.bIsLongPress ? EClickSource.KeyboardLongOK : EClickSource.KeyboardShortOK);
				return true;
			}
			if (UIKeyEvent != null && (args.UpdatedKey == UIC.Actions.MyKeycode.Left || args.UpdatedKey == UIC.Actions.MyKeycode.Right))
			{
				if (args.bIsDown)
				{
					if (args.UpdatedKey == UIC.Actions.MyKeycode.Left)
						UIKeyEvent.IUIKeyEvent_OnLeft();
					else
						UIKeyEvent.IUIKeyEvent_OnRight();
				}
				return true;
			}
			return _KeyImp.OnKeyPress(args, _Current, _Items.Count);
		}
		#endregion
	}
}
