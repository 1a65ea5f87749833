/*
 * Shows the channels that can be undeleted on the shared channel list page, with a node source
 * that returns InfoFunctions.GetListForUndelete and no current node or tree. Clicking an item asks
 * for confirmation, and the confirm callback undeletes that node's channel in the current tree,
 * saves the tree and refreshes the list. When the refresh returns false, the window goes back.
 */
using UIC.AppWindows;
using UIC.DialogPanels;
using UIC.ChannelList;
using UIC.PopupDialogs;
using System;
using System.Collections.Generic;
using System.Text;
using ChList;
using BaseTypes;

using NoPCL;



using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;

namespace UIC.DialogPanels.ChListDlgPanels
{
	class ChannelListUndeleteDlgPanel : ChannelListPageModel
	{
		private class Source : IChNodesSource
		{
			public List<Node> GetCurrentItems(out Node current, out ChannelTree curentTree)
			{
				// No node is preselected and no tree is tied to this list.
				current = null;
				curentTree = null;
				return InfoFunctions.GetListForUndelete();
			}
		};

		public ChannelListUndeleteDlgPanel(DlgPanelsFactory.CreateParams p,
			bool bBeforeSearch)
			: base(p, bBeforeSearch,
				  new Source())
		{
			_ChannelListModelController.CustomClick += OnClick;
		}

		//===========================================================================

		public override string GetCaption()
		{
			return Loc.g.GetString("Undelete");
		}

		//===========================================================================

		public void OnClick(Node node, bool byTouch,
			ref bool needSelectItem)
		{
			var msg = String.Format("{0}\n({1})",
				Loc.g.GetString("Do you wish to undelete"),
				node.Text);

			MessageBox.ShowMessageBox(
				Loc.g.GetString("Caption_Confirmation"),
				msg,
				() =>
				{
					UndeleteNode(node);
				},
				OwnerAppWindow);
		}

		//===========================================================================

		void UndeleteNode(Node node)
		{
			// The channel is undeleted in the current tree, not one tied to the node; with no
			// current tree, nothing happens.
			var itree = ChList.ChannelList._m.GetCurrentTree();

			if (itree == null)
			{
				return;
			}

			var rli = new List<Channel>();

			rli.Add(node.Channel);

			itree.UndeleteChannels(rli);

			itree.Save(null);

			if (!_ChannelListModelController.RefreshList(false))
			{
				OwnerAppWindow.IUIMainApi_Back(EBackType.Normal, ELeftSideDialogButton.Unknow, false);
			}
		}

		//===========================================================================
	}
}
