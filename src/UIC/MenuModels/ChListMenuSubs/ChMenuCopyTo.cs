using System.Collections.Generic;
using ChList;

namespace UIC.MenuModels.ChListMenuSubs
{
	/// <summary>
	/// The "Copy to" submenu: one entry per folder of the channel's tree; the channel is added to
	/// the chosen folder and the tree is saved.
	/// </summary>
	class ChMenuCopyTo
	{
		public void Create(UicMenuItemList list, Node node, EListCaps lc)
		{
			if (node == null || node.Type != Node.EType.Channel || (lc & EListCaps.CopyTo) == 0)
				return;
			ChannelTree tree = node.ParentChannelTree;
			if (tree == null)
				return;
			var folders = new List<Node>();
			tree.Enums_GetFoldersListForCopyTo(folders);
			if (folders.Count == 0)
				return;
			var sub = new UicMenuItemList(list.OwnerAppWindow);
			string id = node.Channel.m_ID.GetAsString();
			foreach (var f in folders)
			{
				Node folder = f;
				sub.AddProcItem(folder.Text, () =>
				{
					if (tree.InsertFromText(id, folder, true))
						tree.Save(null);
				});
			}
			list.AddSubList(TALSALIA.Loc.g.GetString("Copy to"), sub);
		}
	}
}
