using System.Collections.Generic;
using ChList;
using EPG;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using PriroRel.MyViews;
using UIC.AppWindows;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.UIElementModels;
using UIC.UIElementModels.List;

namespace PriroRel.ChannelsRelations
{
	/// <summary>
	/// The channels of the current list with the guide source each takes its programme from and
	/// its guide time shift (the commands to set them are in the left menu). A click opens the
	/// channel's properties to change them.
	/// </summary>
	internal class ChannelsRelationsPanel : RightSideForms.BaseRightSideUiFragmentForms
	{
		class RelationItem : FTVListItemModelBase
		{
			public readonly Node Node;

			public RelationItem(ListStateAndBackground own, IListItemBaseModelClickReceiver cr, Node n) : base(own, cr)
			{
				Node = n;
			}

			public string Caption => Node.Text;
			public string Relation
			{
				get
				{
					var ch = Node.Channel;
					string alias = EpgInstance.g_Relations.GetShortAlias(ch.m_EpgAlias);
					return ch.m_EpgShiftRaw != 0 ? alias + "  " + ch.m_EpgShift.TotalHours.ToString("+0.#;-0.#") + "h" : alias;
				}
			}

			public void Refresh() => OnPropertyChanged(null);
			public override string GetTextForWidth() => Caption;
			public override bool IsSame(ListItemBaseModel p) => p is RelationItem r && r.Node == Node;
		}

		class RelationCell : MyListView.ListItemViewCellBase
		{
			public RelationCell()
			{
				var relation = new DescriptionLabel() { HorizontalTextAlignment = TextAlignment.End, VerticalOptions = LayoutOptions.Center };
				_Caption.SetBinding(Label.TextProperty, new Binding(nameof(RelationItem.Caption)));
				relation.SetBinding(Label.TextProperty, new Binding(nameof(RelationItem.Relation)));
				_Caption.VerticalOptions = LayoutOptions.Center;
				var g = new DefaultFrameworkGrid("RelationCell") { Padding = new Thickness(UIC.Dimentions.LeftRightBorder, UIC.Dimentions.ButtonTBPadding), ColumnSpacing = UIC.Dimentions.TextEditLeft };
				g.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
				g.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
				g.GridAdd(_Caption, 0, 0);
				g.GridAdd(relation, 1, 0);
				AfterConstructor(g);
				View = g;
			}
		}

		MyListView _ListView;

		public ChannelsRelationsPanel(AppWindow wnd, DlgPanelInitParams imps) : base(wnd)
		{
		}

		public override View CreateView(MyBundle state)
		{
			_ListView = new MyListView(OwnerAppWindow) { HasUnevenRows = true, ItemTemplate = new DataTemplate(typeof(RelationCell)), VerticalOptions = LayoutOptions.Fill };
			_ListView.OnItemClick += OnItemClick;
			Refresh();
			return _ListView;
		}

		void Refresh()
		{
			var items = new List<object>();
			var nodes = OwnerAppWindow.ChannelListState?.GetCurrentItems(out Node cur);
			if (nodes != null)
				foreach (var n in nodes)
					if (n.Type == Node.EType.Channel && n.Channel != null)
						items.Add(new RelationItem(_ListView.ListStateAndBackground, _ListView, n));
			_ListView.SetItems(items, items.Count > 0 ? 0 : -1, false, true);
		}

		void OnItemClick(ListItemBaseModel item)
		{
			if (item is not RelationItem r)
				return;
			var param = new DlgPanelInitParams() { Node = r.Node, BoolParam = false };
			OwnerAppWindow.RaisePopupDlgPanel(ELeftSideMode.ChannelProperties, param);
		}

		public override bool SendSimpleCommand(EUICSimpleCommands cmd)
		{
			if (_ListView != null)
				foreach (var o in _ListView._Items)
					(o as RelationItem)?.Refresh();
			return base.SendSimpleCommand(cmd);
		}
	}
}
