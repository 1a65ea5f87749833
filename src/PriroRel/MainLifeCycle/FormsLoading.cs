namespace PriroRel.MainLifeCycle
{
    /// <summary>
    /// The splash page's loader. The platform head sets Create to its own loader, which gives the
    /// main window's handler and may add its own steps.
    /// </summary>
    public class FormsLoading : UIC.LifeCycle.AppLoading
    {
        public static Func<FormsLoading> Create = () => new FormsLoading();

        /// <summary>
        /// The native window behind the main page, given by the platform.
        /// </summary>
        public UIC.AppWindows.IAppWindowHandler MainWindowHandler;

        public void PrePreInit()
        {
            PrePrePreInit_InitFileSystem();
            UIC.Helpers.AppVersion.Init(typeof(FormsLoading).Assembly);
            PrePreInit(UIC.PlatformDepended.API.AppResources.GetAppInfo());
        }

        /// <summary>
        /// The splash page is built right after this, so the display format, options and font sizes must be ready.
        /// </summary>
        public void PreInitializationInitGuiValues()
        {
            UIC.PlatformDepended.API.DisplayPlatformApi.UpdateDisplayFormat(ref UIC.DisplayState.DisplayFormat2);
            UIC.Helpers.ShortFunctions.LoadAllSettings(false);
            UIC.PlatformDepended.API.DisplayPlatformApi.UpdateFontSize();
        }

        public TALSALIA.PlatformDepended.IAppBilling.ERegState GetRegState(out int trialDays)
        {
            trialDays = 0;
            return TALSALIA.PlatformDepended.AppBilling.GetRegState(ref trialDays);
        }

        protected override void StartMainActivity()
        {
            var page = new FtvAppWindows.AppMainWindowContentPage();
            Microsoft.Maui.Controls.Application.Current.Windows[0].Page = page;
            page.FirstInit(MainWindowHandler);
        }
    }
}
