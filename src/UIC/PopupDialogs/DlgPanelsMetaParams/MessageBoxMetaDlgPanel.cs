using UIC.DialogPanels;

namespace UIC.PopupDialogs.DlgPanelsMetaParams
{
    /// <summary>
    /// Popup parameters of the message box: a long text gets the wide dialog.
    /// </summary>
    public class MessageBoxMetaDlgPanel : UIC.DialogPanels.DlgPanelsMetaParams.BaseMetaDlgPanel
    {
        readonly DlgPanelInitParams _Params;

        public MessageBoxMetaDlgPanel(DlgPanelInitParams pip)
        {
            _Params = pip;
        }
        public override bool IsNeedWideDialog()
        {
            return _Params != null && _Params.DialogText != null && _Params.DialogText.Length > 200;
        }
    }
}
