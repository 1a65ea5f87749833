// Part of the stand-in for the MAUI platform on Linux: the platform registries that the Windows
// head fills in WinUI3PlatformDependedCodeManager.PreInit. Portable classes of the program are
// reused; only what is tied to a window system or a speaker is written here, plainly.
using TALSALIA;
using UIC.PlatformDepended;

namespace Host
{
    static class HostPlatform
    {
        public const int Width = 1280, Height = 720;

        public static void PreInit(HostUiLoop loop)
        {
            PlatformDepended.Sync = loop;
            PlatformDepended.DefaultPlaybackSettings = new PlatformDepended.DefImplementation.DefaultPlaybackSettings(
                BaseTypes.EPlayerWay.LibVLC, BaseTypes.EPlayerWay.LibVLC, BaseTypes.EPlayerWay.LibVLC, false);
            TALSALIA.Customization.CpcEnginesCustomManager.Current = new HostEnginesCustom();
            PlatformDepended.Application = new HostApplicationFunctions(loop);
            PlatformDepended.SystemFunctions = new HostSystemFunctions();
            PlatformDepended.Dialogs = new PriroRel.PlatformDependedCode.FtvCPCDialogs();
            PlatformDepended.PlatformDeviceInfo = new Win32PlatformDependedCode.Win32PlatformDeviceInfo();
            PlatformDepended.FileSystem = new ProgDVBPlatformDependedCode.Win32FileSystem();
            PlatformDepended.AudioPlatformApi = new ProgDVBPlatformDependedCode.Win32AudioPlatformApi();
            PlatformDepended.EnginesCreator = new ProgDVBPlatformDependedCode.Win32PlaybackEnginesCreator();
            API.DisplayPlatformApi = new HostDisplayPlatformApi();
            API.AppResources = new ProgDVBPlatformDependedCode.Win32AppResources();
            API.UiSounds = new HostUiSounds();
            API.LibVlc = new CommonAllPlayers.LibVlcPlayer.LibVlcPlatformDepended();
            API.PlatformDialogs = new PriroRel.PlatformDependedCode.FtvEssentialsPlatformDialogs();
            HostFilePicker.Install();
            API.Clipboard = new PriroRel.PlatformDependedCode.FtvEssentialsClipboardPlatformDepended();
            API.Menus = new PriroRel.PlatformDependedCode.MyMenuPopupImplementation();
            API.AudioVisualizationFactory = new PriroRel.AudioVisualizationItems.AudioVisualizationFactory();
            PlatformDepended.AppBilling = new UIC.PD.WinLicense.WinLicenseAppBilling();
            PriroRel.FtvPlatformDepended.PlatformUI = new PriroRel.FtvPlatformDepended.IPlatformUI();
            TALSALIA.Engines.ProgEngine.EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi =
                new TALSALIA.Engines.ProgEngine.EnginePlatformApiCPCImp(new HostEngineAPI());
            EngineWrapper.ProgEngine.DirectEngineApiBackApi.Owner = new TALSALIA.Engines.ProgEngine.DirectEngineApiBackApiOwner();
            PriroRel.FtvAppWindows.AppWindowForms.OsWindowApiCreator = (handler, wnd, cp) => new HostOsWindowApi();
            UIC.AppWindows.AppWindowsManager.InitWindowBase += (wnd, handler) => wnd.PlatformDependedWindowApi = new HostAppMainWindow();
            PriroRel.MainLifeCycle.FormsLoading.Create = () => new HostLoading();
        }
    }

    /// <summary>
    /// Streams play with LibVLC here (the native engine's stand-in plays nothing), so LibVLC is the
    /// default playback engine; the native engine stays possible for its devices and scans.
    /// </summary>
    class HostEnginesCustom : TALSALIA.Customization.CpcEnginesBaseCustom
    {
        public override TALSALIA.Engines.Settings.EnginesSettings.EEngine GetDefault_Engine() => TALSALIA.Engines.Settings.EnginesSettings.EEngine.LibVLC;
    }

    class HostApplicationFunctions : PlatformDepended.IApplicationFunctions
    {
        readonly HostUiLoop _Loop;
        public HostApplicationFunctions(HostUiLoop loop) { _Loop = loop; }

        public void FinalTerminateApp() => _Loop.Stop();
        public void RestartApp() => _Loop.Stop();
        public void RaiseClosingApp() => UIC.LifeCycle.MainLifeCycle._m.DoCloseApplication();
        public void ClearConfigAndRestartProgDVB() => _Loop.Stop();
        public void ScreenShot(string fname = null) => Console.WriteLine(HostScreen.Print());
        public nint GetMainWinHandleForEngineStart() => 0;
        public nint GetMainWinHandleForDialogs() => 0;
        public void OpenMDFolder() { }
    }

    /// <summary>
    /// No power, boot or shell functions here: they are told on the console.
    /// </summary>
    class HostSystemFunctions : PlatformDepended.ISystemFunctions
    {
        public void Sleep() => Console.WriteLine("[system] sleep");
        public void PowerOff(bool IsNeedDialog) => Console.WriteLine("[system] power off");
        public void Hibernate() => Console.WriteLine("[system] hibernate");
        public void TryRunAceStreamEngine() { }
        public bool OpenURL(string s) { Console.WriteLine("[system] open " + s); return true; }
        public void DumpAndroidLogToFile() { }
        public void CreateShortcut() { }
        public bool IsSlowCPU() => false;
        public void ErrorBeep() { }
        public void SetStartApplicationAfterBoot(bool en) { }
    }

