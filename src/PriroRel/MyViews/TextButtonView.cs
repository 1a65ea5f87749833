using Microsoft.Maui.Controls;
using ProgSharedRes;
using UIC;

namespace PriroRel.MyViews
{
	/// <summary>
	/// A text on a button background that takes focus and raises Click.
	/// </summary>
	public class TextButtonView : FocusableCaptionLabel
	{
		public TextButtonView()
		{
			_FormsMyControlHelper.IsFocusable = true;
			_FormsMyControlHelper.IsPressEffect = true;
			HorizontalTextAlignment = TextAlignment.Center;
			Padding = new Thickness(Dimentions.ButtonLRPadding, Dimentions.ButtonTBPadding);
			if (MyColors.TextButtonBackground != null)
				BackgroundColor = MyColors.TextButtonBackground;
		}
	}
}
