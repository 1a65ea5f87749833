namespace PriroRel.MyViews
{
	/// <summary>
	/// Surface view for LibVLC playback: the platform handler holds the VLC MediaPlayer that draws
	/// into it.
	/// </summary>
	public class MyMauiVlcVideoView : MauiSurfaceView, IMauiMyVlcVideoView
	{
		/// <summary>
		/// What the VLC platform handler offers the view.
		/// </summary>
		public interface IRenderer
		{
			LibVLCSharp.Shared.MediaPlayer GetMediaPlayer();
			void SetMediaPlayer(LibVLCSharp.Shared.MediaPlayer mp);
		}

		public new IRenderer Renderer { get; set; }
	}
}
