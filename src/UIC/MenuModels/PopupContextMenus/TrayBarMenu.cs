/*
 * Builds the tray icon menu from restore, recording commands, mute and stop when playback runs,
 * and Exit. The mute item shows the current mute state.
 */
using System.Text;
using UIC.Actions;
using UIC.MenuModels.TopMenus;
using TALSALIA.Engines;
using static TALSALIA.Loc;
using UIC.AppWindows;
using UIC.Managers;

namespace UIC.MenuModels.PopupContextMenus
{
	public class TrayBarMenu
	{
		public static UicMenuItemList Create(AppWindow wnd)
		{
			UicMenuItemList mi = new UicMenuItemList(wnd);

			// restore
			mi.AddProcItem(g.GetString("Restore"), wnd.PlatformDependedWindowApi.IAppMainWindow_ForegroundMainWindow);

			mi.AddSeparatorMark();

			ServiceMenu.AddRecordCommands(mi, false);

			if (Main.IsAnyPlayback())
			{
				mi.AddSeparatorMark();

				var aMute = mi.AddActionItem(EAction.Mute);
				aMute.SetChecked(Audio._m.bMute);

				mi.AddActionItem( EAction.Stop);
			}


			mi.AddSeparatorMark();

			mi.AddActionItem(EAction.Exit);

			return mi;
		}

	}
}
