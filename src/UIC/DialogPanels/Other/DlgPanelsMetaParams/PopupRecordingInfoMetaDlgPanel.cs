/*
 * Marks the recording-info popup's meta dialog panel as one that asks its host for a wide dialog;
 * no other behaviour is overridden.
 */
using BaseTypes;
using UIC.AppWindows;
using UIC.MenuModels;
using UIC.DialogPanels;
using UIC.DialogPanels.DlgPanelsMetaParams;

namespace UIC.DialogPanels.Other.DlgPanelsMetaParams
{
    class PopupRecordingInfoMetaDlgPanel : UIC.DialogPanels.DlgPanelsMetaParams.BaseMetaDlgPanel
    {
        public override bool IsNeedWideDialog()
        {
            return true;
        }
    }
}
