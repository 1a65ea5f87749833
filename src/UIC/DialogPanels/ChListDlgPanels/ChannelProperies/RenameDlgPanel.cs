/*
 * A popup with one text box that hands the entered text to a rename callback. The text starts as
 * the init parameter's Caption, and ObjectParam is passed back unchanged as the callback's tag.
 * Confirming by OK or by the keyboard's done key first closes the owner, then runs the callback,
 * and the panel itself reports NoClose.
 */
using System;
using UIC.UIElementModels;
using UIC.LeftSide;
using UIC.PlatformDepended;
using static TALSALIA.Loc;

namespace UIC.DialogPanels.ChListDlgPanels.ChannelProperies
{
    internal class RenameDlgPanel : BaseDlgPanel
    {
        private IPlatformDialogs.RenameEventHandler _EventAfterText;
        private TextBoxModel _Text;
        private string _Value;
        private System.Object _Tag;
        private DlgPanelInitParams _Paraams;

        public RenameDlgPanel(ContextParams p, DlgPanelInitParams ipm)
            : base(p)
        {
            this._Paraams = ipm;
            this._Value = ipm.Caption;
            this._EventAfterText = ipm.RenameEvent;
            this._Tag = ipm.ObjectParam;

            this._Text = new TextBoxModel(this, Creator.RootGroup, g.GetString("Rename"), _Value, "Text");
            // Pressing done on the on-screen keyboard confirms the same way as the OK button.
            this._Text.SetDoneAndNextEventFromKeyboard(new NoPCL.SimpleEventHandler(DoneAndNextEvent));
        }
        public override string GetCaption()
        {
            return "";
        }
        public override bool IsTextBoxPresent()
        {
            return true;
        }
        private void DoneAndNextEvent()
        {
            DoSelfOK(false);
        }
        public override BaseDlgPanel.EResult DoSelfOK(bool isHardwareKey)
        {
            string s = _Text.GetValueFromUI();

            // The owner-close callback runs before the rename callback, and either may be missing.
            if (this._Paraams.PopupDoCloseOnwer2 != null)
                this._Paraams.PopupDoCloseOnwer2();

            if (this._EventAfterText != null)
                this._EventAfterText(s, this._Tag);

            return EResult.NoClose;
        }

        public override string GetOKButtonCaptionOrNull()
        {
            return g.GetString("Button_OK");
        }
    }
}
