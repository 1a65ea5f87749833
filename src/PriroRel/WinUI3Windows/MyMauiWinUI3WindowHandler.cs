/*
 * Connects a WinUI 3 window to an application window object, forwarding its input, activation,
 * drag-drop and close events and keeping its position and size in step with a stored window
 * config. Init must run first: it resolves the native handle and AppWindow, then AfterInit creates
 * one of two Win32 wrapper classes, applies custom styling and theme, and loads the saved position
 * for the main window. SetAppWindow then attaches the owner and subscribes every event handler. It
 * also schedules mouse setup on the UI thread after a short delay. _AppWindowConfig is created
 * once and reused when loading, on move or resize, and when saving at close.
 */
using System;
using System.Linq;
using Microsoft.UI.Xaml;
using WinRT;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Controls.Hosting;
using Microsoft.Maui.Controls.Compatibility.Hosting;
using Microsoft.Maui.Hosting;
using Microsoft.UI;
using System.Threading.Tasks;
using System.Threading;
using RT = WinRT.Interop;
using TALSALIA;
using UIC.LifeCycle;
using PriroRel.WinUI3Windows.PlatformDependedCode;
using UIC.AppWindows;
using UIC.Actions;
using CPC.PlatformDepended;
using TALSALIA.PEWrapper;
using UIC;
using UIC.OptionsElements;
using UIC.PlatformDepended;
using UIC.HelperTypes;


namespace PriroRel.WinUI3Windows
{
	class MyMauiWinUI3WindowHandler : AppWindowConfig.IOwner,  IAppWindowHandler 
	{
		public nint WinUI3WindowHandle;
		private Win32WindowMDI _Win32Window;
		public Microsoft.UI.Windowing.AppWindow WinUI3AppWindow { get; private set; }
		private bool _bIsMain;
		/// <summary>
		/// Only ever set to true, by W_Closed for a Main-class owner; nothing here resets it.
		/// </summary>
		public static bool InClosingProcess = false;
		
		internal AppWindowConfig _AppWindowConfig; 
		public Microsoft.UI.Xaml.Window WinUI3Window { get; private set; }
		public WinUI3VlcOwerWindow _WinUI3VlcOwerWindow;
		public PriroRel.FtvAppWindows.AppWindowForms OwnerAppWindow;

		public nint VideoParentWindowHandle
		{
			get
			{
				// _Win32Window is assigned in AfterInit, so this is only usable after Init has
				// run.
				return _Win32Window.GetVideoParentWindowHandle();
			}
		}

		public Win32WindowMDI Win32Window
		{
			get
			{
				return _Win32Window;
			}
		}

        private MyNavigationPage _MyNavigationPage = null;
        public MyNavigationPage MyNavigationPage
        {
            get
            {
                return _MyNavigationPage;
            }
            set
            {
                _MyNavigationPage = value;
            }
        }

		/// <summary>
		/// The constructor points both statics at the most recently constructed handler.
		/// </summary>
		internal static MyMauiWinUI3WindowHandler g_LastCreatedWinUI3WindowManager = null;
		internal static MyMauiWinUI3WindowHandler g_LastCreatedWinUI3ForFileDialogsWindowManager = null;

		public MyMauiWinUI3WindowHandler(bool isMain)
		{
			_bIsMain = isMain;
			g_LastCreatedWinUI3WindowManager = this;
			g_LastCreatedWinUI3ForFileDialogsWindowManager = this;
		}

		public void Init(Microsoft.UI.Xaml.Window wnd)
		{
			WinUI3Window = wnd;
			// The AppWindow can only be reached through a WindowId, so the HWND is resolved first
			// and then converted.
			WinUI3WindowHandle = WinRT.Interop.WindowNative.GetWindowHandle(WinUI3Window);

			Microsoft.UI.WindowId wndId = Microsoft.UI.Win32Interop.GetWindowIdFromWindow(WinUI3WindowHandle);
			WinUI3AppWindow = Microsoft.UI.Windowing.AppWindow.GetFromWindowId(wndId);

			if (_bIsMain)
			{
				// Only the main window gets this owner window, and MsWindow_SizeChanged forwards
				// sizes only when it exists.
				_WinUI3VlcOwerWindow = new WinUI3VlcOwerWindow(this);
			}

			AfterInit();
		}