    class HostDisplayPlatformApi : PriroRel.PlatformDependedCode.FtvDisplayPlatformApi
    {
        public override void GetScreenSize(UIC.AppWindows.AppWindow ownerAppWindow, out double WidthDip, out double HeightDip, out double density)
        {
            WidthDip = HostPlatform.Width;
            HeightDip = HostPlatform.Height;
            density = 1;
        }

        public override void SetKeepScreenOn(bool enabled) { }

        public override void UpdateDisplayFormat(ref UIC.EDisplayFormat format) => format = UIC.EDisplayFormat.PC;
    }

    class HostUiSounds : IUiSounds
    {
        public override void PlayError() { }
    }

    /// <summary>
    /// Font sizes for Device.GetNamedSize, which has no platform service here.
    /// </summary>
    class HostFontSizes : Microsoft.Maui.Controls.Internals.IFontNamedSizeService
    {
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => size switch
        {
            NamedSize.Micro => 10, NamedSize.Small => 12, NamedSize.Medium => 16, NamedSize.Large => 20,
            NamedSize.Header => 24, NamedSize.Title => 22, NamedSize.Subtitle => 18, NamedSize.Caption => 12,
            _ => 14,
        };
    }

    /// <summary>
    /// The OS window: a fixed size, no handles.
    /// </summary>
    class HostOsWindowApi : PriroRel.PlatformDependedCode.IFtvOsWindowApi
    {
        public event Action<double, double> MySizeChangedEvent;
        public void OnActive() { }
        public void OnClose() { }
        public void AsyncCloseWindow() { }
        public void SetMenuVisible(bool visible) { }
        public void SetNativeWindowManager(UIC.AppWindows.IAppWindowHandler manager) { }
        public IntPtr GetWindowHandle() => IntPtr.Zero;
        public IntPtr GetVideoParentWindowHandle() => IntPtr.Zero;
        public UIC.UICRectInt GetPositionAndSize() => new UIC.UICRectInt(0, 0, HostPlatform.Width, HostPlatform.Height);
    }

    class HostWindowHandler : UIC.AppWindows.IAppWindowHandler
    {
    }

    /// <summary>
    /// The OS side of the main window: keeps the window mode it is given (normal, full screen,
    /// TV window, ...), always on top and minimized, and prints them. As the Windows head's window,
    /// it takes the topmost option when it is made and again on a mode switch, and stores the
    /// topmost it is given in that option; bringing it to the front restores it.
    /// </summary>
    class HostAppMainWindow : UIC.PlatformDepended.IAppMainWindow
    {
        UIC.PlatformDepended.EAppMainWindowFullScreenMode _Mode = UIC.PlatformDepended.EAppMainWindowFullScreenMode.Normal;
        bool _Topmost = UIC.OptionsElements.TopMostOptions.bTopmost, _Minimized;
        public override UIC.PlatformDepended.EAppMainWindowFullScreenMode IAppMainWindow_GetFullscreenMode() => _Mode;
        public override void IAppMainWindow_SetFullscreenMode(UIC.PlatformDepended.EAppMainWindowFullScreenMode state)
        {
            _Mode = state;
            _Topmost = UIC.OptionsElements.TopMostOptions.bTopmost;
            Print();
        }
        public override bool IAppMainWindow_GetTopmost() => _Topmost;
        public override void IAppMainWindow_SetTopmost(bool en)
        {
            _Topmost = en;
            UIC.OptionsElements.TopMostOptions.bTopmost = en;
            Print();
        }
        public override void IAppMainWindow_DoMinimization() { _Minimized = true; Print(); }
        public override void IAppMainWindow_ForegroundMainWindow() { _Minimized = false; Print(); }
        void Print() => Console.WriteLine("window mode: " + _Mode + (_Topmost ? ", topmost" : "") + (_Minimized ? ", minimized" : ""));
    }

    /// <summary>
    /// The loader: the main page gets this host's window and its fixed size.
    /// </summary>
    class HostLoading : PriroRel.MainLifeCycle.FormsLoading
    {
        public HostLoading() { MainWindowHandler = new HostWindowHandler(); }

        protected override void StartMainActivity()
        {
            base.StartMainActivity();
            // as the platform's window handler does once its window exists
            UIC.AppWindows.AppWindowsManager.RaiseInitWindowBase(UIC.AppWindows.AppWindowsManager.MainWindow, MainWindowHandler);
            UIC.AppWindows.AppWindowsManager.RaiseInitWindowTopMenu(UIC.AppWindows.AppWindowsManager.MainWindow, MainWindowHandler);
            var page = (Microsoft.Maui.Controls.Page)Microsoft.Maui.Controls.Application.Current.Windows[0].Page;
            page.Layout(new Rect(0, 0, HostPlatform.Width, HostPlatform.Height));
            HostScreen.Arrange();
            Console.WriteLine(HostScreen.Print());
            HostScreen.Started.Set();
        }
    }
}
