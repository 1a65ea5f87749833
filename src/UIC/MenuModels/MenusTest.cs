using System;
using UIC.AppWindows;
using UIC.DialogPanels;
using UIC.LeftSide;

namespace UIC.MenuModels
{
	/// <summary>
	/// Self test: builds every menu of the main window, for the menu panel and as a popup, and logs
	/// the menus that fail.
	/// </summary>
	public class MenusTest
	{
		public void CreateAll()
		{
			AppWindow wnd = AppWindowsManager.MainWindow;
			if (wnd == null)
				return;
			foreach (EMenuMode mode in Enum.GetValues(typeof(EMenuMode)))
			{
				if (mode == EMenuMode.None || mode == EMenuMode.RESERVED_FOR_SUBLIST_IN_PARAM2)
					continue;
				foreach (bool gui in new[] { false, true })
				{
					try
					{
						int selected;
						MenuModelsFactory.CreateMenus3(wnd, mode, new DlgPanelInitParams(mode), out selected, gui);
					}
					catch (Exception ex)
					{
						TALSALIA.UILog.Log("MenusTest: " + mode + " failed: " + ex.Message);
					}
				}
			}
		}
	}
}
