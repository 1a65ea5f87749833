/*
 * Reduces a SignalInfo to one of three view states (0, 1 or 2) for the scanner display.
 */
using BaseEngine;
using UIC.DialogPanels;
using UIC.UIElementModels;

namespace UIC.UIElementModels.Scanner
{
    public class ScanerStateModel : UIElementBaseModel
    {
        private IScanerStateView _View = null;

        public ScanerStateModel(BaseDlgPanel context, IGroup group)
        : base(context)
        {
            _View = UIElementModelsViewCreator.Factory.CreateScannerStateView(this, group, 2);
        }

        /// <summary>
        /// Traffic takes precedence over lock. m_TrafficCounter &gt; 0 gives 2; otherwise
        /// m_bSignalLockedOrMinus &gt; 0 gives 1; otherwise the result is 0. A null signal also
        /// gives 0.
        /// </summary>
        public void SetValue( SignalInfo signal)
        {
            if (signal == null)
            {
                _View.SetValue(0);
            }
            else
            {
               _View.SetValue( signal.m_TrafficCounter > 0 ? 2 :
                               signal.m_bSignalLockedOrMinus > 0 ? 1 : 0 );
            }
        }
    }
}
