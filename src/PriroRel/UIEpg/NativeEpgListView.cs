using Microsoft.Maui;
using Microsoft.Maui.Controls;
using PriroRel.MyViews;
using PriroRel.MyViews.Helpers;
using UIC;
using UIC.AppWindows;
using UIC.Helpers;
using UIC.RightSide.UicEpg;
using UIC.UIElementModels;
using UIC.UIElementModels.List;

namespace PriroRel.UIEpg
{
	/// <summary>
	/// The programme guide list of one channel (or of a search): each row shows the time and
	/// title of an event, optionally its description, and a mark for recordings and reminders.
	/// Keys move the selection; Up at the top goes to the tool bar; OK and clicks go to the model.
	/// </summary>
	public class NativeEpgListView : ListView, IEpgListView, BaseListKeyImp.IBaseListKeyImpOwner, IMyFocusable
	{
		class EventCell : ViewCell
		{
			public EventCell()
			{
				var caption = new CaptionLabel() { LineBreakMode = LineBreakMode.TailTruncation };
				var descr = new DescriptionLabel() { MaxLines = EpgEventItemModel.g_MaxDescriptionLines };
				var mark = new BoxView() { WidthRequest = Dimentions.LeftRightBorder / 2, VerticalOptions = LayoutOptions.Fill };
				caption.SetBinding(Label.TextProperty, new Binding(nameof(EpgEventItemModel.Caption)));
				descr.SetBinding(Label.TextProperty, new Binding(nameof(EpgEventItemModel.Description)));
				descr.SetBinding(VisualElement.IsVisibleProperty, new Binding(nameof(EpgEventItemModel.DescrVisible)));
				mark.SetBinding(BoxView.ColorProperty, new Binding(nameof(EpgEventItemModel.RightMarkColor)));
				var texts = new StackLayout() { Spacing = 0 };
				texts.Children.Add(caption);
				texts.Children.Add(descr);
				var g = new DefaultFrameworkGrid("EpgEventCell") { Padding = new Thickness(Dimentions.LeftRightBorder, Dimentions.ChannelsItemsBorderDip) };
				g.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
				g.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
				g.GridAdd(texts, 0, 0);
				g.GridAdd(mark, 1, 0);
				g.SetBinding(VisualElement.BackgroundColorProperty, new Binding(nameof(ListItemBaseModel.BackColor)));
				View = g;
			}
		}

		readonly EpgListModel _Model;
		readonly BaseListKeyImp _KeyImp;
		readonly FormsMyControlHelper _FormsMyControlHelper;
		NoPCL.SimpleEventHandler _FocusOnToolbar;
		IUIKeyEvent _KeyEvents;
		int _Current = -1;

		public NativeEpgListView(EpgListModel model) : base(ListViewCachingStrategy.RecycleElement)
		{
			_Model = model;
			_KeyImp = new BaseListKeyImp(model.OwnerAppWindow, this, true, true);
			_FormsMyControlHelper = new FormsMyControlHelper(this) { IsFocusable = true };
			HasUnevenRows = true;
			SeparatorVisibility = SeparatorVisibility.None;
			SelectionMode = ListViewSelectionMode.None;
			ItemTemplate = new DataTemplate(typeof(EventCell));
			VerticalOptions = LayoutOptions.Fill;
			ItemTapped += (s, e) =>
			{
				if (e.Item is EpgEventItemModel m)
				{
					SetSelectedItem(_Model.ItemsList.IndexOf(m), EEnsureVisibleMode.MakeVisible);
					((IListItemBaseModelClickReceiver)_Model).OnItemClickFromItem(m, EClickSource.ShortTouch);
				}
			};
		}

		public object GetViewObject() => this;

		public void InitToolbar(IUIKeyEvent keyEvents, NoPCL.SimpleEventHandler focusOnToolbar)
		{
			_KeyEvents = keyEvents;
			_FocusOnToolbar = focusOnToolbar;
		}

		public void OnBeforeDestroyView()
		{
			ItemsSource = null;
		}

