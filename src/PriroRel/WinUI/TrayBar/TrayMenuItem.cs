/*
 * One tray menu entry: its text, enabled and check state, optional sub items, and the action to
 * run when it is chosen. The fluent methods set a value and return the same instance so calls can
 * be chained. StandardTrayMenu.Build reads these properties to create the native menu. Items with
 * sub items become submenus, and the other items get command IDs.
 */
namespace PriroRel.WinUI.TrayBar;

/// <summary>
/// One entry of the tray's context menu.
/// </summary>
public sealed class TrayMenuItem
{
    public string Text { get; set; }

    public string Glyph { get; set; }

    public string Shortcut { get; set; }

    /// <summary>
    /// The separator flag can only be set at creation. Build appends a bare separator and ignores
    /// every other property of such an item.
    /// </summary>
    public bool IsSeparator { get; init; }
    public bool IsChecked { get; set; }
    public bool ShowCheck { get; set; }
    public Action Invoke { get; set; }

    public List<TrayMenuItem> SubItems { get; } = [];

    public bool HasSubItems => SubItems.Count > 0;

    public bool IsEnabled { get; set; } = true;

    public static TrayMenuItem Separator() => new() { IsSeparator = true };

    /// <summary>
    /// Items are enabled by default, and Invoke may be null, in which case choosing the item does
    /// nothing.
    /// </summary>
    public static TrayMenuItem Create(string text, Action invoke = null, string glyph = null) => new()
    {
        Text = text,
        Invoke = invoke,
        Glyph = glyph
    };

    public TrayMenuItem Checked(bool isChecked = true)
    {
        // Calling Checked(false) still turns on ShowCheck. Build draws a check mark only when both
        // ShowCheck and IsChecked are true.
        ShowCheck = true;
        IsChecked = isChecked;
        return this;
    }

    public TrayMenuItem Enable(bool value = true)
    {
        IsEnabled = value;
        return this;
    }

    public TrayMenuItem WithIcon(string glyph)
    {
        Glyph = glyph;
        return this;
    }

    public TrayMenuItem WithShortcut(string shortcut)
    {
        Shortcut = shortcut;
        return this;
    }

    public TrayMenuItem WithSub(params TrayMenuItem[] items)
    {
        // Each call appends to the existing sub items rather than replacing them. Once the item
        // has any sub items it becomes a submenu, and its own Invoke is not run from the menu.
        SubItems.AddRange(items);
        return this;
    }
}
