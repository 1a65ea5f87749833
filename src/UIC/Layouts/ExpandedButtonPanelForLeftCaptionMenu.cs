/*
 * Holds one process-wide layout group and item list for the expanded button panel. It raises a
 * static event with a null sender whenever the group is attached or torn down.
 */
using NoPCL;
using System;
using System.Collections.Generic;
using UIC.UIElementModels;
using UIC.UIElementModels.TopButtons;
using UIC.UIElementModels.TopPanel;


namespace UIC.Layouts
{
	public class ExpandedButtonPanelForLeftCaptionMenu
	{
		public static event EventHandler g_ExpandedButtonPanelChanged;

		public static IGroup g_LayoutGroup = null;
		public static double g_LastToolbarHeight = 0;
		public static List<ITopPanelItem> g_TopExpandedItems = new List<ITopPanelItem>();

		public static void InitLayout2(IGroup layout)
		{
			g_LayoutGroup = layout;

			g_ExpandedButtonPanelChanged?.Invoke(null, EventArgs.Empty);
		}

		public static void DoneLayout()
		{
			// The old group's children are cleared before the reference is dropped, so none remain
			// in the released group.
			if (g_LayoutGroup != null)
				g_LayoutGroup.ClearChilds();

			g_LayoutGroup = null;
			g_TopExpandedItems.Clear();

			g_ExpandedButtonPanelChanged?.Invoke(null, EventArgs.Empty);
		}
	}

}
