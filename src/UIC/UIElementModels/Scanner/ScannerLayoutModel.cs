/*
 * Creates the scanner layout in the dialog's root group. It exposes the layout's left and right
 * panel groups as parents for other scanner models, and lets callers show or hide the left side.
 */
using UIC.DialogPanels;
using UIC.UIElementModels;

namespace UIC.UIElementModels.Scanner
{
    public class ScannerLayoutModel : UIElementBaseModel
    {
        /// <summary>
        /// Internal rather than private, so code in the same assembly can reach the view directly.
        /// </summary>
        internal IScannerLayoutView _View = null;

        public ScannerLayoutModel(BaseDlgPanel context)
            : base(context)
        {
            _View = UIElementModelsViewCreator.Factory.CreateScannerLayoutView(context.Creator.RootGroup, this);
        }

        /// <summary>
        /// Returns the view's group, in which callers create the element models for the left panel.
        /// </summary>
        public IGroup GetLeftPanelGroup()
        {
            return _View.IScannerLayoutView_GetLeftPanelGroup();
        }

        public IGroup GetRightPanelGroup()
        {
            return _View.IScannerLayoutView_GetRightPanelGroup();
        }

        public void SetLeftVisible(bool v)
        {
            _View.IScannerLayoutView_SetLeftVisible(v);
        }
    }
}
