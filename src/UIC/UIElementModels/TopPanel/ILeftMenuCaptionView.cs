/*
 * Left menu caption in the top panel with caption text and visibility. It adjusts a parent width
 * passed by ref, applies a width and rescales.
 */
namespace UIC.UIElementModels.TopPanel
{
    public interface ILeftMenuCaptionView
    {
        void SetCaption (string s);
        void SetVisible (bool visible);
        bool ITopPanelItem_UpdateWidthPull (ref double parentWidth);
        bool ApplyWidth (double parentWidth);
        void UpdateAfterScale ();
    }
}
