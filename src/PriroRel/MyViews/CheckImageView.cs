using Microsoft.Maui.Controls;
using UIC;

namespace PriroRel.MyViews
{
	/// <summary>
	/// The check mark of check boxes and menu items: its image follows Checked and IsEnabled.
	/// </summary>
	public class CheckImageView : Image, ISkinUpdate
	{
		bool _Checked;

		public CheckImageView()
		{
			Aspect = Aspect.AspectFit;
			if (Dimentions.Font_Large > 0)
				WidthRequest = HeightRequest = Dimentions.Font_Large;
			UpdateImage();
		}

		public bool Checked
		{
			get => _Checked;
			set { _Checked = value; UpdateImage(); }
		}

		public void UpdateImage()
		{
			string id = _Checked ? (IsEnabled ? UIImages.view_check_checked_enabled : UIImages.view_check_checked_disabled)
				: (IsEnabled ? UIImages.view_check_unchecked_enabled : UIImages.view_check_unchecked_disabled);
			Source = ProgSharedRes.UIImagesManager.MyImageFromResource(id);
		}

		public void ISkinUpdate_Update()
		{
			UpdateImage();
		}
	}
}
