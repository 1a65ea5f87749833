using Microsoft.Maui.Controls;
using PriroRel.MyViews.Helpers;
using UIC;
using UIC.Helpers;

namespace PriroRel.MyViews
{
	/// <summary>
	/// A grid that takes focus, keys and clicks through its FormsMyControlHelper (list items,
	/// option rows, menu items).
	/// </summary>
	public class FocusableGrid : Grid, IMyFocusable
	{
		public readonly FormsMyControlHelper _FormsMyControlHelper;

		public FocusableGrid(bool isFocusable = false)
		{
			_FormsMyControlHelper = new FormsMyControlHelper(this) { IsFocusable = isFocusable };
			RowSpacing = 0;
			ColumnSpacing = 0;
		}

		/// <summary>Measures and arranges the grid again (after its children changed).</summary>
		public void ForceLayout()
		{
			(this as Microsoft.Maui.IView).InvalidateMeasure();
		}

		public virtual bool IMyFocusable_IsFocusable() => _FormsMyControlHelper.IsFocusable && IsVisible && IsEnabled;
		public virtual void IMyFocusable_OnFocus(bool hasFocus) => _FormsMyControlHelper.OnFocus(hasFocus);
		public virtual UICRect IMyFocusable_GetCurrentFocusRectOrBounds() => FrameworkConverter.ToUICRect(Bounds);
		public virtual FormsMyControlHelper IMyFocusable_Get() => _FormsMyControlHelper;
		public virtual bool IMyFocusable_OnMyKeyCode(UICKeyEventArgs args) => _FormsMyControlHelper.CallKeyPress(args);
	}
}
