using BaseEngine;
using UIC.AppWindows;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.MenuModels;
using UIC.PlatformDepended;

namespace PriroRel.Code
{
	/// <summary>
	/// Attaches the context menus (right click, long press) of the video, guide and VOD views:
	/// each view gets a handler that builds its UIC menu when the platform opens it.
	/// </summary>
	public static class FtvPopupMenus
	{
		/// <summary>True when the platform shows native context menus (a mouse right click).</summary>
		public static bool IsPossible => API.Menus != null && API.Menus.GetType() != typeof(IMenus);

		static void Init(object view, AppWindow wnd, EMenuMode mode, DlgPanelInitParams imps, GraphID id, ChList.Node nodeOrNull)
		{
			API.Menus?.InitContextMenu(view, () =>
			{
				UicMenuItemList list = MenuModelsFactory.CreateMenus3(wnd, mode, imps, out int _, true);
				if (list == null)
					return null;
				var r = nodeOrNull != null ? new IMenus.UicMenuItemListResult(list, nodeOrNull) : new IMenus.UicMenuItemListResult(list);
				r.GraphID = id;
				return r;
			});
		}

		public static void SetVideoContextMenu(object view, GraphID id, AppWindow wnd)
		{
			Init(view, wnd, EMenuMode.Video2, new DlgPanelInitParams(EMenuMode.Video2), id, null);
		}

		public static void ResetVideoContextMenu(object view)
		{
			API.Menus?.InitContextMenu(view, null);
		}

		public static void SetGuideContextMenu(object view, bool isGrid, ChList.Node node, AppWindow wnd)
		{
			var mode = isGrid ? EMenuMode.EpgToolsMenu_Grid : EMenuMode.EpgToolsMenu_List;
			Init(view, wnd, mode, new DlgPanelInitParams(mode) { Node = node }, GraphID.Current(), node);
		}

		public static void SetVodContextMenu(object view, UIC.RightSide.UicVOD.VodMenu.IVodContextMenuOwner owner, AppWindow wnd)
		{
			Init(view, wnd, EMenuMode.VodMenu, new DlgPanelInitParams(EMenuMode.VodMenu) { ObjectParam = owner }, GraphID.Current(), null);
		}

		public static void SetVodItemContextMenu(object view, UIC.RightSide.UicVOD.VodMenu.IVodContextMenuOwner owner, AppWindow wnd)
		{
			SetVodContextMenu(view, owner, wnd);
		}
	}
}
