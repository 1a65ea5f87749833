using Microsoft.Maui.Controls;

namespace PriroRel.MyViews
{
	/// <summary>The record mark of a menu item that stands for a running recording.</summary>
	public class MenuRecordIndImageView : Image
	{
		public MenuRecordIndImageView()
		{
			Aspect = Aspect.AspectFit;
			if (UIC.Dimentions.Font_Large > 0)
				WidthRequest = HeightRequest = UIC.Dimentions.Font_Large;
			Source = ProgSharedRes.UIImagesManager.MyImageFromResource(UIC.UIImages.toolbar_record);
		}
	}
}
