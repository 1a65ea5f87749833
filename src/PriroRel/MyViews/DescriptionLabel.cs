using ProgSharedRes;
using UIC;

namespace PriroRel.MyViews
{
	/// <summary>
	/// The description text under a caption: small font, second colour.
	/// </summary>
	public class DescriptionLabel : CaptionLabel
	{
		protected override void ApplyStyle()
		{
			if (Dimentions.Font_Small > 0)
				FontSize = Dimentions.Font_Small;
			if (MyColors.SecondColor != null)
				TextColor = MyColors.SecondColor;
		}
	}
}
