/*
 * Reads the registration state at startup and decides whether the splash screen adds a delay. It
 * drives the splash loader created when the object is built. First_PrePreInit must run first,
 * because it sets the start time, RegState, TrialDays and PoweredText. StartLoader and
 * DoRegBannerClick read those values later. StartLoader works out bNeedDelay from the registration
 * state and the customization flags, then passes it to the loader. SkipDelay and the banner click
 * both end any delay that is still running.
 */
using Tools;
using UIC;
using static UIC.LifeCycle.AppLoading;

namespace PriroRel
{
    public class LoadingManager
    {
        public TALSALIA.PlatformDepended.IAppBilling.ERegState RegState
        {
            get; private set;
        }
        public int TrialDays;

        public bool bNeedDelay
        {
            get; private set;
        }

        DateTime _DebugStart;

        public string PoweredText {get; private set; }

        public void First_PrePreInit()
        {
            _DebugStart = DateTime.UtcNow;
            // The three loader init steps run in this order, and the registration state is read
            // only after them.
            _Loader.PrePreInit();
            _Loader.PreInitializationInitGuiValues();
            _Loader.Preinit();

            RegState = _Loader.GetRegState(out TrialDays);
            // When the customization hides the pro-version banner, the real state is replaced with
            // NoProVersion. The splash page then builds its banner from that state.
            if (TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.HideSplashProVersionBanner))
            {
                RegState = TALSALIA.PlatformDepended.IAppBilling.ERegState.NoProVersion;
            }
            // PoweredText is set only when the original app name does not contain the checked
            // substring and the customization does not hide the flag. Otherwise it stays null.
            if ((TALSALIA.Customization.Manager.OrigenalAppName.IndexOf("ProgTV") < 0) &&
                (!TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.Splash_BasedOnProgTV)))
            {
                PoweredText = "Powered by ProgTV. More information on www.tv-app-info.example";
            }
        }

        public void AfterInitUI()
        {
            StartupLog.stWriteLine("-debug 4 " + (DateTime.UtcNow - _DebugStart).ToString());
            if (global::Tools.Log.bEnabledLogs)
            {
                StartupLog.stWriteLine("Splash init time " + (DateTime.UtcNow - _DebugStart).ToString());
            }
        }

        public void StartLoader(IOwner owner)
        {
            // Registered, unknown-before-registered, free-region and plus states skip the delay,
            // and so does a customization that hides splash ads. Later checks override this in
            // order, and the last one wins. A debug build or a non-empty PoweredText forces the
            // delay, and a hidden SplashDelay flag removes it again. For example, Freeware in a
            // release build with no flags and no PoweredText gives bNeedDelay = true.
            bool NotNeedReg = TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.SplashAds)
                || (RegState == TALSALIA.PlatformDepended.IAppBilling.ERegState.ProVersionRegistredOrUnknow) ||
                (RegState == TALSALIA.PlatformDepended.IAppBilling.ERegState.ProVersionRegistred)
                || (RegState == TALSALIA.PlatformDepended.IAppBilling.ERegState.UnknownBefore_ProVersionRegistredOrUnknow) || (RegState == TALSALIA.PlatformDepended.IAppBilling.ERegState.FreeRegion)
                || (RegState == TALSALIA.PlatformDepended.IAppBilling.ERegState.ProgTVPlus);

            if (UIC.PlatformDepended.IFrameworkFunctions.bIsDEBUGVersion)
            {
                NotNeedReg = false;
            }
            if (!string.IsNullOrEmpty(PoweredText))
            {
                NotNeedReg = false;
            }
            if (TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.SplashDelay))
            {
                NotNeedReg = true;
            }
            bNeedDelay = !NotNeedReg;

            _Loader.SetOwner(owner);
            _Loader.OnStart(bNeedDelay);
        }

        public void SkipDelay()
        {
            _Loader.SkipDelay();
        }

        //forms
        PriroRel.MainLifeCycle.FormsLoading _Loader = PriroRel.MainLifeCycle.FormsLoading.Create();
        
        public void DoRegBannerClick()
        {
            // For these four states the click opens the upgrade URL when the loader gives one.
            // Otherwise, and for every other state, it asks for registration after startup. In
            // each case the delay is then skipped.
            if ((RegState == TALSALIA.PlatformDepended.IAppBilling.ERegState.TestVersion) ||
                (RegState == TALSALIA.PlatformDepended.IAppBilling.ERegState.ProgTVPlus) || 
                (RegState == TALSALIA.PlatformDepended.IAppBilling.ERegState.Freeware) ||
                 (RegState == TALSALIA.PlatformDepended.IAppBilling.ERegState.FreeRegion))
            {
                //goto upgrade. Can be spec site
                string url = _Loader.GetProVersionUrl();
                if (!string.IsNullOrEmpty(url))
                {
                    TALSALIA.PlatformDepended.SystemFunctions.OpenURL(url);
                }
                else
                {
                    UIC.Options.g_NeedRegistrationAfterStart = true;
                }
            }
            else
            {
                UIC.Options.g_NeedRegistrationAfterStart = true;
            }
            SkipDelay();
        }
    }
}
