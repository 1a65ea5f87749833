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
using static TALSALIA.PlatformDepended;

namespace PriroRel.ChannelsRelations
{
	/// <summary>
	/// The channels of the source (else of the current list) with the guide channel each takes its
	/// programme from, or in time offset mode its guide time shift; the commands of the left menu
	/// (ChannelsRelationsCommandDlgPanel) set them. A click opens the channel's properties to
	/// change them.
	/// </summary>
	internal class ChannelsRelationsPanel : RightSideForms.BaseRightSideUiFragmentForms
	{
		class RelationItem : FTVListItemModelBase
		{
			public readonly Node Node;

			readonly ChannelsRelationsPanel _Panel;

			public RelationItem(ListStateAndBackground own, IListItemBaseModelClickReceiver cr, Node n, ChannelsRelationsPanel panel) : base(own, cr)
			{
				Node = n;
				_Panel = panel;
			}

			public string Caption => Node.Text;
			public string Relation
			{
				get
				{
					var ch = Node.Channel;
					if (_Panel._TimeOffsetMode)
						return (ch.m_EpgShift < System.TimeSpan.Zero ? "-" : "") + ch.m_EpgShift.ToString(@"h\:mm");
					return EpgInstance.g_Relations.GetShortAlias(ch.m_EpgAlias);
				}
			}

			public void Refresh() => OnPropertyChanged(null);
			public override string GetTextForWidth() => Caption;
			public override string ToString() => Caption + "  " + Relation;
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
		readonly Providers.Provider _Provider;
		bool _TimeOffsetMode;

		public ChannelsRelationsPanel(AppWindow wnd, DlgPanelInitParams imps) : base(wnd)
		{
			_Provider = imps?.Provider;
		}

		public override View CreateView(MyBundle state)
		{
			_ListView = new MyListView(OwnerAppWindow) { HasUnevenRows = true, ItemTemplate = new DataTemplate(typeof(RelationCell)), VerticalOptions = LayoutOptions.FillAndExpand };
			_ListView.OnItemClick += OnItemClick;
			Refresh();
			return _ListView;
		}

		void Refresh()
		{
			var items = new List<object>();
			Node cur = null;
			var tree = ChannelList._m?.FindTreeForProvider(_Provider);
			var nodes = tree != null ? tree.Enums_GetAllChannelsNodes() : OwnerAppWindow.ChannelListState?.GetCurrentItems(out cur);
			cur ??= OwnerAppWindow.ChannelListState?.CurrentNode;
			// the channel current in the channel list is the focused row (the one offset for all takes)
			int focused = 0;
			if (nodes != null)
				foreach (var n in nodes)
					if (n.Type == Node.EType.Channel && n.Channel != null)
					{
						if (cur?.Channel != null && n.Channel.m_ID.CompareIDes(cur.Channel.m_ID) == 0)
							focused = items.Count;
						items.Add(new RelationItem(_ListView.ListStateAndBackground, _ListView, n, this));
					}
			_ListView.SetItems(items, items.Count > 0 ? focused : -1, false, true);
			// the left menu shows the auto set and offset for all commands only when there are channels
			Sync.UIRunAsync(() => OwnerAppWindow.IUIMainApi_SendSimpleCommand(items.Count > 0 ? EUICSimpleCommands.AnyTasks : EUICSimpleCommands.NoTasks));
		}

		List<BaseTypes.Channel> Channels()
		{
			var res = new List<BaseTypes.Channel>();
			foreach (var o in _ListView._Items)
				if (o is RelationItem r)
					res.Add(r.Node.Channel);
			return res;
		}

		/// <summary>The guides are read again, for the channels whose relation changed to take their events.</summary>
		static void UpdateGuides()
		{
			var up = new ExchangeHub.UpdateProviderRequestParams(ExchangeHub.Task.EForceMode.UpdateIfSame) { IntervalMode = ExchangeHub.UpdateProviderRequestParams.EIntervalMode.Manual };
			ExchangeHub.TaskManager._m.GetGlobalGuideLinks(up);
			ExchangeHub.TaskManager._m.AddTasks(up.Result);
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
			if (_ListView == null)
				return base.SendSimpleCommand(cmd);
			bool handled = true;
			switch (cmd)
			{
				case EUICSimpleCommands.Relation_StrictAutoSet:
				case EUICSimpleCommands.Relation_NotStrictAutoSet:
					if (EpgInstance.g_Relations.AutoSet(Channels(), cmd == EUICSimpleCommands.Relation_StrictAutoSet) > 0)
						UpdateGuides();
					break;
				case EUICSimpleCommands.Relation_Reset:
					EpgInstance.g_Relations.Reset(Channels());
					UpdateGuides();
					break;
				case EUICSimpleCommands.Relation_OffsetForAll:
					// the offset of the focused channel (the channel list's current one, or the row clicked to set it in its properties) goes to all
					int i = _ListView.IBaseListKeyImpOwner_GetCurrentItemIndex();
					if (i >= 0 && i < _ListView._Items.Count && _ListView._Items[i] is RelationItem r)
						EpgChannelsRelations.SetShiftForAll(Channels(), r.Node.Channel.m_EpgShift);
					break;
				case EUICSimpleCommands.Relation_TimeOffset:
					_TimeOffsetMode = true;
					break;
				case EUICSimpleCommands.Relation_RelationsMode:
					_TimeOffsetMode = false;
					break;
				default:
					handled = false;
					break;
			}
			foreach (var o in _ListView._Items)
				(o as RelationItem)?.Refresh();
			return handled || base.SendSimpleCommand(cmd);
		}
	}
}