		public void RefreshList(bool isSearch)
		{
			ItemsSource = null;
			ItemsSource = _Model.ItemsList;
			if (_Current >= _Model.ItemsList.Count)
				_Current = -1;
		}

		public bool SetSelectedItem(int index, EEnsureVisibleMode evm)
		{
			var list = _Model.ItemsList;
			if (index < 0 || index >= list.Count)
				return false;
			_Current = index;
			_Model.ListStateAndBackground.OnSelect(list[index], true);
			if (Handler != null)
				ScrollTo(list[index], evm == EEnsureVisibleMode.Center ? ScrollToPosition.Center : evm == EEnsureVisibleMode.Top ? ScrollToPosition.Start : ScrollToPosition.MakeVisible, false);
			return true;
		}

		public void UpdateShowDescription2(bool isNeedDescription)
		{
			foreach (var i in _Model.ItemsList)
				i.UpdateBackgroundColor();
			RefreshList(false);
		}

		public BaseListKeyImp.IBaseListKeyImpOwner GetBaseListKeyImpOwnerOrNull() => this;
		public bool IsSupportEmptyNode() => true;

		public void DoRequestFocus()
		{
			Code.FocusManagerForms.DoRequestFocus(_Model.OwnerAppWindow, this);
		}

		public void IBaseListKeyImpOwner_SelectItem(int index, EEnsureVisibleMode evm) => SetSelectedItem(index, evm);
		public bool IBaseListKeyImpOwner_IsEnabled(int index) => index >= 0 && index < _Model.ItemsList.Count && !_Model.ItemsList[index].IsGroupHeaderOrFakeItem();
		public bool IBaseListKeyImpOwner_IsBackButtonEnabled() => _FocusOnToolbar != null;
		public void IBaseListKeyImpOwner_ToBackButton() => _FocusOnToolbar?.Invoke();
		public int IBaseListKeyImpOwner_GetItemCount() => _Model.ItemsList.Count;
		public int IBaseListKeyImpOwner_GetCurrentItemIndex() => _Current;
		public int IBaseListKeyImpOwner_GetPageUpDownCount() => BaseListKeyImp.PageUpDownSteps;

		public bool IMyFocusable_IsFocusable() => IsVisible && IsEnabled;
		public void IMyFocusable_OnFocus(bool hasFocus)
		{
			_Model.ListStateAndBackground.OnFocus(hasFocus);
			_FormsMyControlHelper.OnFocus(hasFocus);
			if (hasFocus)
				_KeyEvents?.IUIKeyEvent_OnFocus();
		}
		public UICRect IMyFocusable_GetCurrentFocusRectOrBounds() => FrameworkConverter.ToUICRect(Bounds);
		public FormsMyControlHelper IMyFocusable_Get() => _FormsMyControlHelper;

		/// <summary>OK clicks the selected event; Left/Right go to the panel; the rest moves the selection.</summary>
		public bool IMyFocusable_OnMyKeyCode(UICKeyEventArgs args)
		{
			if (_FormsMyControlHelper.CallKeyPress(args))
				return true;
			var list = _Model.ItemsList;
			if (UIC.Actions.MyKeycodes.IsOKKey(args.UpdatedKey))
			{
				if (!args.bIsDown && _Current >= 0 && _Current < list.Count)
					((IListItemBaseModelClickReceiver)_Model).OnItemClickFromItem(list[_Current], args.bIsLongPress ? EClickSource.KeyboardLongOK : EClickSource.KeyboardShortOK);
				return true;
			}
			if (_KeyEvents != null && args.bIsDown && (args.UpdatedKey == UIC.Actions.MyKeycode.Left || args.UpdatedKey == UIC.Actions.MyKeycode.Right))
			{
				if (args.UpdatedKey == UIC.Actions.MyKeycode.Left)
					_KeyEvents.IUIKeyEvent_OnLeft();
				else
					_KeyEvents.IUIKeyEvent_OnRight();
				return true;
			}
			return _KeyImp.OnKeyPress(args, _Current, list.Count);
		}
	}
}
