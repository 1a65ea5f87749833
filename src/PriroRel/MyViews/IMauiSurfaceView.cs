using Microsoft.Maui;

namespace PriroRel.MyViews
{
	/// <summary>
	/// The MAUI side of the video surface view; a platform handler binds to this.
	/// </summary>
	public interface IMauiSurfaceView : IView
	{
	}
}
