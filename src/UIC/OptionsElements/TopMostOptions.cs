/*
 * Keeps two topmost flags, one for the TV-window fullscreen mode and one for every other state.
 * The main window's current mode picks which flag is read or written.
 */
using UIC.AppWindows;
using UIC.PlatformDepended;

namespace UIC.OptionsElements
{
	public class TopMostOptions
	{
		static bool _bTopmost;
		static bool _bTvWindowTopmost;

		public static bool bTopmost
		{
			get
			{
				if (AppWindowsManager.MainWindow == null)
					return _bTopmost;

				if (AppWindowsManager.MainWindow.PlatformDependedWindowApi.IAppMainWindow_GetFullscreenMode() != EAppMainWindowFullScreenMode.TvWindow)
					return _bTopmost;

				return _bTvWindowTopmost;
			}
			set
			{
				// With no main window, the setter changes nothing.
				if (AppWindowsManager.MainWindow != null)
				{
					if (AppWindowsManager.MainWindow.PlatformDependedWindowApi.IAppMainWindow_GetFullscreenMode() == EAppMainWindowFullScreenMode.TvWindow)
					{
						if (_bTvWindowTopmost != value)
							Options.OsIni.WriteBool("UI", "TvWinTopmost", _bTvWindowTopmost = value);
					}
					else
					{
						if (_bTopmost != value)
							Options.OsIni.WriteBool("UI", "Topmost", _bTopmost = value);
					}
				}
			}
		}

		internal static void Load()
		{
			_bTopmost = Options.OsIni.ReadBool("UI", "Topmost", false);
			// The TV window defaults to topmost, while the normal window does not.
			_bTvWindowTopmost = Options.OsIni.ReadBool("UI", "TvWinTopmost", true);
		}
	}
}
