/*
 * Scanner layout with left and right IGroups for child views, a left-side visibility switch and a
 * view object for list mode.
 */
namespace UIC.UIElementModels.Scanner
{
    public interface IScannerLayoutView
    {
        IGroup IScannerLayoutView_GetLeftPanelGroup();
        IGroup IScannerLayoutView_GetRightPanelGroup();
        void IScannerLayoutView_SetLeftVisible (bool v);
        object GetViewObjectForListMode ();
    }
}
