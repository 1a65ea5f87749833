/*
 * Shows the splash page while the app loads: the app name and version, a progress bar, a
 * registration banner, an optional delay notice and a bottom banner. The constructor builds the
 * whole layout. It first calls First_PrePreInit on the LoadingManager, because RegState and
 * PoweredText decide which banners are created. OnAppearing starts the loader, and the step
 * methods then move the bar and can reveal the delay notice. Leaving the page, clicking a banner
 * or pressing Enter on it calls SkipDelay, which ends any remaining delay.
 */
using TALSALIA;
using Microsoft.Maui.Controls;
using PriroRel.MyViews;
using UIC.Helpers;
using static UIC.LifeCycle.AppLoading;

namespace PriroRel
{
    public class SplashPage : ContentPage, IOwner
    {
        LoadingManager _LoadingManager;
        MyProgressBar _progress;
        CaptionLabel caption;
        FocusableCaptionLabel _OtherOSBanner;
        FocusableCaptionLabel _RegStateBanner;
        /// <summary>
        /// Created only in some registration states, so it can stay null; SplashLoading_OnStep
        /// checks for that.
        /// </summary>
        DescriptionLabel? _RegDelayText;
        StackLayout? bottomPanel;
        GradientStackLayout2 main;

        public SplashPage(LoadingManager loader=null)
        {
            // Файл кода для первой страницы
            BackgroundColor = ProgSharedRes.MyColors.AppBackgroundColor;
            Shell.SetNavBarIsVisible(this, false);
            Shell.SetTabBarIsVisible(this, false);
            NavigationPage.SetHasNavigationBar(this, false);

            // This must run before any banner is built, because the banner logic below reads
            // RegState and PoweredText.
            _LoadingManager = loader ?? new LoadingManager();
            _LoadingManager.First_PrePreInit();

            Disappearing += SplashPage_Disappearing;

            _progress = new MyProgressBar() { HeightRequest = UIC.Dimentions.EpgDurationLineHeight };

            caption = new CaptionLabel();
            _OtherOSBanner = new FocusableCaptionLabel() { };
            _RegStateBanner = new FocusableCaptionLabel() { };

            main = new GradientStackLayout2(true, true);
            main.VerticalOptions = LayoutOptions.FillAndExpand;
            main.HorizontalOptions = LayoutOptions.FillAndExpand;

            DescriptionLabel version = new DescriptionLabel();

            {

                var firstStack = new StackLayout() { HorizontalOptions = LayoutOptions.CenterAndExpand, VerticalOptions = LayoutOptions.CenterAndExpand };
                {
                    var stackForNamesOfApp = new StackLayout();
                    firstStack.HorizontalOptions = LayoutOptions.Center;
                    {

                        caption.FontSize = UIC.Dimentions.Font_ExtraLarge;
                        caption.Text = "";
                        caption.HorizontalOptions = LayoutOptions.Center; ;
                        caption.HorizontalTextAlignment = TextAlignment.Center;
                        stackForNamesOfApp.Children.Add(caption);

                        version.HorizontalOptions = LayoutOptions.Center;
                        version.Text = "";
                        stackForNamesOfApp.Children.Add(version);
                    }
                    firstStack.Children.Add(stackForNamesOfApp);
                }
                _progress.Margin = new Microsoft.Maui.Thickness(UIC.Dimentions.LeftRightBorder, UIC.Dimentions.Font_ExtraLarge, UIC.Dimentions.LeftRightBorder, UIC.Dimentions.LeftRightBorder);
                _progress.HorizontalOptions = LayoutOptions.CenterAndExpand;
                _progress.WidthRequest = UIC.Dimentions.TextBoxWidth;
                // Replaces the fixed initial width with one fifth of the page width on each
                // resize: a 1000-unit-wide page gives a 200-unit bar.
                firstStack.SizeChanged += (sender, args) =>
                {
                    _progress.WidthRequest = main.Width / 5;
                };
                firstStack.Children.Add(_progress);
                main.Add(firstStack);

                string?s = TALSALIA.Customization.Manager.Current.GetCustomRegistrationStateOrNull();
                var showRegBanner = !TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.SplashAds);
                // The registration area is added when the state is anything other than
                // unknown-before-registered, or when the customization supplies its own
                // registration text.
                if (_LoadingManager.RegState != TALSALIA.PlatformDepended.IAppBilling.ERegState.UnknownBefore_ProVersionRegistredOrUnknow
                    || !string.IsNullOrEmpty(s))
                {
                    var regStackLayout = new StackLayout();
                    firstStack.Children.Add(regStackLayout);
                    // Customized text is shown as plain text with no click or key handlers. Only
                    // the state-based banner is interactive.
                    if (!string.IsNullOrEmpty(s))
                    {
                        _RegStateBanner.Text = s;
                    }
                    else
                    {
                        _RegStateBanner._FormsMyControlHelper.IsPressEffect = true;
                        _RegStateBanner._FormsMyControlHelper.MyKeyPress += _RegStateBanner_MyKeyPress;

                       
                        _RegStateBanner.Text = GetRegStateBannerText();
                        if ((_LoadingManager.RegState == TALSALIA.PlatformDepended.IAppBilling.ERegState.ProVersionTrialFinished))
                        {
                            _RegStateBanner.FontAttributes = FontAttributes.Bold;
                        }
                        _RegStateBanner._FormsMyControlHelper.Click += _LoadingManager.DoRegBannerClick;
                    }

                    _RegStateBanner.FontSize = UIC.Dimentions.Font_Medium;
                    _RegStateBanner.HorizontalOptions = LayoutOptions.Center; ;
                    _RegStateBanner.Margin = new Microsoft.Maui.Thickness(UIC.Dimentions.LeftRightBorder);
                    _RegStateBanner.HorizontalTextAlignment = TextAlignment.Center;
                    // The banner is styled in both cases but added only when splash ads are not
                    // hidden.
                    if (showRegBanner)
                    {
                        regStackLayout.Children.Add(_RegStateBanner);

                        // The delay notice exists only outside test and unknown states and not on
                        // WinUI3. It starts hidden, and tapping it works like clicking the banner.
                        if ((_LoadingManager.RegState != TALSALIA.PlatformDepended.IAppBilling.ERegState.TestVersion) &&
                            (_LoadingManager.RegState != TALSALIA.PlatformDepended.IAppBilling.ERegState.UnknownBefore_ProVersionRegistredOrUnknow)
                            && (TALSALIA.Customization.GlobalCPC.CpcPlatform != TALSALIA.Customization.ECpcPlatform.Windows_WinUI3))
                        {
                            _RegDelayText = new DescriptionLabel();
                            _RegDelayText.Text = TALSALIA.Loc.g.GetString("Splash_This is an additional delay");
                            _RegDelayText.IsVisible = false;
                            _RegDelayText.HorizontalOptions = LayoutOptions.Center; ;
                            _RegDelayText.Margin = new Microsoft.Maui.Thickness(UIC.Dimentions.LeftRightBorder);
                            _RegDelayText.HorizontalTextAlignment = TextAlignment.Center;
                            _RegDelayText.GestureRecognizers.Add(new TapGestureRecognizer
                            {
                                Command = new Command(_LoadingManager.DoRegBannerClick)
                            });

                            regStackLayout.Children.Add(_RegDelayText);
                        }

                    }
                }

                // The bottom panel exists when there is PoweredText or when splash ads are not
                // hidden. An End alignment with expand pins it to the bottom of the page.
                if (!string.IsNullOrEmpty(_LoadingManager.PoweredText)
                    || (!TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.SplashAds)))
                {
                    bottomPanel = new StackLayout();
                    bottomPanel.VerticalOptions = new LayoutOptions(LayoutAlignment.End, true);
                    main.Add(bottomPanel);

                    // Add OTHER OS banner 
                    _OtherOSBanner._FormsMyControlHelper.MyKeyPress += _OtherOSBanner_MyKeyPress;
                    _OtherOSBanner._FormsMyControlHelper.Click += DoOsBannerClick;
                    _OtherOSBanner.FontSize = UIC.Dimentions.Font_Medium;
                    _OtherOSBanner.HorizontalOptions = LayoutOptions.Center; ;
                    _OtherOSBanner.Margin = new Microsoft.Maui.Thickness(UIC.Dimentions.LeftRightBorder);
                    _OtherOSBanner.HorizontalTextAlignment = TextAlignment.Center;
                    bottomPanel.Children.Add(_OtherOSBanner);
                }
            }

