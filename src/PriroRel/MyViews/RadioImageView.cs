using Microsoft.Maui.Controls;
using UIC;

namespace PriroRel.MyViews
{
	/// <summary>
	/// The mark of the current choice in radio menus: the radio image shows only when Checked.
	/// </summary>
	public class RadioImageView : Image
	{
		bool _Checked;

		public RadioImageView()
		{
			Aspect = Aspect.AspectFit;
		}

		public bool Checked
		{
			get => _Checked;
			set
			{
				_Checked = value;
				Source = value ? ProgSharedRes.UIImagesManager.MyImageFromResource(UIImages.radio_button) : null;
			}
		}
	}
}
