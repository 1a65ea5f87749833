#if __IOS__
using UIKit;
#endif

#if ANDROID
using Android.Content.Res;
#endif
using System.Net.Http.Headers;

using TALSALIA.Customization;
using UIC;
using UIC.Managers;
using UIC.AppWindows;

namespace PriroRel.PlatformDependedCode
{
    abstract class FtvDisplayPlatformApi : UIC.PlatformDepended.IDisplayPlatformApi
    {
        public override void UpdateFontSize()
        {
            var highRes = UIC.Dimentions.EHighResMode.AutoByResolution;
            double size = Microsoft.Maui.Controls.Device.GetNamedSize(Microsoft.Maui.Controls.NamedSize.Small, typeof(Microsoft.Maui.Controls.Label));
            var displayState = AppWindowsManager.MainWindow == null ? null : AppWindowsManager.MainWindow.DisplayState;

            var posFontScale = displayState == null ? 1 : displayState.DipToPixels(1);

            switch (GlobalCPC.CpcPlatform)
            {
                case ECpcPlatform.macOS:
                    {
                        highRes = UIC.Dimentions.EHighResMode.Hight;
                    }
                    break;
                case ECpcPlatform.Windows_UWP_Win:
                case ECpcPlatform.Windows_UWP_XBOX:
                    {
                        size = Microsoft.Maui.Controls.Device.GetNamedSize(Microsoft.Maui.Controls.NamedSize.Caption, typeof(Microsoft.Maui.Controls.Label));
                        highRes = UIC.Dimentions.EHighResMode.Hight;
                    }
                    break;
                case ECpcPlatform.Windows_WinUI3:
                    {
                        size = Microsoft.Maui.Controls.Device.GetNamedSize(Microsoft.Maui.Controls.NamedSize.Caption, typeof(Microsoft.Maui.Controls.Label));
                        highRes = UIC.Dimentions.EHighResMode.Hight;                        
                    }
                    break;
                case ECpcPlatform.Windows_WPF:
                    {
                        size = Microsoft.Maui.Controls.Device.GetNamedSize(Microsoft.Maui.Controls.NamedSize.Caption, typeof(Microsoft.Maui.Controls.Label));
                        highRes = UIC.Dimentions.EHighResMode.Hight;
                    }
                    break;
                case ECpcPlatform.Android:
                    if (DisplayState.DisplayFormat2 == EDisplayFormat.TV2)
                        size = Microsoft.Maui.Controls.Device.GetNamedSize(Microsoft.Maui.Controls.NamedSize.Caption, typeof(Microsoft.Maui.Controls.Label));
                    else
                        size = Microsoft.Maui.Controls.Device.GetNamedSize(Microsoft.Maui.Controls.NamedSize.Header, typeof(Microsoft.Maui.Controls.Label));
                    break;
                case ECpcPlatform.iOS_Mac:
                    highRes = UIC.Dimentions.EHighResMode.Hight;
                    size = Microsoft.Maui.Controls.Device.GetNamedSize(Microsoft.Maui.Controls.NamedSize.Default, typeof(Microsoft.Maui.Controls.Label));
                    break;
                case ECpcPlatform.iOSmobile:
                    highRes = UIC.Dimentions.EHighResMode.Hight;
                    if (DisplayState.DisplayFormat2 == EDisplayFormat.Phone)
                        size = Microsoft.Maui.Controls.Device.GetNamedSize(Microsoft.Maui.Controls.NamedSize.Default, typeof(Microsoft.Maui.Controls.Label));
                    else
                    {
                        size = Microsoft.Maui.Controls.Device.GetNamedSize(Microsoft.Maui.Controls.NamedSize.Default, typeof(Microsoft.Maui.Controls.Label));
                    }
                    break;
                default:
                    break;
            }

            if (TALSALIA.UILog.IsLogEnabled)
            {
                TALSALIA.UILog.Log($"Display font base {size} small {Microsoft.Maui.Controls.Device.GetNamedSize(Microsoft.Maui.Controls.NamedSize.Default, typeof(Microsoft.Maui.Controls.Label))} def {Microsoft.Maui.Controls.Device.GetNamedSize(Microsoft.Maui.Controls.NamedSize.Small, typeof(Microsoft.Maui.Controls.Label))}" +
                    $" med {Microsoft.Maui.Controls.Device.GetNamedSize(Microsoft.Maui.Controls.NamedSize.Medium, typeof(Microsoft.Maui.Controls.Label))}");
            }


            UIC.Dimentions.Init(UIC.Options.FontSize / 100.0, UIC.Options.FontSize2 / 100.0, posFontScale, UIC.DisplayState.OrigenalScaledDensity,
                UIC.DisplayState.DisplayFormat2 == UIC.EDisplayFormat.TV2 || UIC.DisplayState.DisplayFormat2 == UIC.EDisplayFormat.PC,
                size, (displayState == null) ? 0: (int)displayState.ScreenWidthPixels, (displayState == null) ? 0 : (int)displayState.ScreenHeightPixels, highRes, UIC.Managers.InputTypeManager.bTouchPressent);

            UIC.Dimentions.RaiseUpdateFontSize();
        }

        public override int GetCurrentOsdTransparency()
        {
            return ProgSharedRes.WFBackgroudManager.GetOsdTransparency();
        }

    }
}