            // The texts below are set after the content is attached, and the fonts set earlier are
            // assigned again at that point.
            this.Content = main.Root2;
            
            main.SetBackgroundType(NativeGradientBackground.EBackgroundType.Main2);
            caption.Text = TALSALIA.Customization.Manager.OrigenalLongAppName;
            version.Text = AppVersion.Get() + TALSALIA.Customization.Manager.Current.GetVersionExtText();
            caption.FontSize = UIC.Dimentions.Font_ExtraLarge;
            version.FontSize = UIC.Dimentions.Font_Medium;
            _OtherOSBanner.FontSize = UIC.Dimentions.Font_Medium;

            string s2 = TALSALIA.Loc.g.GetString("SplashSiteText2") ;

            // PoweredText replaces the localized site text. In a debug build without PoweredText,
            // a fixed warning replaces both.
            if (!string.IsNullOrEmpty(_LoadingManager.PoweredText) )
            {
                s2 = _LoadingManager.PoweredText;
            }

            
            _OtherOSBanner.Text = s2;
            if (UIC.PlatformDepended.IFrameworkFunctions.bIsDEBUGVersion && string.IsNullOrEmpty(_LoadingManager.PoweredText))
            {
                _OtherOSBanner.Text = "THIS IS DEBUG VERSION OF APP!\n Half of function may not working. Please update it";
            }

