using Microsoft.Maui.Controls;
using PriroRel.MyViews.Helpers;
using UIC;
using UIC.Helpers;

namespace PriroRel.MyViews
{
	/// <summary>
	/// An image that acts as a button: it takes focus and keys and raises Click through its
	/// FormsMyControlHelper. A busy button is shown dimmed.
	/// </summary>
	public class ImageButtonView : Image, IMyFocusable
	{
		public readonly FormsMyControlHelper _FormsMyControlHelper;
		public readonly bool IsBusy;

		public ImageButtonView(bool IsBusy)
		{
			this.IsBusy = IsBusy;
			_FormsMyControlHelper = new FormsMyControlHelper(this) { IsFocusable = true, IsPressEffect = true };
			Aspect = Aspect.AspectFit;
			if (IsBusy)
				Opacity = 0.5;
		}

		/// <summary>Shows the image of resourceID, or none when the button is not visible.</summary>
		public void UpdateLogoImage(bool visible, string resourceID)
		{
			Source = visible && !string.IsNullOrEmpty(resourceID) ? ProgSharedRes.UIImagesManager.MyImageFromResource(resourceID) : null;
		}

		public bool IMyFocusable_IsFocusable() => _FormsMyControlHelper.IsFocusable && IsVisible && IsEnabled;
		public void IMyFocusable_OnFocus(bool hasFocus) => _FormsMyControlHelper.OnFocus(hasFocus);
		public UICRect IMyFocusable_GetCurrentFocusRectOrBounds() => FrameworkConverter.ToUICRect(Bounds);
		public FormsMyControlHelper IMyFocusable_Get() => _FormsMyControlHelper;
		public bool IMyFocusable_OnMyKeyCode(UICKeyEventArgs args) => _FormsMyControlHelper.CallKeyPress(args);
	}
}
