/*
 * MAUI handler that backs the VLC video view with an empty WinUI Grid and stores the MediaPlayer
 * assigned to it. Creating the platform view registers this handler as the view's renderer, which
 * is how the view reaches SetMediaPlayer and GetMediaPlayer. The player stays null until
 * SetMediaPlayer is called.
 */
using LibVLCSharp.Shared;
using Microsoft.Maui.Handlers;
using Microsoft.Maui.Platform;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Shapes;
using Platforms.Windows.MyHandlers;
using Platforms.Windows.MyHandlers.WindowsVideoSurface;
using PriroRel.Droid;
using PriroRel.MyViews;
using static PriroRel.MyViews.MyMauiVlcVideoView;
using static ProgVLC.Windows.VideoViewHandler;

namespace PriroRel.WinUI3.Renderers
{
	internal class MyVlcVideoViewWinHandler : ViewHandler<IMauiMyVlcVideoView, Microsoft.UI.Xaml.Controls.Grid>, IRenderer
	{
		public MyVlcVideoViewWinHandler() : base(CustomMapper)
		{
		}

		MediaPlayer? _MediaPlayer = null;

		PriroRel.MyViews.MyMauiVlcVideoView? MauiView => VirtualView as PriroRel.MyViews.MyMauiVlcVideoView;

		protected override Microsoft.UI.Xaml.Controls.Grid CreatePlatformView()
		{
			MauiView.Renderer = this;
			return new Microsoft.UI.Xaml.Controls.Grid();
		}


		public MediaPlayer? GetMediaPlayer()
		{
			return _MediaPlayer;
		}

		public void SetMediaPlayer(MediaPlayer mp)
		{
			_MediaPlayer = mp;
		}

		/// <summary>
		/// Adds no entries to the standard view mapper, so only the common view properties are
		/// mapped.
		/// </summary>
		public static PropertyMapper<IMauiMyVlcVideoView, MyVlcVideoViewWinHandler> CustomMapper = new(ViewHandler.ViewMapper)
		{
		};

	}
}
