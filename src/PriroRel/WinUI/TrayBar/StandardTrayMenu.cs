using System.Runtime.InteropServices;

namespace PriroRel.WinUI.TrayBar;

/// <summary>
/// A classic Win32 tray icon with a native popup menu.
/// It uses the documented Shell_NotifyIcon API (NOTIFYICON_VERSION_4) and
/// subclasses the window's existing HWND. The menu is rebuilt on every open
/// and destroyed as soon as tracking returns.
/// </summary>
public sealed class StandardTrayMenu : IDisposable
{
    /// <summary>
    /// The shell identifies the icon by this ID together with the window handle, so removal must
    /// pass the same value.
    /// </summary>
    private const uint IconId = 1;

    // WM_APP + 1
    private const uint WM_TRAYICON = 0x8001;

    /// <summary>
    /// Defined locally rather than in NativeMethods; forwarded to Show() like the other click
    /// codes.
    /// </summary>
    private const int WM_LBUTTONDBLCLK = 0x0203;

    private readonly nint _hwnd;
    private readonly nint _hIcon;

    private bool _registered;
    private bool _disposed;

    /// <summary>
    /// Fixed subclass ID; the same ID and procedure must be passed to RemoveWindowSubclass or the
    /// subclass stays installed.
    /// </summary>
    private static readonly nuint SubclassId = (nuint)0x7259454Du;

    /// <summary>
    /// Maps each subclassed HWND to its tray so the single static procedure can route messages; at
    /// most one tray per window.
    /// </summary>
    private static readonly Dictionary<nint, StandardTrayMenu> Instances = new();
    /// <summary>
    /// Held in a static field so the delegate handed to native code is never collected while the
    /// subclass is installed.
    /// </summary>
    private static readonly NativeMethods.SubclassProc SubclassProcedure = OnMessageStatic;

    /// <summary>
    /// Raised after the menu has been shown in response to a click on the tray icon.
    /// </summary>
    public event EventHandler Clicked;

    /// <summary>
    /// Supplies the popup content. Called on every open.
    /// </summary>
    public Func<IReadOnlyList<TrayMenuItem>> Provider { get; set; } = static () => Array.Empty<TrayMenuItem>();

    public StandardTrayMenu(nint windowHandle, string tooltip)
    {
        if (windowHandle == nint.Zero)
            throw new ArgumentException("A valid window handle is required.", nameof(windowHandle));

        _hwnd = windowHandle;
        _hIcon = LoadTrayIcon();

        // Must be in place before Register() runs, so a fast right-click cannot
        // beat us to it.
        Instances[_hwnd] = this;

        // If this throws, the instance is already in Instances and the icon handle stays loaded.
        if (!NativeMethods.SetWindowSubclass(_hwnd, SubclassProcedure, SubclassId, nint.Zero))
            throw new InvalidOperationException($"SetWindowSubclass failed ({Marshal.GetLastWin32Error()}).");

        Register(tooltip);
    }

    /// <summary>
    /// Convenience factory: resolves the native HWND of a WinUI window.
    /// </summary>
    public static StandardTrayMenu AttachTo(Microsoft.UI.Xaml.Window window, string tooltip) =>
        new(WinRT.Interop.WindowNative.GetWindowHandle(window), tooltip);

    /// <summary>
    /// Prefers the small icon from the executable and destroys the large one; falls back to the
    /// large one, then the stock application icon.
    /// </summary>
    private static nint LoadTrayIcon()
    {
        var path = Environment.ProcessPath;

        if (!string.IsNullOrEmpty(path)
            && NativeMethods.ExtractIconEx(path, 0, out var large, out var small, 1) > 0)
        {
            if (small != nint.Zero) { if (large != nint.Zero) NativeMethods.DestroyIcon(large); return small; }
            if (large != nint.Zero) return large;
        }

        return NativeMethods.LoadIcon(nint.Zero, NativeMethods.IDI_APPLICATION);
    }

    private void Register(string tooltip)
    {
        var data = new NativeMethods.NOTIFYICONDATA
        {
            cbSize = Marshal.SizeOf<NativeMethods.NOTIFYICONDATA>(),
            hWnd = _hwnd,
            uID = IconId,
            uFlags = NativeMethods.NIF_MESSAGE | NativeMethods.NIF_ICON | NativeMethods.NIF_TIP | NativeMethods.NIF_SHOWTIP,
            uCallbackMessage = WM_TRAYICON,
            hIcon = _hIcon,
            szTip = tooltip,
            szInfo = string.Empty,
            szInfoTitle = string.Empty
        };

        // On failure _registered stays false, so Unregister later skips NIM_DELETE.
        _registered = NativeMethods.Shell_NotifyIcon(NativeMethods.NIM_ADD, ref data);

        if (_registered)
        {
            // With version 4 the notification event arrives in the low word of lParam.
            data.uVersion = NativeMethods.NOTIFYICON_VERSION_4;
            NativeMethods.Shell_NotifyIcon(NativeMethods.NIM_SETVERSION, ref data);
        }
    }

