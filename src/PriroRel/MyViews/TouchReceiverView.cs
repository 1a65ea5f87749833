using Microsoft.Maui.Controls;
using PriroRel.MyViews.Helpers;

namespace PriroRel.MyViews
{
	/// <summary>
	/// An empty, transparent area that receives touches (through its helper's MyTouchDip) and mouse
	/// wheel turns for the view below it. The platform handler sets Renderer to capture the pointer.
	/// </summary>
	public class TouchReceiverView : ContentView
	{
		public interface INativeTouchReceiver
		{
			bool CapturePointer(bool enable);
		}

		public readonly FormsMyControlHelper _FormsMyControlHelper;
		public INativeTouchReceiver Renderer;
		public event System.EventHandler<int> MouseWheel;

		public TouchReceiverView()
		{
			_FormsMyControlHelper = new FormsMyControlHelper(this);
			BackgroundColor = Microsoft.Maui.Graphics.Colors.Transparent;
		}

		/// <summary>Returns true when a subscriber took the wheel turn.</summary>
		public bool OnMouseWheel(int delta)
		{
			if (MouseWheel == null)
				return false;
			MouseWheel(this, delta);
			return true;
		}

		public bool CapturePointer(bool enable)
		{
			return Renderer != null && Renderer.CapturePointer(enable);
		}
	}
}
