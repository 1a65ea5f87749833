/*
 * Two toolbar contracts. ITopPanelItem covers items that adjust a shared parent width by ref, take
 * focus when visible, rescale and tear down. IBackButton covers a back button that can take focus,
 * report whether it is present and update its image with an optional resize.
 */
namespace UIC.UIElementModels.TopButtons
{
    public interface ITopPanelItem
    {
        bool ITopPanelItem_UpdateWidthPull (ref double parentWidth);
        bool ITopPanelItem_RequestFocusIfVisible ();
        void ITopPanelItem_UpdateAfterScale ();
        void OnDestroy ();
    }

    public interface IBackButton
    {
        bool FocusToBackButton ();
        bool IsBackButtonPresent();
        void UpdateBackImage(bool resize);
    }
}
