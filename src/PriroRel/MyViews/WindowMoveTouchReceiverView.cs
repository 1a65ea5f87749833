using UIC.AppWindows;

namespace PriroRel.MyViews
{
	/// <summary>The drag area that fills the free space between the window header buttons.</summary>
	public class WindowMoveTouchReceiverView : NativeTouchReceiverMoveWnd
	{
		public WindowMoveTouchReceiverView(AppWindow wnd) : base(wnd)
		{
		}
	}
}
