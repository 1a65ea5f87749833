using BaseEngine;
using Microsoft.Maui.Controls;
using PriroRel.FtvAppWindows;
using PriroRel.MyViews;
using TALSALIA.Engines;

namespace PriroRel.PlaybackUI
{
	/// <summary>
	/// Playback panel of a TV channel: the video place with a subtitles layer on top. Text and
	/// picture subtitles from the engine are shown when they belong to this panel's graph (or to
	/// the current graph for the main picture).
	/// </summary>
	public class TvPlaybackPanel : SimpleTvPlaybackPanel
	{
		SubtitlesView _SubtitlesView;
		bool _bSubtitlesEvents;

		public TvPlaybackPanel(AppWindowForms o) : base(o)
		{
		}

		protected override void CreateSubtitlesViewPanelIfNeed(GraphID graphID)
		{
			if (_SubtitlesView != null)
				return;

			_SubtitlesView = new SubtitlesView(OwnerAppWindow)
			{
				InputTransparent = true,
				HorizontalOptions = LayoutOptions.Fill,
				VerticalOptions = LayoutOptions.Fill,
			};
			_RootLayout.GridAdd(_SubtitlesView, 0, 0);

			StaticEngineEvents.TextSubtitles += AsyncThread_TextSubtitles;
			StaticEngineEvents.BitmapSubtitles += AsyncThread_BitmapSubtitles;
			_bSubtitlesEvents = true;
		}

		public override void DoneEvents()
		{
			base.DoneEvents();

			if (_bSubtitlesEvents)
			{
				StaticEngineEvents.TextSubtitles -= AsyncThread_TextSubtitles;
				StaticEngineEvents.BitmapSubtitles -= AsyncThread_BitmapSubtitles;
				_bSubtitlesEvents = false;
			}
		}

		public override void Destroy()
		{
			base.Destroy();

			var sv = _SubtitlesView;
			_SubtitlesView = null;
			if (sv != null)
			{
				sv.OnDestroy();
				_RootLayout?.Children.Remove(sv);
			}
		}

		/// <summary>
		/// The subtitles layer fills the panel, so the rectangle of the picture needs no extra
		/// placement here.
		/// </summary>
		public override void SubtitlesLayoutPxl(int lpx, int tpx, int wpx, int hpx, double panelWidthDp, double panelHeightDp)
		{
		}

		bool IsMyGraph(GraphID graphID)
		{
			if (graphID.IsMediaPlayer || graphID.IsCurrent)
				return true;

			return graphID.Equals(GetGraphID());
		}

		void AsyncThread_TextSubtitles(GraphID graphID, int charsPerLine, string lines)
		{
			if (!IsMyGraph(graphID))
				return;

			RunOnUi(() => _SubtitlesView?.SetLines3(charsPerLine, lines));
		}

		void AsyncThread_BitmapSubtitles(GraphID graphID, BitmapSubtitlesParams bmp)
		{
			if (!IsMyGraph(graphID))
				return;

			// The platform turns the engine's picture into something the view can draw; without
			// a converter the picture is still passed, so clearing works as before.
			if (bmp != null && bmp.FrameworkBitmap == null)
			{
				try
				{
					bmp.FrameworkBitmap = UIC.PlatformDepended.API.FrameworkFunctions?.ConvertNativeBitmapToPlatform(bmp);
				}
				catch (System.Exception ex)
				{
					Log.WriteLine("subtitles: bitmap convert failed " + ex.Message);
				}
			}

			RunOnUi(() => _SubtitlesView?.UpdateBitmap(bmp));
		}

		static void RunOnUi(System.Action a)
		{
			var sync = TALSALIA.PlatformDepended.Sync;
			if (sync != null)
				sync.UIRunAsync(a);
			else
				a();
		}
	}
}
