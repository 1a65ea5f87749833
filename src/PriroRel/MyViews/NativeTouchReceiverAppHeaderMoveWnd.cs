using UIC.AppWindows;

namespace PriroRel.MyViews
{
	/// <summary>The drag area behind the buttons of the app header.</summary>
	public class NativeTouchReceiverAppHeaderMoveWnd : NativeTouchReceiverMoveWnd
	{
		public NativeTouchReceiverAppHeaderMoveWnd(AppWindow wnd) : base(wnd)
		{
		}
	}
}
