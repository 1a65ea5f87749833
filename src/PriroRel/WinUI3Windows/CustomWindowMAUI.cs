/*
 * Styles a MAUI-hosted WinUI 3 window with its own frame. Content is extended into the title bar
 * area, the system title bar is collapsed, and the caption background is made transparent. The
 * window gets an overlapped presenter with no border or title bar. The app's menu colors are
 * written into the XAML resources, and a border style is set on the Win32 window. Apply runs these
 * steps in order. An exception in the title bar step is logged, and the remaining steps still run.
 */
using System.Drawing;
using Microsoft.Maui.Platform;
using UIC;
using UIC.OptionsElements;
using UIC.PlatformDepended;
using UIC.Streaming;
using Color = Windows.UI.Color;

namespace PriroRel.WinUI3Windows;

class CustomWindowMAUI
{
    public static void Apply(MyMauiWinUI3WindowHandler m)
    {
        try //https://github.com/microsoft/microsoft-ui-xaml/issues/2116
        {
            m.WinUI3Window.ExtendsContentIntoTitleBar = true;

            // The preferred height is set only where title bar customization is supported.
            if (Microsoft.UI.Windowing.AppWindowTitleBar.IsCustomizationSupported())
                m.WinUI3AppWindow.TitleBar.PreferredHeightOption = Microsoft.UI.Windowing.TitleBarHeightOption.Collapsed;
        }
        catch (Exception e)
        {
            TALSALIA.UILog.Log("PreferredHeightOption crash: " + e.ToString());
        }

        // An alpha of 0 makes the title bar background fully transparent.
        WinUIEx.WindowExtensions.SetTitleBarBackgroundColors(m.WinUI3Window, Color.FromArgb(0, 0, 0, 0));
        // Normal selects the overlapped presenter, so the border, title bar, resize and topmost
        // settings in Fullscreen are applied.
        Fullscreen(m, UIC.PlatformDepended.EAppMainWindowFullScreenMode.Normal);
        CustomWindowWinUI3.ClearTitleBarDragRegions(m);

        SetXamlColors();

        m.Win32Window.SetBroderStyle();
    }

    public static void SetXamlColors()
    {
        TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
        {
            var dict = Microsoft.UI.Xaml.Application.Current.Resources;
            // Each key is overwritten with a new brush built from the shared app colors, so a
            // later call replaces the earlier values.
            dict["MenuBackgroundBrush"] = new Microsoft.UI.Xaml.Media.SolidColorBrush(ProgSharedRes.MyColors.PopupMenuBackgroundColor.ToWindowsColor());
            dict["HighlightedBackgroundBrush"] = new Microsoft.UI.Xaml.Media.SolidColorBrush(ProgSharedRes.MyColors.FocusedColor.ToWindowsColor());
            dict["NormalBorderBrush"] = new Microsoft.UI.Xaml.Media.SolidColorBrush(ProgSharedRes.MyColors.PopupBorderColor2.ToWindowsColor());
            dict["SolidMenuFontBrush"] = new Microsoft.UI.Xaml.Media.SolidColorBrush(ProgSharedRes.MyColors.MainColor.ToWindowsColor());
            dict["SolidMenuDisabledFontBrush"] = new Microsoft.UI.Xaml.Media.SolidColorBrush(ProgSharedRes.MyColors.DisabledMainColor.ToWindowsColor());
            dict["CaptionFontSize"] = Dimentions.Font_Large;
        });
    }

    public static void Fullscreen(MyMauiWinUI3WindowHandler w, UIC.PlatformDepended.EAppMainWindowFullScreenMode state)
    {
        // Any state other than Fullscreen, including Normal, selects the overlapped presenter.
        w.WinUI3AppWindow.SetPresenter(state == UIC.PlatformDepended.EAppMainWindowFullScreenMode.Fullscreen ? Microsoft.UI.Windowing.AppWindowPresenterKind.FullScreen : Microsoft.UI.Windowing.AppWindowPresenterKind.Overlapped);

        // A full-screen presenter is not an OverlappedPresenter, so these settings are applied
        // only when the window leaves fullscreen.
        if (w.WinUI3AppWindow.Presenter is Microsoft.UI.Windowing.OverlappedPresenter presenter)
        {
            presenter.IsResizable = true;
            // The arguments false, false hide both the window border and the system title bar,
            // while IsResizable keeps resizing enabled.
            presenter.SetBorderAndTitleBar(false, false);
            // Topmost is read from the current option each time the presenter is set.
            presenter.IsAlwaysOnTop = TopMostOptions.bTopmost;
        }
    }
}
