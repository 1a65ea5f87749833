/*
 * A model for a captioned signal-level indicator in the scanner panel. Text, the numeric level,
 * the lockedOrMinus value and visibility all go to the view unchanged.
 */
using System;
using UIC.DialogPanels;
using UIC.UIElementModels;

namespace UIC.UIElementModels.Scanner
{
    public class ScanerSignalLevelModel: UIElementBaseModel
    {
        private IScanerSignalLevelView _View = null;
 
        public ScanerSignalLevelModel(BaseDlgPanel context, IGroup group, String caption)
        :base(context)
        {
            _View = UIElementModelsViewCreator.Factory.CreateScannerSignalLevelView(this, group, caption);
        }

        public void SetValueText(String s)
        {
            _View.SetValueText(s);
        }

        public override void SetVisible(bool v)
        {
            _View.SetVisible(v);
        }

        /// <summary>
        /// No range checking happens here; the view decides how value and lockedOrMinus are drawn
        /// and how the visble flag is applied.
        /// </summary>
        public  void SetValue(int value, int lockedOrMinus, bool visble)
        {
            _View.SetValue(value, lockedOrMinus,visble );
        }
    }
}
