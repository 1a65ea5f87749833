/*
 * A thin model for a captioned label in the scanner panel. The view gets the caption when it is
 * created and later receives value text through SetValueText.
 */
using System;

using UIC.DialogPanels;
using UIC.UIElementModels;

namespace UIC.UIElementModels.Scanner
{
    public class ScanerRightLabelModel: UIElementBaseModel
    {
        private IScanerRightLabelView _View = null;

        public ScanerRightLabelModel(BaseDlgPanel context, IGroup group, String caption) 
        : base(context)
        {
            _View = UIElementModelsViewCreator.Factory.CreateScannerRightLabelView(this, group, caption);
        }

        public void SetValueText(String s)
        {
            _View.SetValueText(s);
        }

        /// <summary>
        /// Visibility is left entirely to the view; this model keeps no visible state of its own.
        /// </summary>
        public override void SetVisible(bool v)
        {
            _View.SetVisible(v);
        }
    }
}
