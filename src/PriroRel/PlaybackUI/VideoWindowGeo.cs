using System;
using BaseEngine;
using BaseEngine.VideoSurface;
using Microsoft.Maui.Controls;
using PriroRel.MyViews;
using TALSALIA.Engines.ProgEngine;
using UIC.AppWindows;

namespace VideoWindowGeo
{
	/// <summary>
	/// Keeps the place of one video picture (main picture or picture-in-picture) in pixels of the
	/// main window and tells the engine and the surface view when it changes. It also remembers the
	/// surface API and the player's surface receiver, so a reused surface gets the last receiver
	/// again.
	/// </summary>
	public class VideoWindowGeo
	{
		readonly AppWindow _OwnerAppWindow;
		readonly IVideoWindowGeoOwner _Owner;

		int _Index;
		GraphID _GraphID;
		bool _bSizeInited;
		bool _bDestroyed;

		ICrossPlatformVideoSurface _SurfaceAPI;
		IVideoSurfaceEvents _LastReceiver;
		INativeSurfaceView _SurfaceView;

		VideoSurfaceLayoutParams _LastParams;

		public VideoWindowGeo(AppWindow appWindow, IVideoWindowGeoOwner owner)
		{
			_OwnerAppWindow = appWindow;
			_Owner = owner;
		}

		public AppWindow OwnerAppWindow { get { return _OwnerAppWindow; } }
		public IVideoWindowGeoOwner Owner { get { return _Owner; } }

		public int Index { get { return _Index; } }
		public GraphID GraphID { get { return _GraphID; } }

		/// <summary>
		/// True once a layout with a non-empty size has been sent.
		/// </summary>
		public bool bSizeInited { get { return _bSizeInited; } }

		/// <summary>
		/// In VLC mode the VLC view draws the picture itself, so the engine's video window is not
		/// moved.
		/// </summary>
		public bool bVlcMode { get; set; }

		public ICrossPlatformVideoSurface SurfaceAPI
		{
			get { return _SurfaceAPI; }
			set
			{
				_SurfaceAPI = value;
				if (_SurfaceAPI != null && _LastReceiver != null)
					_SurfaceAPI.SetMySurfaceEventsReceiver(_LastReceiver);
			}
		}

		public void OnCreate(int index, GraphID graphID)
		{
			_Index = index;
			_GraphID = graphID;
			_bDestroyed = false;
		}

		public void BeforeDestroy()
		{
			_bDestroyed = true;
			_LastReceiver = null;

			var view = _SurfaceView as View;
			if (view != null)
				view.SizeChanged -= SurfaceView_SizeChanged;
		}

		public void SetIndex(int index)
		{
			if (_Index == index)
				return;

			_Index = index;
			ManualUpdateLayout(true);
		}

		public void SetGraphID(GraphID graphID)
		{
			_GraphID = graphID;
			if (_SurfaceView != null)
				_SurfaceView.SetGraphID(graphID);
		}

		public void OnRotate(bool bSizeFromWindow)
		{
			ManualUpdateLayout(true);
		}

		/// <summary>
		/// Players that do not use the engine get the place again for the new channel.
		/// </summary>
		public void NotEngine_OnSetChannel(BaseTypes.Channel ch)
		{
			ManualUpdateLayout(true);
		}

		/// <summary>
		/// Remembers the receiver (null when the engine goes) and hands it to the current surface.
		/// </summary>
		public void OnPlayerEngineConnect(IVideoSurfaceEvents receiver)
		{
			_LastReceiver = receiver;
			if (_SurfaceAPI != null)
				_SurfaceAPI.SetMySurfaceEventsReceiver(receiver);
		}

		/// <summary>
		/// Called when the platform has made the surface of the view: the view's API becomes the
		/// surface API, the last receiver is attached, and the place is sent at once.
		/// </summary>
		public void DoAfterCreateSurface(INativeSurfaceView surfaceView)
		{
			if (_bDestroyed || surfaceView == null)
				return;

			var oldView = _SurfaceView as View;
			if (oldView != null)
				oldView.SizeChanged -= SurfaceView_SizeChanged;

			_SurfaceView = surfaceView;

			var view = surfaceView as View;
			if (view != null)
				view.SizeChanged += SurfaceView_SizeChanged;

			var api = surfaceView.GetAPI();
			if (api != null)
				SurfaceAPI = api;

			ManualUpdateLayout(true);
		}

		void SurfaceView_SizeChanged(object sender, EventArgs e)
		{
			ManualUpdateLayout(false);
		}

		/// <summary>
		/// Works out the pixel rectangle of the picture from the owner's size and place and sends
		/// it when it changed (always when forceUpdate). The surface view's renderer moves the
		/// video window when there is one; otherwise the engine is told directly, except in VLC
		/// mode. The owner then gets the rectangle for the subtitles.
		/// </summary>
		public void ManualUpdateLayout(bool forceUpdate)
		{
			if (_bDestroyed || _Owner == null || _OwnerAppWindow == null)
				return;

			float width = 0, height = 0;
			if (!_Owner.GetLayoutSize(ref width, ref height))
				return;

			if (width <= 0 || height <= 0)
				return;

			var pt = _Owner.GetLocationOnMainTvWindow();
			var disp = _OwnerAppWindow.DisplayState;

			int lpx = disp.DipToPixels(pt.X);
			int tpx = disp.DipToPixels(pt.Y);
			int wpx = disp.DipToPixels(width);
			int hpx = disp.DipToPixels(height);

			int top = tpx;
			if (_Owner.SetTopLayoutModeIfNeed(ref top))
				tpx = top;

			var p = new VideoSurfaceLayoutParams()
			{
				LeftPx = lpx,
				TopPx = tpx,
				WidthPx = wpx,
				HeightPx = hpx,
				UiZoom = (float)disp.Density,
				bForceUpdate = forceUpdate,
			};

			if (!forceUpdate && _LastParams != null
				&& _LastParams.LeftPx == p.LeftPx && _LastParams.TopPx == p.TopPx
				&& _LastParams.WidthPx == p.WidthPx && _LastParams.HeightPx == p.HeightPx)
				return;

			_LastParams = p;
			_bSizeInited = true;

			var renderer = (_SurfaceView as MauiSurfaceView)?.Renderer;
			if (renderer != null)
			{
				renderer.MyLayout2(p);
			}
			else if (!bVlcMode)
			{
				try
				{
					EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi?.OsWrapper?.EnAPI_Graph_Video_MoveWindow(_GraphID, lpx, tpx, wpx, hpx, false);
				}
				catch (Exception ex)
				{
					TALSALIA.Engines.Log.WriteLine("VideoWindowGeo: move window failed " + ex.Message);
				}
			}

			_Owner.SubtitlesLayoutPxl(lpx, tpx, wpx, hpx, width, height);
		}
	}
}