    private void Unregister()
    {
        if (!_registered)
            return;

        var data = new NativeMethods.NOTIFYICONDATA
        {
            cbSize = Marshal.SizeOf<NativeMethods.NOTIFYICONDATA>(),
            hWnd = _hwnd,
            uID = IconId,
            szTip = string.Empty,
            szInfo = string.Empty,
            szInfoTitle = string.Empty
        };

        // Only hWnd and uID identify the icon here; the other fields are left empty.
        NativeMethods.Shell_NotifyIcon(NativeMethods.NIM_DELETE, ref data);
        _registered = false;
    }

    private static nint OnMessageStatic(nint hWnd, uint msg, nint wParam, nint lParam, nuint idSubclass, nint refData)
    {
        // Messages for windows without a tray, or ones not handled, go on to the next handler in
        // the chain.
        if (Instances.TryGetValue(hWnd, out var tray) && tray.TryHandleMessage(msg, lParam, out var result))
            return result;

        return NativeMethods.DefSubclassProc(hWnd, msg, wParam, lParam);
    }

    private bool TryHandleMessage(uint msg, nint lParam, out nint result)
    {
        result = nint.Zero;

        if (msg != WM_TRAYICON)
            return false;

        // With NOTIFYICON_VERSION_4 the event code sits in the low word of lParam.
        var code = (int)(lParam.ToInt64() & 0xFFFF);

        // Both mouse and keyboard activation open the menu; a double click reaches here as its own
        // code.
        if (code == NativeMethods.WM_CONTEXTMENU
            || code == NativeMethods.WM_LBUTTONUP
            || code == WM_LBUTTONDBLCLK)
        {
            Show();

            // Raised after Show() returns, so any selected command has already run.
            Clicked?.Invoke(this, EventArgs.Empty);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Shows the popup menu at the cursor.
    /// </summary>
    public void Show()
    {
        var items = Provider();

        // An empty provider result shows nothing and allocates no menu.
        if (items.Count == 0)
            return;

        var commands = new Dictionary<uint, TrayMenuItem>();
        // IDs start at 1 because TrackPopupMenu with TPM_RETURNCMD returns 0 when the menu is
        // dismissed.
        uint nextId = 1;

        var menu = Build(items, commands, ref nextId);

        if (menu == nint.Zero)
            return;

        NativeMethods.GetCursorPos(out var point);

        // Without this the menu does not close when the user clicks elsewhere - the
        // classic Win32 requirement for a tray popup.
        NativeMethods.SetForegroundWindow(_hwnd);

        var selected = NativeMethods.TrackPopupMenu(
            menu,
            NativeMethods.TPM_RIGHTBUTTON | NativeMethods.TPM_RETURNCMD | NativeMethods.TPM_NONOTIFY,
            point.X, point.Y, 0, _hwnd, nint.Zero);

        // Posting a message after tracking lets the menu close properly on a later open, the other
        // half of the tray popup requirement.
        NativeMethods.PostMessage(_hwnd, NativeMethods.WM_NULL, nint.Zero, nint.Zero);

        // Destroying the top-level menu also destroys its submenus.
        NativeMethods.DestroyMenu(menu);

        // The command runs after the menu is destroyed, so the action may safely reopen or rebuild
        // it.
        if (selected != 0 && commands.TryGetValue(selected, out var selectedItem))
            selectedItem.Invoke?.Invoke();
    }

    // Builds a fresh popup for the given items, assigning a command ID to every
    // leaf item and nesting a submenu for each item that has sub items.
    private static nint Build(IReadOnlyList<TrayMenuItem> items, Dictionary<uint, TrayMenuItem> commands, ref uint nextId)
    {
        var popup = NativeMethods.CreatePopupMenu();

        foreach (var item in items)
        {
            if (item.IsSeparator)
            {
                NativeMethods.AppendMenu(popup, NativeMethods.MF_SEPARATOR, nuint.Zero, null);
                continue;
            }

            uint style = 0;

            if (!item.IsEnabled) style |= NativeMethods.MF_GRAYED;
            if (item.ShowCheck && item.IsChecked) style |= NativeMethods.MF_CHECKED;

            var text = item.Text ?? string.Empty;

            if (item.HasSubItems)
            {
                // Submenu items draw IDs from the same counter, e.g. two top-level leaves and a
                // submenu of three give IDs 1 to 5.
                var child = Build(item.SubItems, commands, ref nextId);

                // A submenu entry gets no command ID; MF_POPUP takes the child menu handle as the
                // ID argument.
                NativeMethods.AppendMenu(popup, style | NativeMethods.MF_POPUP, ToUIntPtr(child), text);
                continue;
            }

            var id = nextId++;
            commands[id] = item;

            NativeMethods.AppendMenu(popup, style, new nuint(id), text);
        }

        return popup;
    }

    private static nuint ToUIntPtr(nint pointer) => new nuint((ulong)pointer.ToInt64());

    public void Dispose()
    {
        if (_disposed)
            return;

        _disposed = true;

        Unregister();

        // Only the instance registered for this HWND removes the mapping and the subclass, so a
        // later tray on the same window is left intact.
        if (Instances.TryGetValue(_hwnd, out var tray) && ReferenceEquals(tray, this))
        {
            Instances.Remove(_hwnd);
            NativeMethods.RemoveWindowSubclass(_hwnd, SubclassProcedure, SubclassId);
        }

        if (_hIcon != nint.Zero)
            NativeMethods.DestroyIcon(_hIcon);
    }
}
