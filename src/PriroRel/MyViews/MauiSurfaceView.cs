using System;
using BaseEngine;
using BaseEngine.VideoSurface;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using PriroRel.FtvAppWindows;

namespace PriroRel.MyViews
{
	/// <summary>
	/// Place of the engine's video picture. The view draws nothing itself: a platform handler
	/// (when one is registered) makes the native surface, sets Renderer and calls
	/// OnAfterCreateSurface. Without a handler, as on a headless host, the view stays an empty
	/// black area and no surface is made.
	/// </summary>
	public class MauiSurfaceView : ContentView, INativeSurfaceView, IMauiSurfaceView
	{
		/// <summary>
		/// What the platform handler offers the view.
		/// </summary>
		public interface INativeSurfaceViewRenderer
		{
			void DestroyOldSurface(bool needDispose);
			void SoftRecreate();
			void UpdatePipState(bool fullscreen);
			void MyLayout2(VideoSurfaceLayoutParams p);
			VideoSurfaceWrapper ResendOfSurface();
		}

		public INativeSurfaceViewRenderer Renderer { get; set; }

		public GraphID _GraphID;

		public AppWindowForms OwnerAppWindow { get; private set; }

		public bool bChangingParentMode { get; private set; }

		EventHandler _AfterCreateSurface;
		ICrossPlatformVideoSurface _API;

		public MauiSurfaceView()
		{
			BackgroundColor = Microsoft.Maui.Graphics.Colors.Black;
			InputTransparent = true;
		}

		/// <summary>
		/// Called by the handler once the surface exists: the API is kept and the owner is told.
		/// </summary>
		public void OnAfterCreateSurface(ICrossPlatformVideoSurface api)
		{
			_API = api;
			_AfterCreateSurface?.Invoke(this, EventArgs.Empty);
		}

		public void DestroyOldSurface(bool needDispose)
		{
			Renderer?.DestroyOldSurface(needDispose);
			_API = null;
		}

		public void SoftRecreate()
		{
			Renderer?.SoftRecreate();
		}

		public void UpdatePipState(bool fullScreen)
		{
			Renderer?.UpdatePipState(fullScreen);
		}

		public VideoSurfaceWrapper ResendOfSurface()
		{
			return Renderer?.ResendOfSurface();
		}

		public void SetGraphID(GraphID graphID)
		{
			_GraphID = graphID;
		}

		public void SetAfterCreateSurface(EventHandler afterCreateSurface)
		{
			_AfterCreateSurface = afterCreateSurface;
		}

		public void SetAppWindowForms(AppWindowForms appWindowForms)
		{
			OwnerAppWindow = appWindowForms;
		}

		public void SetChangingParentMode(bool cpm)
		{
			bChangingParentMode = cpm;
		}

		/// <summary>
		/// The API the handler passed, or the renderer itself when it is also the surface API.
		/// </summary>
		public ICrossPlatformVideoSurface GetAPI()
		{
			return _API ?? (Renderer as ICrossPlatformVideoSurface);
		}
	}
}
