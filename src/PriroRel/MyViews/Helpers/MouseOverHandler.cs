using Microsoft.Maui.Controls;

namespace PriroRel.MyViews
{
	/// <summary>
	/// Shows the mouse-over colour on a view while the pointer is over it, through the view's
	/// FormsMyControlHelper. Creating it is enough: it attaches a pointer gesture to the view.
	/// Platforms without a mouse never raise the pointer events, so nothing changes there.
	/// </summary>
	public class MouseOverHandler
	{
		readonly View _View;
		readonly PriroRel.MyViews.Helpers.FormsMyControlHelper _Helper;
		readonly PointerGestureRecognizer _Gesture;

		public MouseOverHandler(View view, PriroRel.MyViews.Helpers.FormsMyControlHelper helper)
		{
			_View = view;
			_Helper = helper;

			if (_View == null)
				return;

			_Gesture = new PointerGestureRecognizer();
			_Gesture.PointerEntered += (s, e) => _Helper?.OnMouseOver(true);
			_Gesture.PointerExited += (s, e) => _Helper?.OnMouseOver(false);
			_View.GestureRecognizers.Add(_Gesture);
		}
	}
}
