/*
 * Builds the channel-numbering menu: renumber by index, from source, by SID when providers support
 * it, and clear. All items share one click handler. A ChannelListNumbersTag hands that handler the
 * mode, the tree and whether the menu is a GUI menu.
 */
using System.Text;
using UIC.AppWindows;
using static TALSALIA.Loc;
using UIC.DialogPanels;
using UIC.PlatformDepended;
using ChList.Tree;
using ChList;

namespace UIC.MenuModels.ChListMenuSubs
{
	class ChListMenuSubsNumbers
	{
		public interface IGetRenumberMode { ChannelTree.ERenumberMode GetRenumberMode(); }

		/// <summary>
		/// Tree and GuiMenu are fixed when the menu is built, so a click acts on the tree resolved
		/// at that moment, not on whatever is current later.
		/// </summary>
		public class ChannelListNumbersTag : IGetRenumberMode
		{
			public ChannelTree.ERenumberMode Mode;
			public ChannelTree Tree;
			public bool GuiMenu;

			public ChannelListNumbersTag(ChannelTree.ERenumberMode m, ChannelTree t, bool IsGuiMenu)
			{
				Mode = m; Tree = t; GuiMenu = IsGuiMenu;
			}
			public ChannelTree.ERenumberMode GetRenumberMode()
			{
				return Mode;
			}
		}
		/// <summary>
		/// After renumbering, a non-GUI menu switches back to the channel list, while a GUI menu
		/// only refreshes the displayed nodes.
		/// </summary>
		private static void OnChannelListNumbersClick(AppWindow wnd, int index, object param)
		{
			ChannelListNumbersTag tag = (ChannelListNumbersTag)param;
			tag.Tree.RenumberChannels(tag.Mode);

			if (!tag.GuiMenu)
			{
				MenuPanelFunctions.ShowEpgOrTvChannelList(wnd);
			}
			else
			{
				ChList.ChannelList._m.m_UiChannelTree.RefreshDataInNodes(null);
			}
		}


		public static void CreateNumbersMenu(DlgPanelInitParams imps, UicMenuItemList list, bool isGuiMenu)
		{
			ChannelTree tree = ChListMenuSubsFunctions.GetParamOrCurrentTree(imps);
			if (tree == null) return;

			list.Add(new UicMenuItem(list.OwnerAppWindow, g.GetString("Channel_numbers_Renumber"), OnChannelListNumbersClick,
				new ChannelListNumbersTag(ChannelTree.ERenumberMode.ByIndex, tree, isGuiMenu)));
			list.Add(new UicMenuItem(list.OwnerAppWindow, g.GetString("Channel_numbers_From source"), OnChannelListNumbersClick,
				new ChannelListNumbersTag(ChannelTree.ERenumberMode.BySource, tree, isGuiMenu)));

			// The SID option appears only when the combined provider functions include the
			// PossibleChannelNumberFromSID flag.
			if ((Providers.ProvidersManager._m.GetAllAvailableFunctions() & Providers.AvailableFunctions.PossibleChannelNumberFromSID) == Providers.AvailableFunctions.PossibleChannelNumberFromSID)
				list.Add(new UicMenuItem(list.OwnerAppWindow, g.GetString("Channel_numbers_RenumberBySid"), OnChannelListNumbersClick,
					new ChannelListNumbersTag(ChannelTree.ERenumberMode.BySid, tree, isGuiMenu)));

			list.Add(new UicMenuItem(list.OwnerAppWindow, g.GetString("Channel_numbers_Clear"), OnChannelListNumbersClick,
				new ChannelListNumbersTag(ChannelTree.ERenumberMode.Clear, tree, isGuiMenu)));

		}

	}
}