		/// <summary>
		/// These can only be lowered, by Math.Min when a non-main config loads; a config minimum of
		/// 400x350 gives 400x300.
		/// </summary>
		public int MinWindowWidthPxl = 450;
		public int MinWindowHeightPxl = 300;
		public EventHandler OnAfterInit;

		private void AfterInit()
		{
			if (_bIsMain)
			{
				_Win32Window = new Win32WindowMain(this);
			}
			else
			{
				_Win32Window = new Win32WindowMDI(this);
			}

			CustomWindowMAUI.Apply(this);

			FtvPlatformDepended.PlatformUI.OnApplyTheme();

			if (_bIsMain)
			{
				// For the main window the config is loaded here; the later call from SetAppWindow
				// then finds the config already created and a Main-class owner, so it does
				// nothing.
				CreateAppWindowConfigAndLoadPosition(false);
			}

			// Raised last, so subscribers see the Win32 wrapper, styling and theme already in
			// place.
			if(OnAfterInit != null)
			{
				OnAfterInit(this, EventArgs.Empty);
			}
		}

		/// <summary>
		/// Any activation state other than Deactivated makes the owner the active window and
		/// re-runs view initialisation with the "active" flag.
		/// </summary>
		private void W_Activated(object sender, WindowActivatedEventArgs args)
		{
			if (OwnerAppWindow != null && args.WindowActivationState != WindowActivationState.Deactivated)
			{
				AppWindowsManager._m.ActiveWindow(OwnerAppWindow);
				CustomWindowWinUI3 t = new CustomWindowWinUI3();
				t.FirstInitWinUI3Views(this.WinUI3Window.Content, "active", true);
			}
		}

		public void SetAppWindow(PriroRel.FtvAppWindows.AppWindowForms wnd)
		{
			OwnerAppWindow = wnd;

			OwnerAppWindow.PlatformDependedWindowApi.IAppMainWindow_SetTopmost(TopMostOptions.bTopmost);
			OwnerAppWindow.PlatformDependedWindowApi.IAppMainWindow_SetAppCaption(null, null);
			OwnerAppWindow.OsWindowApi.SetNativeWindowManager(this);

			OwnerAppWindow.DisplayState.UpdateScreenSize();

			// For a non-main window this creates the config and positions the window; a
			// non-Main-class owner repositions even if the config already exists.
			CreateAppWindowConfigAndLoadPosition(false);

			// Created before the key handlers are attached, because both key handlers call _Events
			// without a null check.
			_Events = new PriroRel.UWP.Code.UwpCommonWindowEvents(wnd);

			WinUI3Window.Content.PreviewKeyDown += Content_PreviewKeyDown;
			WinUI3Window.Content.PreviewKeyUp += Content_PreviewKeyUp;
			WinUI3Window.Content.PointerPressed += Content_PointerPressed;
			WinUI3Window.Content.PointerReleased += Content_PointerRelease;
			WinUI3Window.Activated += W_Activated;
			WinUI3Window.Closed += W_Closed;
			WinUI3Window.Content.AllowDrop = true;

			WinUI3AppWindow.Changed += MauiWindow_Changed;
			WinUI3Window.SizeChanged += MsWindow_SizeChanged;
			
			// A second Activated handler; both run on every activation.
			WinUI3Window.Activated += WinUI3Window_Activated;
			
			WinUI3DropFilesManager.RegisterDrop(WinUI3Window.Content);

			// Only the Main-class window listens for forwarded command lines, and W_Closed stops
			// the pipe for that same class.
			if (OwnerAppWindow.WindowClassID == UIC.AppWindows.EAppWindowClassIDs.Main)
			{
				CommonWin32.PipeCommandLine.ReceiveCommand += OnReceiveCommandLine;
			}
			AppWindowsManager.RaiseInitWindowBase(OwnerAppWindow, this);
			AppWindowsManager.RaiseInitWindowTopMenu(OwnerAppWindow, this);

			// The delay runs on a thread-pool thread, and the mouse setup is then queued to the UI
			// thread, so it runs after SetAppWindow has returned.
			System.Threading.Tasks.Task.Run(() =>
			{
				Thread.Sleep(100);
				Sync.UIRunAsync(() =>
				{
					InitAfterCreateWindow();
				});
			});
		}

