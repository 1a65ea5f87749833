/*
 * Hosts an app window inside a MAUI ContentPage and turns page size changes into window resize or
 * rotation calls. CreateAppWindow must run before FirstInit or OnSizeAllocated can reach the
 * window, because both use MyAppWindow. The main-window subclass does this itself in FirstInit and
 * also handles the extra work on rotation. A size pass counts as a rotation only when a known
 * orientation flips, and a rotation skips OnResize in favour of OnOrientationChanged.
 */
using Microsoft.Maui.Devices;
using Microsoft.Maui.Controls.PlatformConfiguration.iOSSpecific;


using UIC.AppWindows;


namespace PriroRel.FtvAppWindows
{
    //базовая страница приложения производная от ContentPage в которую помещён оконный интерфейс приложения
    public class AppWindowContentPage : Microsoft.Maui.Controls.ContentPage
    {
        public AppWindowForms MyAppWindow;

        /// <summary>
        /// A width of -1 marks that no size has been allocated yet. OnSizeAllocated uses it to spot
        /// the first pass.
        /// </summary>
        private double _width = -1, _height = -1;
        // 1 - portret, 0 - landscape, -1 - не известно

        private int _bIsPortretInLastTime = -1;

        private object sizeLock = 1;
        //-------------
        public AppWindowContentPage()
        {
            BackgroundColor = ProgSharedRes.MyColors.AppBackgroundColor;


            // The home indicator is set to auto-hide only on iOS with a major version above 11.
            if (Microsoft.Maui.Controls.Device.RuntimePlatform == Microsoft.Maui.Controls.Device.iOS && DeviceInfo.Version.Major > 11)
            {
                On<Microsoft.Maui.Controls.PlatformConfiguration.iOS>().SetPrefersHomeIndicatorAutoHidden(true);
            }
        }
        //---------------------
        public virtual void FirstInit(UIC.AppWindows.IAppWindowHandler windowHandler)
        {
            MyAppWindow.PlatformDependedWindowApi.IAppMainWindow_SetTopmost(UIC.OptionsElements.TopMostOptions.bTopmost);
        }
        //---------------------
        public void CreateAppWindow(UIC.AppWindows.IAppWindowHandler windowHandler, UIC.AppWindows.MultiAppWindow.EWCID id)
        {
            MyAppWindow = AppWindowForms.AppWindowFormsFactory.CreateAppWindow(windowHandler, id, this);
            if (id == MultiAppWindow.EWCID.Main)
            {
                // Only the Main window id is registered as the manager's main window.
                AppWindowsManager.MainWindow = MyAppWindow;
            }


            // The page shows the window's root layout as its content.
            Content = MyAppWindow.Content;
        }

        //---------------------
        protected override void OnSizeAllocated(double width, double height)
        {
            lock (sizeLock)
            {

                bool wasFirst = _width < 0;
                double oldWidth = _width;
                // Exact equality of both dimensions means the same size was allocated again.
                bool stepResize = (object.Equals(_width, width) && object.Equals(_height, height));

                // Width equal to height counts as landscape (0). When orientation cannot change,
                // the value stays 0, so no rotation is ever detected.
                int newIsPortretInLastTime = (TALSALIA.Customization.GlobalUI.bImpossibleChangeOrientation || !(width < height)) ? 0 : 1;
                // A flip is only detected once a previous orientation is known. For example,
                // 800x600 (0) followed by 600x800 (1) is a change.
                bool orientationChanged = _bIsPortretInLastTime >= 0 && !(_bIsPortretInLastTime == newIsPortretInLastTime);
                _width = width;
                _height = height;
                _bIsPortretInLastTime = newIsPortretInLastTime;

                // A plain resize excludes the first pass, a repeated size and a rotation.
                if (!stepResize && !wasFirst && !orientationChanged && MyAppWindow != null)
                {
                    MyAppWindow.OnResize(width, height);
                }
                base.OnSizeAllocated(width, height);
                if (!wasFirst && orientationChanged && !stepResize && MyAppWindow != null)
                {
                    OnOrientationChanged(width, height);
                }
                else
                {
                    // The first pass, repeated sizes and plain resizes all refresh the measured
                    // screen size here.
                    if (MyAppWindow != null)
                    {
                        MyAppWindow.DisplayState.UpdateScreenSize();
                    }
                }
            }
        }
        protected virtual void OnOrientationChanged(double width, double height)
        {
            MyAppWindow.AfterRotate(width, height);
        }
    }
    public class AppMainWindowContentPage : AppWindowContentPage
    {
        protected override void OnOrientationChanged(double width, double height)
        {
            // Display state is re-initialised before the window runs its own rotation handling.
            // Multi-channel playback and popups are told afterwards.
            PriroRel.Code.FTVDisplayState.Init2();
            MyAppWindow.DisplayState.OnCreate();

            base.OnOrientationChanged(width, height);
            UIC.MultiChannel.ProgTVMultiChannelManager._m.OnRotate();
            PriroRel.PopupDialogs.PopupDialogsManager.OnRotate();
        }
        //---------------------
        public override void FirstInit(UIC.AppWindows.IAppWindowHandler windowHandler)
        {
            // The life-cycle create step and safe-area setup come before the window is built.
            UIC.LifeCycle.MainLifeCycle._m.OnCreate(true);
            UIC.PlatformDepended.API.DisplayPlatformApi.SetupSafeAreaAndOtherOSParams();
            CreateAppWindow(windowHandler, MultiAppWindow.EWCID.Main);
            UIC.AppWindows.AppWindowsManager._m.ApplySkinAndTheme();



            // The base call sets topmost through MyAppWindow, so it must stay after
            // CreateAppWindow.
            base.FirstInit(windowHandler);


            // Start and resume are signalled only once the window exists and is skinned.
            UIC.LifeCycle.MainLifeCycle._m.OnStart();
            UIC.LifeCycle.MainLifeCycle._m.OnResume();

            UIC.PlatformDepended.API.Menus.OnMainFormInit();
        }
    }
}