            _LoadingManager.AfterInitUI();
        }


        public void UpdateBackColors()
        {
            if (main != null)
            {
                main.SetBackgroundType(NativeGradientBackground.EBackgroundType.Main2);
            }
        }

        /// <summary>
        /// Returns an empty string for the registered-or-unknown and plus states and for any state
        /// without a case. The trial text includes TrialDays through the localized format string.
        /// FreeRegion uses a fixed message that is not localized.
        /// </summary>
        private string GetRegStateBannerText()
        {
            switch (_LoadingManager.RegState)
            {
                case TALSALIA.PlatformDepended.IAppBilling.ERegState.ProVersionTrial2:
                    return TALSALIA.Loc.g.GetString("Premium using") + " " + string.Format(TALSALIA.Loc.g.GetString("Registration_Trial"), _LoadingManager.TrialDays);
                case TALSALIA.PlatformDepended.IAppBilling.ERegState.ProVersionTrialFinished:
                    return TALSALIA.Loc.g.GetString("Registration_Unregistered");
                case TALSALIA.PlatformDepended.IAppBilling.ERegState.ProVersionRegistred:
                    return TALSALIA.Loc.g.GetString("Premium using");
                case TALSALIA.PlatformDepended.IAppBilling.ERegState.Freeware:
                    return TALSALIA.Loc.g.GetString("Limited using") + " " + UIC.Loc.GetUpgradeToPro();
                case TALSALIA.PlatformDepended.IAppBilling.ERegState.TestVersion:
                    return (TALSALIA.Loc.g.GetString("Test version"));
                case TALSALIA.PlatformDepended.IAppBilling.ERegState.FreeRegion:
                    return "Я не могу продавать приложение в этом регионе. По этому все функции временно(!) бесплатны.";
                case TALSALIA.PlatformDepended.IAppBilling.ERegState.ProVersionRegistredOrUnknow:
                case TALSALIA.PlatformDepended.IAppBilling.ERegState.ProgTVPlus:
                    return "";

            }
            return "";
        }

        private void SplashPage_Disappearing(object? sender, EventArgs e)
        {
            _LoadingManager.SkipDelay();
        }

        /// <summary>
        /// Runs each time the page appears. It sets up the safe area, adds the extra splash info to
        /// the bottom panel when there is any, and then starts the loader.
        /// </summary>
        protected override void OnAppearing()
        {
#pragma warning disable CA1416
            UIC.PlatformDepended.API.DisplayPlatformApi.SetupSafeAreaAndOtherOSParams();
#pragma warning restore CA1416
            if (bottomPanel != null)
            {
                string s =
                TALSALIA.Customization.Manager.Current.GetAdditionSplashInfo();

                if (!string.IsNullOrEmpty(s))
                {
                    var t = new CaptionLabel();
                    t.Text = s;
                    t.FontSize = UIC.Dimentions.Font_Medium;
#pragma warning disable CA1416
                    t.HorizontalOptions = LayoutOptions.Center; ;
#pragma warning restore CA1416
                    t.Margin = new Microsoft.Maui.Thickness(UIC.Dimentions.LeftRightBorder);
                    t.HorizontalTextAlignment = TextAlignment.Center;
                    bottomPanel.Children.Add(t);
                }
            }
            _LoadingManager.StartLoader(this);
        }

        private void DoOsBannerClick()
        {
            TALSALIA.PlatformDepended.SystemFunctions.OpenURL(UIC.Helpers.StartUrls.MeldaTra_Com_Root);
        }

        /// <summary>
        /// Reacts only to an Enter key-down, and does what a click does.
        /// </summary>
        void _OtherOSBanner_MyKeyPress(object sender, UIC.Helpers.UICKeyEventArgs args, ref bool handled)
        {
            if (!args.bIsDown)
            {
                return;
            }
            if (args.UpdatedKey != UIC.Actions.MyKeycode.Enter)
            {
                return;
            }
            DoOsBannerClick();
        }
        /// <summary>
        /// Reacts only to an Enter key-down and calls the same click handler as the banner.
        /// </summary>
        private void _RegStateBanner_MyKeyPress(object sender, UIC.Helpers.UICKeyEventArgs args, ref bool handled)
        {
            if (!args.bIsDown)
            {
                return;
            }
            if (args.UpdatedKey != UIC.Actions.MyKeycode.Enter)
            {
                return;
            }
            _LoadingManager.DoRegBannerClick();
        }
        /// <summary>
        /// The total step count is 9 on WPF and 8 elsewhere, plus any extra delay steps.
        /// </summary>
        int lastStep => ((TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_WPF) ? 9 : 8) + _AdditionTime;
        int _AdditionTime;
        int count;

        /// <summary>
        /// Advances the bar by one step using integer division. With 8 steps, the third step gives
        /// 300/8 = 37. The delay notice becomes visible the first time a step reports an extra
        /// delay.
        /// </summary>
        public void SplashLoading_OnStep(bool additionDelay)
        {
            count++;
            _progress.Value100 = (count * 100) / lastStep;
            if (additionDelay && (_RegDelayText != null) && !_RegDelayText.IsVisible)
            {
                _RegDelayText.IsVisible = true;
            }
        }

        /// <summary>
        /// Replaces the previous extra-step count rather than adding to it. With 4 extra steps on a
        /// non-WPF platform there are 12 steps in all, so step 3 shows 25.
        /// </summary>
        public void SplashLoading_AddDelayTime(int AdditionTime)
        {
            _AdditionTime = AdditionTime;
        }

    }
}
