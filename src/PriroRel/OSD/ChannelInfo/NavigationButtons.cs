using Microsoft.Maui.Controls;
using PriroRel.MyViews;
using UIC;
using UIC.Actions;
using UIC.AppWindows;
using UIC.Helpers;

namespace PriroRel.OSD.ChannelInfo
{
	/// <summary>
	/// The timeshift step buttons of the channel info: back and forward move the position of the
	/// timeshift bar as the rewind and fast forward keys do.
	/// </summary>
	class NavigationButtons
	{
		readonly TimeShiftTrackBarView _Bar;

		public NavigationButtons(StackLayout parent, TimeShiftTrackBarView bar, AppWindow wnd)
		{
			_Bar = bar;
			parent.Children.Add(CreateButton(UIImages.control_prev, MyKeycode.MediaRewind));
			parent.Children.Add(CreateButton(UIImages.control_next, MyKeycode.MediaFastForward));
		}

		View CreateButton(string image, MyKeycode key)
		{
			var b = new ImageButtonView(false);
			b.Source = ProgSharedRes.UIImagesManager.MyImageFromResource(image);
			b.WidthRequest = b.HeightRequest = Dimentions.OsdIndicatorButtonSize;
			b.VerticalOptions = LayoutOptions.Center;
			b._FormsMyControlHelper.Click += () =>
			{
				_Bar.Model.OsdOnKeypressU(new UICKeyEventArgs(key, true), true);
				_Bar.Model.OsdOnKeypressU(new UICKeyEventArgs(key, false), true);
			};
			return b;
		}
	}
}
