/*
 * Delegate types for key, extended key, focus and touch events, plus two focus-change callbacks
 * for native views.
 */
using Microsoft.Maui.Controls;

namespace PriroRel.MyViews.Helpers;

/// <summary>
/// handled is passed by ref, so each subscriber sees what earlier ones set and the raiser reads the
/// final value.
/// </summary>
public delegate void MyKeyPressEventHandler(object sender, UIC.Helpers.UICKeyEventArgs args, ref bool handled);
public delegate void MyExtKeyPressEventHandler(object sender, MyExtKeyPressEventArgs args);
public delegate void MyFocusEventHandler(bool hasFocus);
/// <summary>
/// Returns bool, so with several subscribers only the last one's result reaches the caller.
/// </summary>
public delegate bool MyTouchEventHandler(float x, float y, UIC.Actions.EMyTouchAction action);

public interface INativeFocusAPI
{
	void INativeFocusAPI_OnFocusChanged(bool hasFocus);
}

public interface INativeListRendererFocusAPI
{
	void INativeFocusAPI_OnFocusChanged(bool hasFocus);
	UIC.UICRect IMyFocusable_GetCurrentFocusRect();
}
