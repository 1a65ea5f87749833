using Microsoft.Maui.Controls;
using PriroRel.MyViews.Helpers;
using UIC;
using UIC.Helpers;

namespace PriroRel.MyViews
{
	/// <summary>
	/// A stack layout that takes focus, keys and clicks through its FormsMyControlHelper (buttons,
	/// folder and url rows, pickers).
	/// </summary>
	public class FocusableStackLayout : StackLayout, IMyFocusable
	{
		public readonly FormsMyControlHelper _FormsMyControlHelper;

		public FocusableStackLayout(bool isFocusable = false)
		{
			_FormsMyControlHelper = new FormsMyControlHelper(this) { IsFocusable = isFocusable };
			Spacing = 0;
		}

		public virtual bool IMyFocusable_IsFocusable() => _FormsMyControlHelper.IsFocusable && IsVisible && IsEnabled;
		public virtual void IMyFocusable_OnFocus(bool hasFocus) => _FormsMyControlHelper.OnFocus(hasFocus);
		public virtual UICRect IMyFocusable_GetCurrentFocusRectOrBounds() => FrameworkConverter.ToUICRect(Bounds);
		public virtual FormsMyControlHelper IMyFocusable_Get() => _FormsMyControlHelper;
		public virtual bool IMyFocusable_OnMyKeyCode(UICKeyEventArgs args) => _FormsMyControlHelper.CallKeyPress(args);
	}
}
