using PriroRel.MyViews;

namespace PriroRel.PopupDialogs;

/// <summary>
/// A short message in a small popup (a prompt that the caller closes after a moment).
/// </summary>
public class PopupToolTipTextMessage : PopupBaseDialog
{
    public PopupToolTipTextMessage(UIC.AppWindows.AppWindow wnd) : base(wnd, true)
    {
    }

    public bool Show(string text)
    {
        if (!CreateLayout2(null, null, "ToolTipTextMessage"))
            return false;
        var label = new CaptionLabel() { Text = text, HorizontalTextAlignment = Microsoft.Maui.TextAlignment.Center };
        label.Padding = new Microsoft.Maui.Thickness(UIC.Dimentions.LeftRightBorder);
        _PopupChildElementsGroup.AddChild(label);
        AfterAllControlsAdded(false);
        return Show();
    }
}
