using BaseEngine;
using TALSALIA.Engines.ProgEngine;

namespace UIC.MenuModels.TopMenus
{
	/// <summary>
	/// The menu of the engine's plugins: the engine gives the tree, a chosen entry sends its
	/// command id back to the engine.
	/// </summary>
	public static class PluginsMenu
	{
		static ProgDvbEngine2 GetEngine()
		{
			Graph g = TALSALIA.Engines.Main.GetCurrentGraph();
			return g != null ? g.XtvGraph_GetEngine() as ProgDvbEngine2 : null;
		}

		public static bool IsPressent()
		{
			var engine = GetEngine();
			if (engine == null)
				return false;
			PluginMenuItem root = engine.Plugins_GetMenu();
			return root != null && root.m_SubItems != null && root.m_SubItems.Count > 0;
		}

		public static UicMenuItemList Create(AppWindows.AppWindow wnd)
		{
			var list = new UicMenuItemList(wnd);
			var engine = GetEngine();
			if (engine != null)
			{
				PluginMenuItem root = engine.Plugins_GetMenu();
				if (root != null)
					Fill(list, root, engine);
			}
			return list;
		}

		static void Fill(UicMenuItemList list, PluginMenuItem parent, ProgDvbEngine2 engine)
		{
			if (parent.m_SubItems == null)
				return;
			foreach (var p in parent.m_SubItems)
			{
				if (p.m_bSeparator)
				{
					list.AddSeparatorMark();
					continue;
				}
				UicMenuItem it;
				if (p.m_SubItems != null && p.m_SubItems.Count > 0)
				{
					var sub = new UicMenuItemList(list.OwnerAppWindow);
					Fill(sub, p, engine);
					it = list.AddSubList(p.m_Caption, sub);
				}
				else
				{
					int id = p.m_ID;
					it = list.AddProcItem(p.m_Caption, () => engine.Plugins_SendMenuCmd(id));
					if (p.m_bChecked)
						it.SetChecked(true);
				}
				it.bEnabled = !p.m_bDisabled;
			}
		}
	}
}