		private void WinUI3Window_Activated(object sender, WindowActivatedEventArgs args)
		{
			// Any exception from the border-style update is swallowed so activation is not
			// interrupted.
			try
			{
				if (args.WindowActivationState != WindowActivationState.Deactivated)
				{
					
					_Win32Window.SetBroderStyle();
				}
			}
			catch
			{

			}
		}

		private void OnReceiveCommandLine(string[] args)
		{
			// The pipe event is marshalled to the UI thread; null or empty args only bring the
			// main window to the foreground.
			Sync.UIRunAsync(() =>
			{
				if (args == null || args.Length == 0)
				{
                    AppWindowsManager.MainWindow.PlatformDependedWindowApi.IAppMainWindow_ForegroundMainWindow();
					return;
				}
				ActionsManager._m.ExecuteCommandLine(new DialogOwner(), args, true);
			});
		}

		public void InitAfterCreateWindow()
		{
			((WinUI3Mouse)OwnerAppWindow.PlatformDependedMouseApi).Init(WinUI3Window.Content);
		}

		public void CreateAppWindowConfigAndLoadPosition(bool force = false)
		{
			// The config is created on the first call only and reused afterwards.
			var createPositionConfig = _AppWindowConfig == null;
			var IsMain = (OwnerAppWindow == AppWindowsManager.MainWindow);

			if (createPositionConfig)
			{
				_AppWindowConfig = IsMain ? new MainAppWindowConfig(OwnerAppWindow, this) : new AppWindowConfig(OwnerAppWindow, this);
			}

			// A null owner counts as not Main, so repositioning still happens.
			bool WindowClassNotMain = OwnerAppWindow == null || OwnerAppWindow.WindowClassID != UIC.AppWindows.EAppWindowClassIDs.Main;

			if (createPositionConfig || WindowClassNotMain)
			{
				// The primary display's work area is used as the screen area for loading and for
				// fullscreen bounds.
				Windows.Graphics.RectInt32 rc = Microsoft.UI.Windowing.DisplayArea.Primary.WorkArea;
				UICRectInt screenArea = new UICRectInt(rc.X, rc.Y, rc.Width, rc.Height);

				EAppMainWindowFullScreenMode currentState = _AppWindowConfig.GetCurrentState();
				EAppMainWindowFullScreenMode state;

				UICSizeInt minSize;

				UICRectInt preferendRect = new UICRectInt();
				// The current window's bounds are passed to LoadPxl as a preferred rectangle;
				// without one an empty rectangle is passed.
				if (AppWindowsManager.CurrentWindow is PriroRel.FtvAppWindows.AppWindowForms appWnd)
				{
					preferendRect = appWnd.OsWindowApi.GetPositionAndSize();
				}

				// When LoadPxl returns false the window is left where it is.
				if (_AppWindowConfig.LoadPxl(screenArea, out state, out minSize, preferendRect))
				{
					if (!IsMain)
					{
						MinWindowWidthPxl = Math.Min(MinWindowWidthPxl, minSize.Width);
						MinWindowHeightPxl = Math.Min(MinWindowHeightPxl, minSize.Height);
					}	
					UICRectInt pos = _AppWindowConfig.GetCurrentWindowBoundsPxl();

					if (UILog.IsLogEnabled)
					{
						UILog.Log($"CreateAppWindowConfigAndLoadPosition {pos.Width}x{pos.Height} -{state}");
					}
					// Fullscreen replaces the stored bounds with the whole work area.
					if (_AppWindowConfig.GetCurrentState() == EAppMainWindowFullScreenMode.Fullscreen) pos = screenArea;
					if (WinUI3AppWindow != null)
					{
						WinUI3AppWindow.MoveAndResize(new Windows.Graphics.RectInt32(pos.Left, pos.Top, pos.Width, pos.Height));
					}
					// The mode is only switched when the loaded state differs from the current one
					// and is not Normal; a change back to Normal is not applied here.
					if (state != currentState)
					{
						if (state != EAppMainWindowFullScreenMode.Normal)
						{
							Sync.UIRunAsync(() =>
							{
								WinUI3AppMainWindow.staticSetFullscreenMode(this, state);
							});
						}
					}

				}
			}
		}

