/*
 * Contract for custom focusable views: report focusability, react to focus changes, expose focus
 * bounds and helper, and handle key codes.
 */
using PriroRel.MyViews.Helpers;
using UIC;
using UIC.Helpers;

namespace PriroRel;

interface IMyFocusable
{
	bool IMyFocusable_IsFocusable();
	void IMyFocusable_OnFocus(bool hasFocus);
	UICRect IMyFocusable_GetCurrentFocusRectOrBounds(); // need using inside OnRedraw
	FormsMyControlHelper IMyFocusable_Get();
	bool IMyFocusable_OnMyKeyCode(UICKeyEventArgs args);
}
