using Microsoft.Maui.Platform;
using UIC;
using UIC.AppWindows;
using UIC.PlatformDepended.API;
using Windows.System.Display;

namespace PriroRel.WinUI3Windows.PlatformDependedCode;

/// <summary>
/// Keeps the screen on through a reference count shared by all callers, and reports the window's
/// client area size in DIPs.
/// </summary>
internal class WinUI3DisplayPlatformApi : PriroRel.PlatformDependedCode.FtvDisplayPlatformApi
{
    /// <summary>
    /// Запрос на удержание экрана включенным
    /// </summary>
    DisplayRequest? _DisplayRequest;
    /// <summary>
    /// Counts the enable calls that are still active; the display request stays active while it is
    /// above zero.
    /// </summary>
    int g_Dr_Counter = 0;

    /// <summary>
    /// A boxed object that serves only as the lock target for the counter.
    /// </summary>
    object g_csCounter = 1;

    public WinUI3DisplayPlatformApi () : base()
    {

    }

    /// <summary>
    /// Формат отображения всегда PC
    /// </summary>
    /// <param name="format"></param>
    public override void UpdateDisplayFormat (ref EDisplayFormat format)
    {
        // Every caller gets the PC format whatever value it passes in.
        format = EDisplayFormat.PC;
    }



    public override void GetScreenSize (AppWindow ownerAppWindow, out double WidthDip, out double HeightDip, out double density)
    {
        AppWindowForms? fm = ownerAppWindow as AppWindowForms;
        WinUI3OsWindowApi? nf = fm?.OsWindowApi as WinUI3OsWindowApi;
        var lw = nf?.WinUI3Window;

        if (lw != null)
        {
            density = lw.GetDisplayDensity();

            // The client size is in physical pixels; dividing by density gives DIPs. Example: 2880
            // pixels at density 1.5 gives 1920 DIPs.
            WidthDip = nf.WinUI3AppWindow.ClientSize.Width / density;
            HeightDip = nf.WinUI3AppWindow.ClientSize.Height / density;

            return;
        }

        // With no WinUI 3 window the caller gets zero size and a density of 1.
        WidthDip = 0;
        HeightDip = 0;
        density = 1;
    }


    /// <summary>
    /// https://learn.microsoft.com/en-us/uwp/api/windows.system.display.displayrequest?view=winrt-19041
    /// Note - DisplayRequest is a Windows Runtime object, you don't need to use interop to call it.
    /// In the class declaration, declare the use of the InteropServices namespace.
    /// 
    /// What power management requests should I make?
    /// 1. To request running while the device is plugged in, call PowerAPIAPI's SetThreadExecutionState with the EXECUTION_STATE ES_CONTINUOUS constant. You should be careful when using this, because it may effectively double the power impact of your app, negatively impacting the user's experience later. You should plan to have your display and your system timed to turn off when they are inactive. 
    ///In most apps, a user has already touched the user interface when your app launches, so the display will not have had the opportunity to time out. If you are an app that spends most of its time viewing, you may want to use the DisplayRequiest class to request using the display and keeping it on during viewing time so that the user can continue to view the display without touching the screen.
    ///
    ///  if you are an app that is running event driven code - that must operate when the user walks away and no longer interacting with their device, you may want to request running in the background and listen for lock screen notifications. 
    ////
    ///
    /// </summary>
    /// <param name="enabled"></param>
    public override void SetKeepScreenOn (bool enabled)
    {
        lock (g_csCounter)
        {
            if (_DisplayRequest == null && enabled)
            {
                _DisplayRequest = new DisplayRequest();
            }

            if (enabled)
            {
                g_Dr_Counter++;

                // Only the first enable activates the request; nested enables just count.
                if (g_Dr_Counter == 1)
                {
                    _DisplayRequest.RequestActive();
                }
            }
            else
            {
                g_Dr_Counter--;

                // Only the last matching disable releases the request.
                if (g_Dr_Counter == 0)
                {
                    if (_DisplayRequest != null)
                    {
                        _DisplayRequest.RequestRelease();
                    }
                }

                // More disables than enables would drive the count negative; clamping it to zero
                // lets the next enable activate the request again.
                if (g_Dr_Counter < 0)
                {
                    g_Dr_Counter = 0;
                }
            }
        }
    }


}
