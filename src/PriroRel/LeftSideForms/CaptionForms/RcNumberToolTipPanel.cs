using Microsoft.Maui.Controls;
using PriroRel.MyViews;

namespace PriroRel.LeftSideForms.CaptionForms
{
	/// <summary>
	/// The hint over the video while the remote control's digits pick a channel by number. The
	/// video panel shows and hides it animated in Container.
	/// </summary>
	public class RcNumberToolTipPanel
	{
		public ViewContainer Container;
		View _View;

		public View Create()
		{
			var caption = new CaptionLabel()
			{
				Text = TALSALIA.Loc.g.GetString("Number"),
				HorizontalOptions = LayoutOptions.Center,
				VerticalOptions = LayoutOptions.Start,
				Padding = new Microsoft.Maui.Thickness(UIC.Dimentions.ButtonLRPadding, UIC.Dimentions.ButtonTBPadding),
				Margin = new Microsoft.Maui.Thickness(UIC.Dimentions.LeftRightBorder),
			};
			if (ProgSharedRes.MyColors.OSDTextInfoBackground != null)
				caption.BackgroundColor = ProgSharedRes.MyColors.OSDTextInfoBackground;
			_View = caption;
			return _View;
		}

		/// <summary>Returns the view (once) so the caller can remove it.</summary>
		public View PopLastView()
		{
			var v = _View;
			_View = null;
			return v;
		}
	}
}
