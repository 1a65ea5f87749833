using System.Collections.ObjectModel;
using System.Linq;
using BaseTypes;
using ChList;
using Microsoft.Maui.Controls;
using PriroRel.MyViews.Helpers;
using UIC;
using UIC.ChannelList;
using UIC.Helpers;
using UIC.UIElementModels.List;

namespace PriroRel.MyViews.CLOLV
{
	/// <summary>
	/// The channel list in a MAUI list view: it shows the nodes of its ChannelListModel as
	/// ChannelItemModel rows (ChannelCellView), in the row layout that suits the list (logos,
	/// descriptions), marks the focused and special rows through the model's colours, and passes
	/// keys and clicks to the model.
	/// </summary>
	internal class ChannelListOverListView : ListView, IChannelListViewBeforeCreate, IChannelListView, IMyFocusable
	{
		/// <summary>Rows are built in this layout; the list sets it before it makes new rows.</summary>
		public static ChannelItemBaseModel.EMode _CreatingMode = ChannelItemBaseModel.EMode.NoLogoWithDescription;
		public const bool FIXED_ROW_HIEGHT = false;

		protected readonly ChannelListModel _Model;
		readonly ChannelListModel.EColumnMode _ColumnMode;
		readonly FormsMyControlHelper _FormsMyControlHelper;
		ObservableCollection<ChannelItemModel> _Items = new ObservableCollection<ChannelItemModel>();
		ChannelListViewSetNodesParams _LastParams = new ChannelListViewSetNodesParams();
		ChannelItemBaseModel.EMode? _Mode;
		int _Focused = -1;
		bool _bFocusable = true;

		public ChannelListOverListView(ChannelListModel model, bool readOnly, ChannelListModel.EColumnMode columnMode) : base(ListViewCachingStrategy.RecycleElement)
		{
			_Model = model;
			_ColumnMode = columnMode;
			_LastParams.bReadOnly = readOnly;
			_FormsMyControlHelper = new FormsMyControlHelper(this) { IsFocusable = true };
			HasUnevenRows = true;
			SeparatorVisibility = SeparatorVisibility.None;
			SelectionMode = ListViewSelectionMode.None;
			ItemsSource = _Items;
			ItemTapped += (s, e) =>
			{
				if (e.Item is ChannelItemModel m)
				{
					MarkFocusedIndexValue(_Items.IndexOf(m));
					_Model.OnItemClickFromItem(m, EClickSource.ShortTouch);
				}
			};
		}

		public object GetRootMauiView() => this;
		public IChannelListView GetChannelListView() => this;

		public void AfterCreate() { }
		public bool IsNeedAdditionRefreshAfterCreateList() => false;
		public int GetSpanCountOrOne() => 1;

		public int GetPageUpDownCount()
		{
			double row = Dimentions.ChList_LogoHeightDip > 0 ? Dimentions.ChList_LogoHeightDip : Dimentions.ToolBarButtonSize;
			return Height > 0 && row > 0 ? System.Math.Max(1, (int)(Height / row) - 1) : UIC.UIElementModels.BaseListKeyImp.PageUpDownSteps;
		}

		public void RefreshGuideTimer()
		{
			foreach (var i in _Items)
				i.Refresh();
		}

		public void RequestFocus()
		{
			if (_bFocusable)
				Code.FocusManagerForms.DoRequestFocus(_Model.OwnerAppWindow, this);
		}

		public void EnableEditMode(bool en) => RefreshGuideTimer();
		public void UpdateListEditMode() => RefreshGuideTimer();
		public void EnableFocusable(bool v) => _bFocusable = v;

		public void MyNotifyItemChanged(int index)
		{
			if (index >= 0 && index < _Items.Count)
				_Items[index].Refresh();
		}

		public bool MyNotifyDataSetChanged2(int newFocused)
		{
			_LastParams.Selected = newFocused;
			SetNodes2(_LastParams);
			return true;
		}

		public void MyNotifyItemMoved(int fromPosition, int toPosition)
		{
			if (fromPosition >= 0 && fromPosition < _Items.Count && toPosition >= 0 && toPosition < _Items.Count)
				_Items.Move(fromPosition, toPosition);
		}

		public void MyNotifyItemRemoved(int index)
		{
			if (index >= 0 && index < _Items.Count)
				_Items.RemoveAt(index);
		}

		public void ScrollToPosition2(int index, bool smooth, EEnsureVisibleMode evm)
		{
			if (index < 0 || index >= _Items.Count || Handler == null)
				return;
			ScrollTo(_Items[index], evm == EEnsureVisibleMode.Center ? ScrollToPosition.Center : evm == EEnsureVisibleMode.Top ? ScrollToPosition.Start : ScrollToPosition.MakeVisible, smooth);
		}

		public int GetFocusedIndex() => _Focused;

		public void MarkFocusedIndexValue(int index)
		{
			_Focused = index;
			_Model.ListStateAndBackground.OnSelect(index >= 0 && index < _Items.Count ? _Items[index] : null, true);
		}

		public void SetSpecialItemMark(int index)
		{
			_Model.ListStateAndBackground.OnMarkedItem(index >= 0 && index < _Items.Count ? _Items[index] : null, true);
		}

		public void OnDestroy()
		{
			_Items.Clear();
		}

		public void UpdateChannelLogo(ChannelID id)
		{
			foreach (var i in _Items.Where(i => i.Node.Channel != null))
				i.Refresh();
		}

		public void UpdateChannelAttrs(Node node)
		{
			foreach (var i in _Items.Where(i => i.Node == node))
				i.Refresh();
		}

		public void SetNodes2(ChannelListViewSetNodesParams p)
		{
			_LastParams = p;
			var mode = ChListLayoutCreatorParams2.SelectChannelItemLayoutMode(p, _ColumnMode);
			if (_Mode != mode)
			{
				_Mode = mode;
				_CreatingMode = mode;
				ItemTemplate = new DataTemplate(typeof(ChannelCellView));
			}
			var cp = new ChannelItemBaseModel.CreateParams()
			{
				_ListStateAndBackground = _Model.ListStateAndBackground,
				_ClickReceiver = _Model,
				_LayoutStyle = mode,
				_OwnerAppWindow = _Model.OwnerAppWindow,
				_bIncludeGuideDescription = p.ProgressNeed,
			};
			_Items = new ObservableCollection<ChannelItemModel>(_Model.DirectNodesAccess.Select(n => new ChannelItemModel(cp, n)));
			ItemsSource = _Items;
			_Focused = -1;
			if (p.Selected >= 0 && p.Selected < _Items.Count)
			{
				MarkFocusedIndexValue(p.Selected);
				ScrollToPosition2(p.Selected, false, EEnsureVisibleMode.MakeVisible);
			}
		}

		public bool IMyFocusable_IsFocusable() => _bFocusable && IsVisible && IsEnabled;
		public void IMyFocusable_OnFocus(bool hasFocus)
		{
			_Model.ListStateAndBackground.OnFocus(hasFocus);
			_FormsMyControlHelper.OnFocus(hasFocus);
		}
		public UICRect IMyFocusable_GetCurrentFocusRectOrBounds() => FrameworkConverter.ToUICRect(Bounds);
		public FormsMyControlHelper IMyFocusable_Get() => _FormsMyControlHelper;
		public bool IMyFocusable_OnMyKeyCode(UICKeyEventArgs args) => _FormsMyControlHelper.CallKeyPress(args) || _Model.OnKeyPress(args);
	}
}
