using PriroRel.MyViews.Helpers;
using ProgSharedRes;
using UIC;
using UIC.Helpers;

namespace PriroRel.MyViews
{
	/// <summary>
	/// A caption label that can take focus and be clicked (banners, option texts, menu items).
	/// </summary>
	public class FocusableCaptionLabel : CaptionLabel, IMyFocusable
	{
		public readonly FormsMyControlHelper _FormsMyControlHelper;
		bool _bDescriptionStyle;

		public FocusableCaptionLabel()
		{
			_FormsMyControlHelper = new FormsMyControlHelper(this);
		}

		public void SetDescriptionStyle()
		{
			_bDescriptionStyle = true;
			ApplyStyle();
		}

		protected override void ApplyStyle()
		{
			if (!_bDescriptionStyle)
			{
				base.ApplyStyle();
				return;
			}
			if (Dimentions.Font_Small > 0)
				FontSize = Dimentions.Font_Small;
			if (MyColors.SecondColor != null)
				TextColor = MyColors.SecondColor;
		}

		public bool IMyFocusable_IsFocusable() => _FormsMyControlHelper.IsFocusable && IsVisible && IsEnabled;
		public void IMyFocusable_OnFocus(bool hasFocus) => _FormsMyControlHelper.OnFocus(hasFocus);
		public UICRect IMyFocusable_GetCurrentFocusRectOrBounds() => FrameworkConverter.ToUICRect(Bounds);
		public FormsMyControlHelper IMyFocusable_Get() => _FormsMyControlHelper;
		public bool IMyFocusable_OnMyKeyCode(UICKeyEventArgs args) => _FormsMyControlHelper.CallKeyPress(args);
	}
}
