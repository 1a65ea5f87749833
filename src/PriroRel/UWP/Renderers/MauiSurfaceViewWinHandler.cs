/*
 * Backs a MAUI surface view on Windows with an empty XAML Grid and lets a video engine graph,
 * identified by the view's _GraphID, draw into a native parent window. When the platform view is
 * created, the handler registers itself as the view's renderer and gets the parent window handle
 * from the owning app window. It passes that handle to the engine, and later moves the engine's
 * video window whenever layout parameters arrive. The stored events receiver is the only state
 * kept between calls.
 */
using System;
using Microsoft.Maui.Graphics;
using Microsoft.UI.Xaml.Controls;
using Microsoft.Maui.Graphics.Win2D;
using Microsoft.Maui.Handlers;
using Microsoft.Maui;
using PriroRel.MyViews;
using CommunityToolkit.Maui.Core.Primitives;
using PriroRel.WinUI;
using CommunityToolkit.Maui.Core;
using BaseEngine.Interface;
using BaseEngine.VideoSurface;
using BaseEngine.Platform;
using static BaseEngine.Platform.EnginePlatformApi;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using Grid = Microsoft.UI.Xaml.Controls.Grid;
using static Microsoft.Maui.Controls.Button;
using static Microsoft.Maui.Animations.AnimationExtensions;
using CPC.UIC;
using PriroRel.MyViews.ViewsH5;
using TALSALIA.Engines.ProgEngine;
using Microsoft.Maui.Controls.Platform;
using Platform = Microsoft.Maui.ApplicationModel.Platform;

namespace PriroRel.UWP.Renderers
{
    class MauiSurfaceViewWinHandler : ViewHandler<IMauiSurfaceView, Grid>, MauiSurfaceView.INativeSurfaceViewRenderer, ICrossPlatformVideoSurface
    {

        /// <summary>
        /// Stays null until SetMySurfaceEventsReceiver is called.
        /// </summary>
        private IVideoSurfaceEvents _MySurfaceEvents;
        /// <summary>
        /// The as cast yields null for any other view type, so members using MauiView would then
        /// throw NullReferenceException.
        /// </summary>
        MauiSurfaceView MauiView => VirtualView as MauiSurfaceView;

        /// <summary>
        /// Built from the base ViewMapper with no extra entries.
        /// </summary>
        public static PropertyMapper<IMauiSurfaceView, MauiSurfaceViewWinHandler> CustomMapper = new PropertyMapper<IMauiSurfaceView, MauiSurfaceViewWinHandler>(ViewMapper);
        public MauiSurfaceViewWinHandler() : base(CustomMapper)
        {
        }

        protected override Grid CreatePlatformView()
        {
            {
                var v = MauiView;
                // Renderer is set before OnAfterCreateSurface so the view can already reach this
                // handler during that callback.
                v.Renderer = this;
                MauiView.OnAfterCreateSurface(this);
                IntPtr parentSource = v.OwnerAppWindow.OsWindowApi.GetVideoParentWindowHandle();
                // The parent handle is sent before the bChangingParentMode check, so the engine
                // gets it in either mode.
                SetSurfaceOrParent2(parentSource);
                // OnAfterCreateSurface runs a second time only when the parent mode is not
                // changing.
                if (!v.bChangingParentMode)
                {
                    SetSurfaceOrParent();
                    MauiView.OnAfterCreateSurface(this);
                }
            }

            // A new Grid with no children is created on each call.
            return new Grid();
        }

        public void SetSurfaceOrParent2(IntPtr hwnd)
        {
            // A zero handle skips the engine call entirely.
            if (hwnd != IntPtr.Zero)
            {
                // The same handle fills both wrapper arguments.
                EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi.OsWrapper.EnAPI_Graph_SetSurfaceOrParentWnd(MauiView._GraphID, new VideoSurfaceWrapper(hwnd, hwnd, false), nameof(SetSurfaceOrParent));
            }
        }

        void SetSurfaceOrParent()
        {

        }

        public void DestroyOldSurface(bool needDispose)
        {
        }

        public void SoftRecreate()
        {
            SetSurfaceOrParent();
        }

        public void UpdatePipState(bool fullscreen)
        {
        }

        public void MyLayout2(BaseEngine.VideoSurface.VideoSurfaceLayoutParams p)
        {
            var disp = MauiView.OwnerAppWindow.DisplayState;
            double left = disp.PixelsToDip(p.LeftPx);
            double top = disp.PixelsToDip(p.TopPx);
            double width = disp.PixelsToDip(p.WidthPx);
            double height = disp.PixelsToDip(p.HeightPx);
            // With a transparent background only the size is requested and positioning is left to
            // MAUI layout; otherwise the full rectangle is laid out directly.
            if (TALSALIA.Customization.GlobalUI.bTransparentUiBackground)
            {
                MauiView.WidthRequest = width;
                MauiView.HeightRequest = height;
            }
            else
            {
                MauiView.Layout(new Rect(left, top, width, height));
            }
            try
            {
                // Left and Top are overwritten only after the MAUI layout above has used the
                // original values, so only the engine move sees the shifted origin.
                if (p.bNeedToForegroundInWPF)
                {
                    p.LeftPx = p.ShiftX;
                    p.TopPx = p.ShiftY;
                }
                // The engine receives pixel values, not the DIP values used for MAUI layout.
                EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi.OsWrapper.EnAPI_Graph_Video_MoveWindow(MauiView._GraphID, p.LeftPx, p.TopPx, p.WidthPx, p.HeightPx, p.bNeedToForegroundInWPF);
            }
            catch
            {
            }
        }

        public void SetMySurfaceEventsReceiver(IVideoSurfaceEvents receiver)
        {
            _MySurfaceEvents = receiver;
        }

        public IVideoSurfaceEvents GetMySurfaceEventsReceiver()
        {
            return _MySurfaceEvents;
        }

        public void BeforeDestroy()
        {
        }

        public EVideoSurfaceType GetSurfaceType()
        {
            // Always reports a normal surface.
            return EVideoSurfaceType.NormalSurface;
        }

        public VideoSurfaceWrapper ResendOfSurface()
        {
            return null;
        }
    }
}
