using UIC.Actions;
using UIC.AppWindows;

namespace PriroRel.MyViews
{
	/// <summary>
	/// An empty area of a tool bar or header by which the user drags the window: the touches go
	/// to the platform window's drag-move.
	/// </summary>
	public class NativeTouchReceiverMoveWnd : TouchReceiverView
	{
		readonly AppWindow _Wnd;

		public NativeTouchReceiverMoveWnd(AppWindow wnd)
		{
			_Wnd = wnd;
			_FormsMyControlHelper.IsFocusable = false;
			_FormsMyControlHelper.MyTouchDip += OnTouch;
		}

		bool OnTouch(float x, float y, EMyTouchAction action)
		{
			var api = _Wnd.PlatformDependedWindowApi;
			return api != null && api.IAppMainWindow_DragMove_Action(action, this);
		}
	}
}
