using Microsoft.Maui;
using Microsoft.Maui.Controls;
using UIC.AppWindows;
using UIC.UIElementModels.TopButtons;

namespace PriroRel.UIElements.TopPanel
{
	/// <summary>
	/// The volume slider and mute button of the tool bar and the app header: it takes the width
	/// the buttons leave, or a line of its own under them.
	/// </summary>
	public class TopPanelVolumeView : ITopPanelItem
	{
		public static bool IsNeedVisibleVolume => TALSALIA.Customization.GlobalUI.IsGlobalAudioVolumePossible;

		public readonly Grid Root = new MyViews.DefaultFrameworkGrid("TopPanelVolume") { VerticalOptions = LayoutOptions.Center };
		readonly OSD.ChannelInfo.VolumeControlHelper _Helper;
		bool _bSecondLine;
		public bool bEnabledVisible = true;

		public TopPanelVolumeView(AppWindow wnd)
		{
			_Helper = new OSD.ChannelInfo.VolumeControlHelper(wnd, Root);
		}

		public void SetSecondLineMode(bool secondLine)
		{
			_bSecondLine = secondLine;
			Root.HorizontalOptions = secondLine ? LayoutOptions.Fill : LayoutOptions.Start;
			if (secondLine)
				Root.WidthRequest = -1;
		}

		/// <summary>The width left by the buttons; the volume hides when there is no room for it.</summary>
		public void ApplyWidth(double width)
		{
			if (_bSecondLine)
				return;
			bool visible = bEnabledVisible && width >= UIC.Dimentions.ToolBarButtonSize * 2;
			Root.IsVisible = visible;
			if (visible)
				Root.WidthRequest = width;
		}

		public void AfterCreate()
		{
			_Helper.AfterCreate();
		}

		public void OnDestroy()
		{
			_Helper.OnDestroy();
		}

		public bool ITopPanelItem_UpdateWidthPull(ref double parentWidth) => false;
		public bool ITopPanelItem_RequestFocusIfVisible() => false;
		public void ITopPanelItem_UpdateAfterScale() { }
	}
}
