/*
 * Toolbar text label with the same width and rescale calls as the left menu caption view.
 */
namespace UIC.UIElementModels.TopPanel
{
    public interface IToolBarLabelView
    {
        void SetText (string s);
        bool ITopPanelItem_UpdateWidthPull (ref double parentWidth);
        bool ApplyWidth (double parentWidth);
        void UpdateAfterScale ();
    }
}
