using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace PriroRel.PlaybackUI
{
	/// <summary>
	/// A black cover over the video place that hides the last picture of the previous channel
	/// while the next one starts. It shows on a channel change unless the engine settings ask to
	/// keep the previous picture, and hides again when the player of the new channel is set up.
	/// </summary>
	public class HidePrevChannelPictureManager
	{
		BoxView _Cover;

		public HidePrevChannelPictureManager(out View coverView)
		{
			_Cover = new BoxView()
			{
				Color = Colors.Black,
				IsVisible = false,
				InputTransparent = true,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
			};
			coverView = _Cover;
		}

		public void OnSetChannel()
		{
			if (_Cover == null)
				return;

			if (TALSALIA.Engines.Settings.EnginesSettings.bSavePictureFromPreviousChannel)
				return;

			_Cover.IsVisible = true;
		}

		public void OnInitPlayer()
		{
			if (_Cover == null)
				return;

			_Cover.IsVisible = false;
		}

		public void Destroy()
		{
			if (_Cover == null)
				return;

			_Cover.IsVisible = false;
			_Cover = null;
		}
	}
}
