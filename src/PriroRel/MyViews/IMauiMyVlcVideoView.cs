namespace PriroRel.MyViews
{
	/// <summary>
	/// The MAUI side of the VLC video view; a platform handler binds to this.
	/// </summary>
	public interface IMauiMyVlcVideoView : IMauiSurfaceView
	{
	}
}
