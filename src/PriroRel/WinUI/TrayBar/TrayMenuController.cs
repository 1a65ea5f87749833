/*
 * A single shared controller attaches a StandardTrayMenu to the MAUI app's first window and fills
 * it with items converted from the app's tray menu model each time the menu opens. Initialize
 * re-queues itself on the current thread's dispatcher until a WinUI window handle exists, giving
 * up after 200 retries. ShowMenu and ExitApp act on the tray menu only once it has been created.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.UI.Dispatching;
using UIC.AppWindows;
using Microsoft.UI.Xaml;
using WinRT.Interop;
using UIC.MenuModels;

namespace PriroRel.WinUI.TrayBar;

internal sealed class TrayMenuController
{
    private StandardTrayMenu _trayMenu;
    private int _clicks;
    private int _attachAttempts;

    public static TrayMenuController Instance { get; } = new();

    private TrayMenuController()
    {
    }

    public void Initialize()
    {
        // Repeat calls after a successful attach do nothing, so only one tray icon is created.
        if (_trayMenu is not null)
            return;

        var handle = GetMainWindowHandle();

        if (handle is null or 0)
        {
            // Attempts 1 through 200 each queue another call; the 201st failed attempt stops
            // retrying and leaves the tray unset.
            if (++_attachAttempts <= 200)
                DispatcherQueue.GetForCurrentThread().TryEnqueue(Initialize);

            return;
        }

        _trayMenu = new StandardTrayMenu(handle.Value, "TrayApp - native menu, rebuilt on every open")
        {
            Provider = BuildMenu
        };
    }

    public static IntPtr? GetMainWindowHandle()
    {
        // Only the first MAUI window is used; the result is null when there is no application,
        // window or handler, or when the platform view is not a WinUI Window.
        var platformWindow = Microsoft.Maui.Controls.Application.Current?.Windows.FirstOrDefault()?.Handler?.PlatformView;

        if (platformWindow is Window winuiWindow)
            return WindowNative.GetWindowHandle(winuiWindow);

        return null;
    }

    public void ShowMenu()
    {
        _clicks++;

        _trayMenu?.Show();
    }

    public void ExitApp()
    {
        // Dispose removes the tray icon and the window subclass, and the field is cleared before
        // the app exits.
        _trayMenu?.Dispose();
        _trayMenu = null;

        Application.Current.Exit();
    }

    /// <summary>
    /// Builds a fresh tray menu from the application's tray menu model; each
    /// item's action raises the model item's action. Called on every open.
    /// </summary>
    private IReadOnlyList<TrayMenuItem> BuildMenu()
    {
        var items = new List<TrayMenuItem>();

        foreach (var m in PopupContextMenus.TrayBarMenu.Create(AppWindowsManager.MainWindow))
        {
            // A divider entry adds a separator placed before that entry's own item.
            if (m.IsDiv)
                items.Add(TrayMenuItem.Separator());

            // A C# foreach variable is fresh on each pass, so each lambda raises its own model
            // entry.
            var item = TrayMenuItem.Create(m.Text, () => m.RaiseAction(0));

            if (m.IsCheckable)
                item.Checked(m.Checked);

            // Only entries with a non-default hotkey get shortcut text.
            if (m.Hotkey != default)
                item.Shortcut = UIC.Actions.MyKeycodes.KeyCode2String(m.Hotkey);

            item.Enable(m.bEnabled);

            items.Add(item);
        }

        return items;
    }
}
