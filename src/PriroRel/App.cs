using UIC.AppWindows;

namespace PriroRel
{
    /// <summary>
    /// The MAUI application: creates the life cycle and the window manager, and opens the main
    /// window with the splash page, which runs the loading.
    /// </summary>
    public class App : Microsoft.Maui.Controls.Application
    {
        public App()
        {
            if (UIC.LifeCycle.MainLifeCycle._m == null)
            {
                UIC.LifeCycle.MainLifeCycle._m = new PriroRel.MainLifeCycle.MainLifeCycleForms();
            }
            AppWindowsManager._m = new FtvAppWindows.AppWindowsManagerForms();
            UIC.UIElementModels.UIElementModelsViewCreator.Factory = new UIElements.ProgTVUIElementsFactory();
            new UIC.CpcOwnerInUIC(!UIC.PlatformDepended.IFrameworkFunctions.bIsDEBUGVersion);
        }

        protected override Window CreateWindow(IActivationState activationState)
        {
            return new Window(new SplashPage());
        }
    }
}
