using System.Collections.Generic;
using ChList;
using TALSALIA.Customization;
using UIC.PopupDialogs;

namespace UIC.MenuModels.ChListMenuSubs
{
	/// <summary>
	/// The Delete entry for one node or the selected nodes: after a confirmation the nodes go to
	/// the deleted list of their tree, which is saved.
	/// </summary>
	static class ChMenuDelete
	{
		public static void AddDeleteItem(UicMenuItemList list, Node node)
		{
			if (node == null || node.ParentChannelTree == null)
				return;
			EListCaps caps = node.ParentChannelTree.Info_GetCaps(node, false, out _);
			if ((caps & EListCaps.Delete) == 0)
				return;
			AddItemIfNeed(list, new List<Node> { node }, true);
		}

		public static void AddItemIfNeed(UicMenuItemList list, List<Node> nodes, bool pageMode)
		{
			if (nodes == null || nodes.Count == 0 || Manager.Current.IsHide(BaseCustom.EHideFlags.Menu_DeleteOrProperites))
				return;
			ChannelTree tree = nodes[0].ParentChannelTree;
			if (tree == null)
				return;
			var wnd = list.OwnerAppWindow;
			list.AddProcItem(TALSALIA.Loc.g.GetString("Delete"), () =>
			{
				DeleteWithConfirmation(wnd, tree, nodes);
				if (pageMode)
					MenuPanelFunctions.LeftMenuItemTvRadioBack(wnd);
			});
		}

		/// <summary>also the Delete hot key's (DeleteMenuHotKeyAction)</summary>
		public static void DeleteWithConfirmation(AppWindows.AppWindow wnd, ChannelTree tree, List<Node> nodes)
		{
			MessageBox.ShowMessageBox(TALSALIA.Loc.g.GetString("Caption_Confirmation"), TALSALIA.Loc.g.GetString("Confirmation_Delete"), () =>
			{
				tree.DeleteSelectedOrList(nodes, ChannelTree.EDeleteChannelsMode.ToTrush);
				tree.Save(null);
				wnd.IUIMainApi_SendSimpleCommand(AppWindows.EUICSimpleCommands.RefreshChannelList);
			}, wnd);
		}
	}
}
