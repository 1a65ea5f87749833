using Microsoft.Maui.Graphics;

namespace PriroRel.PlaybackUI
{
	/// <summary>
	/// The video place: unlike its base, the fill colour set here is kept and shown as background.
	/// </summary>
	public class TransparentHoleGrid : SimpleGridInPlaceTransparentHoleGrid
	{
		Color _FillColor = Colors.Transparent;

		public override Color FillColor
		{
			set
			{
				_FillColor = value ?? Colors.Transparent;
				if (!TALSALIA.Customization.GlobalUI.bTransparentUiBackground)
					BackgroundColor = _FillColor;
			}
			get
			{
				return _FillColor;
			}
		}
	}
}
