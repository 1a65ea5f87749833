/*
 * Chooses a size mode for the channel info overlay from the window, and decides whether the layout
 * is wide enough for a next-EPG right panel. UpdateSizeMode starts from Normal and uses SmallTv
 * when the display size mode is zero or less. The two radio right-side modes override both.
 */
using UIC.RightSide;

namespace UIC.OSD.GuideInfo
{
	public class ChannelInfoSizeMode
	{
		public enum EChannelInfoSizeMode
		{
			RadioTop2,
			RadioRight,
			SmallTv,
			Normal
		}

		public EChannelInfoSizeMode SizeMode = EChannelInfoSizeMode.Normal;

		public void UpdateSizeMode(AppWindows.AppWindow wnd)
		{
			SizeMode = EChannelInfoSizeMode.Normal;
			if (wnd.DisplayState.SizeMode <= 0)
				SizeMode = EChannelInfoSizeMode.SmallTv;

			switch (wnd.IUIMainApi_VideoPanel_GetMode())
			{
				case ERightSideMode.RadioOnRight:
					SizeMode = EChannelInfoSizeMode.RadioRight;
					break;
				case ERightSideMode.RadioOnTop2:
					SizeMode = EChannelInfoSizeMode.RadioTop2;
					break;
			}
		}
		/// <summary>
		/// Width is scaled by 100 / FontSize, so at FontSize 100 a width of 750 passes on iOS,
		/// macOS and Android (over 700) but fails on Windows platforms (over 800). Portrait always
		/// fails, and unlisted platforms use the 800 limit.
		/// </summary>
		static public bool IsPossibleNextEpgRightPanel(AppWindows.AppWindow wnd, double width)
		{
			if (wnd.DisplayState.IsPortrait)
				return false;

			width = width / Options.FontSize * 100;

			switch (TALSALIA.Customization.GlobalCPC.CpcPlatform)
			{
				case TALSALIA.Customization.ECpcPlatform.Windows_UWP_Win:
				case TALSALIA.Customization.ECpcPlatform.Windows_WinUI3:
				case TALSALIA.Customization.ECpcPlatform.Windows_WPF:
				case TALSALIA.Customization.ECpcPlatform.Windows_ProgDVB:
				case TALSALIA.Customization.ECpcPlatform.Windows_UWP_XBOX:
					return width > 800;

				case TALSALIA.Customization.ECpcPlatform.iOSmobile:
				case TALSALIA.Customization.ECpcPlatform.macOS:
					return width > 700;

				case TALSALIA.Customization.ECpcPlatform.Android:
					return width > 700;
			}
			return width > 800;
		}
	}

}
