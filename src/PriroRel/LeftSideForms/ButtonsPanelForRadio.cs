using Microsoft.Maui;
using Microsoft.Maui.Controls;
using UIC.AppWindows;

namespace PriroRel.LeftSideForms
{
	/// <summary>
	/// The control row under the menu in the radio layout with the OSD buttons at the bottom: the
	/// volume slider and the mute button, on the radio buttons background and inside the safe area.
	/// </summary>
	public class ButtonsPanelForRadio
	{
		readonly Grid _Root = new MyViews.DefaultFrameworkGrid("ButtonsPanelForRadio") { HorizontalOptions = LayoutOptions.Fill };
		readonly OSD.ChannelInfo.VolumeControlHelper _Volume;

		public ButtonsPanelForRadio(AppWindow wnd, bool vertical, bool withVolume)
		{
			if (ProgSharedRes.MyColors.RadioButtonsPanel != null)
				_Root.BackgroundColor = ProgSharedRes.MyColors.RadioButtonsPanel;
			if (withVolume)
				_Volume = new OSD.ChannelInfo.VolumeControlHelper(wnd, _Root);
			MyUpdatePadding();
		}

		public View RootLayout => _Root;

		public void MyUpdatePadding()
		{
			var p = Code.FTVDisplayState.MenuSafeAreaPadding;
			_Root.Padding = new Thickness(p.Left + UIC.Dimentions.LeftRightBorder, UIC.Dimentions.ButtonTBPadding, p.Right + UIC.Dimentions.LeftRightBorder, p.Bottom + UIC.Dimentions.ButtonTBPadding);
		}
	}
}
