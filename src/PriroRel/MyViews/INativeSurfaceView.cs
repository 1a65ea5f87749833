/*
 * Contract for a native video-surface view: it is given a graph id, an after-create callback, its
 * window and a parent-change mode, then creates, recreates or destroys its surface and exposes the
 * cross-platform surface API.
 */
using System;
using BaseEngine.VideoSurface;
using BaseEngine;

namespace PriroRel.MyViews;

public interface INativeSurfaceView
{
	void OnAfterCreateSurface(ICrossPlatformVideoSurface api);

	void DestroyOldSurface(bool needDispose);

	void SoftRecreate();
	void UpdatePipState(bool fullScreen);
	VideoSurfaceWrapper ResendOfSurface();

	void SetGraphID(GraphID graphID);
	void SetAfterCreateSurface(EventHandler afterCreateSurface);
	void SetAppWindowForms(PriroRel.FtvAppWindows.AppWindowForms appWindowForms);
	void SetChangingParentMode(bool cpm);
	ICrossPlatformVideoSurface GetAPI();
}