		private void Content_PointerPressed(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
		{
			if (OwnerAppWindow != null) OwnerAppWindow.IUIMainApi_AnyEventForNotSleep();
		}

		private void Content_PointerRelease(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
		{
			if (OwnerAppWindow != null)
			{
				WinUI3Mouse mouse = OwnerAppWindow.PlatformDependedMouseApi as WinUI3Mouse;

				// The as-cast makes this a no-op when the mouse API is not a WinUI3Mouse.
				mouse?.FirstPressForMoveWindow(false);
			}
		}

		private void Content_PreviewKeyUp(object sender, Microsoft.UI.Xaml.Input.KeyRoutedEventArgs e)
		{
			// Handled is set only when ProcessKey consumes the key, so other keys keep routing.
			if (_Events.ProcessKey(e.OriginalKey, e.KeyStatus, false))
			{
				e.Handled = true;
			}
		}

		private void Content_PreviewKeyDown(object sender, Microsoft.UI.Xaml.Input.KeyRoutedEventArgs e)
		{
			if (_Events.ProcessKey(e.OriginalKey, e.KeyStatus, true))
			{
				e.Handled = true;
			}
		}


		PriroRel.UWP.Code.UwpCommonWindowEvents _Events;


		/// <summary>
		/// Bounds are recorded only in the Restored state, so maximised or minimised bounds never
		/// overwrite the stored normal position.
		/// </summary>
		private void MauiWindow_Changed(Microsoft.UI.Windowing.AppWindow sender, Microsoft.UI.Windowing.AppWindowChangedEventArgs args)
		{
			if (args.DidPositionChange || args.DidSizeChange)
			{
				if (_AppWindowConfig != null)
				{
					if (WinUI3AppWindow.Presenter is Microsoft.UI.Windowing.OverlappedPresenter pres)
					{
						if (pres.State == Microsoft.UI.Windowing.OverlappedPresenterState.Restored)
						{
							_AppWindowConfig.OnResizeOrMovePxl(new UIC.UICRectInt(WinUI3AppWindow.Position.X, WinUI3AppWindow.Position.Y, WinUI3AppWindow.Size.Width, WinUI3AppWindow.Size.Height));
						}
					}
				}
			}
		}

		private void SaveWindowPositionOnClosing()
		{
			_AppWindowConfig.Save();
		}

		/// <summary>
		/// Closing started from the app side saves through the same path as W_Closed.
		/// </summary>
		public void OnCloseFromUic()
		{
			SaveWindowPositionOnClosing();
		}

		private void W_Closed(object sender, WindowEventArgs args)
		{	
			// For the main window this is set before saving and shutdown so other code can tell the app is closing.
			// The pipe is stopped first so no command line arrives during teardown.
			if (OwnerAppWindow != null && OwnerAppWindow.WindowClassID == UIC.AppWindows.EAppWindowClassIDs.Main)
			{
				// The flag is set and the pipe stopped before saving, so no command line is
				// handled during teardown.
				InClosingProcess = true;
				CommonWin32.PipeCommandLine.Done();
			}
			SaveWindowPositionOnClosing();

			if (OwnerAppWindow != null && OwnerAppWindow.WindowClassID == UIC.AppWindows.EAppWindowClassIDs.Main)
			{
				var MainOperation = MainLifeCycle._m;
				// When bForceTotalExit is set the closing notification is skipped.
				if (MainOperation.bForceTotalExit == false)
				{
					TALSALIA.PlatformDepended.Application.RaiseClosingApp();
				}
			}
			else
			{
				// Every owner that is not Main-class, including a null one, is handed to the
				// manager as a closed child window.
				AppWindowsManager._m.AfterCloseChildAppWindow(OwnerAppWindow);
			}
		}

		private void MsWindow_SizeChanged(object sender, WindowSizeChangedEventArgs e)
		{
			if (_WinUI3VlcOwerWindow != null)
			{
				_WinUI3VlcOwerWindow.OnSize(e.Size.Width, e.Size.Height);
			}
		}


		public bool AppWindowConfig_MonitorsCheckPxl(UIC.UICRectInt rect)
		{
			return Monitors.CheckPxl(rect);
		}


		/// <summary>
		/// The delta is window size minus the video frame in pixels, so the result equals the frame
		/// in pixels: at a scale of 1, a 1000x700 window with an 800x450 frame gives a delta of
		/// 200x250 and returns 800x450. Without an owner it returns 0x0.
		/// </summary>
		public UIC.UICSizeInt GetAppWindowSizePx()
		{
			if (OwnerAppWindow != null)
			{
				Windows.Graphics.SizeInt32 currSizePx = WinUI3AppWindow.Size;
				var frame = ((PriroRel.MainForm.PanelsLayoutManagerForms)OwnerAppWindow.PanelsLayout).VideoPanelsLayout.ViewVideoPanelForWindowDeltaSize();

				int deltaWidthPx = currSizePx.Width - OwnerAppWindow.DisplayState.DipToPixels(frame.Width);
				int deltaHeightPx = currSizePx.Height - OwnerAppWindow.DisplayState.DipToPixels(frame.Height);


				return new UIC.UICSizeInt(currSizePx.Width - deltaWidthPx, currSizePx.Height - deltaHeightPx);
			}
			return new UIC.UICSizeInt(0, 0);
		}


		/// <summary>
		/// Keeps the window position and adds the current chrome delta to the requested video size:
		/// with a 1000x700 window and an 800x450 frame, a request of 1280x720 gives 1480x970. It
		/// does nothing in fullscreen or without an owner.
		/// </summary>
		public void SetAppWindowSizePx(int videoWidth, int videoHeight)
		{
			if (UILog.IsLogEnabled)
			{
				UILog.Log("SetAppWindowSize " + videoWidth + "x" + videoHeight);
			}

			EAppMainWindowFullScreenMode state = _AppWindowConfig.GetCurrentState();
			if (state != EAppMainWindowFullScreenMode.Fullscreen)
			{
				if (OwnerAppWindow != null)
				{
					Windows.Graphics.SizeInt32 currSizePx = WinUI3AppWindow.Size;
					var frame = ((PriroRel.MainForm.PanelsLayoutManagerForms)OwnerAppWindow.PanelsLayout).VideoPanelsLayout.ViewVideoPanelForWindowDeltaSize();

					int deltaWidthPx = currSizePx.Width - OwnerAppWindow.DisplayState.DipToPixels(frame.Width);
					int deltaHeightPx = currSizePx.Height - OwnerAppWindow.DisplayState.DipToPixels(frame.Height);

					if (UILog.IsLogEnabled)
					{
						UILog.Log($"SetAppWindowSize params {frame.X}x{frame.Y} delta {deltaWidthPx}x{deltaHeightPx}");
					}

					Windows.Graphics.RectInt32 newSize = new Windows.Graphics.RectInt32(WinUI3AppWindow.Position.X, WinUI3AppWindow.Position.Y, videoWidth + deltaWidthPx, videoHeight + deltaHeightPx);

					WinUI3AppWindow.MoveAndResize(newSize);
				}
			}
		}
	}
}
