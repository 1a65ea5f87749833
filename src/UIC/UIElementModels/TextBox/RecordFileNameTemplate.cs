/*
 * A text box with a drop-down for the recording file name template, stored in
 * CpcEnginesOptions.RecordFormat. A label below it shows the name the template would produce for
 * the current channel and updates on every text change. A button opens a message box with the
 * template help from RecordFileNameGenerator.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UIC.DialogPanels;
using UIC.Managers;
using UIC.UIElementModels;

namespace UIC.UIElementModels.TextBox
{ 
    class RecordFileNameTemplate: TextBoxModel
    {
        private LabelModel _DemoLine;
        private ButtonModel _Manual;

        public RecordFileNameTemplate( BaseDlgPanel context, IGroup group )
        :base( context, group,
               TALSALIA.Loc.g.GetString("Name template"),
               TALSALIA.Engines.Settings.CpcEnginesOptions.RecordFormat,
               "nameTempLate" )
        {
            _DemoLine = new LabelModel( context, group, " ", false, true, false);
            _Manual = new ButtonModel( context, group,
                   TALSALIA.Loc.g.GetString("Short manual"),
                   null, OnManualClick, false, true );

            // Fills the demo line once the label exists. Base construction runs before _DemoLine
            // is assigned, which is why UpdateDemoLine checks for null.
            UpdateDemoLine();
            EnabledChangedEvent();

            SetMinWidthID(ESetMinWidthIDParam.TextBoxLongWidth);
        }

        public override bool IsComboBoxNeeded()
        {
            return true;
        }

        public override bool IsCaptionOnTop()
        {
            return true;
        }

        /// <summary>
        /// Hiding the text box also hides its demo line and its help button.
        /// </summary>
        public override void SetVisible(bool v)
        {
            base.SetVisible(v);
            _Manual.SetVisible(v);
            _DemoLine.SetVisible(v);
        }

        public override List<string> GetItemsList(out int selected)
        {
            // A value of -1 leaves no example preselected; the list comes straight from the
            // generator's Examples.
            selected = -1;
            return Tools.RecordFileNameGenerator._m.Examples;
        }

        private void UpdateDemoLine()
        {
            if (_DemoLine != null)
            {
                // The preview uses whichever channel is current at the moment the text changes.
                _DemoLine.SetText(Tools.RecordFileNameGenerator._m.MakeForChannel(
                    GetValueFromUI(), TALSALIA.Engines.CurrentChannelStore.UI_GetCurrent_Channel()));
            }
        }

        public override void OnTextChanged()
        {
            UpdateDemoLine();
        }

        private void OnManualClick( object sender, EventArgs args )
        {
            Helpers.ShortFunctions.MessageBox_Dlg(
                "",
                Tools.RecordFileNameGenerator._m.GetToolTips(), null, _Context.OwnerAppWindow );
        }

        public override EApplyDialogResult OnOK()
        {
            // Writes only when the template differs, so pressing OK with the text unchanged
            // reports NoChanged.
            if (TALSALIA.Engines.Settings.CpcEnginesOptions.RecordFormat == GetValueFromUI())
            {
                return EApplyDialogResult.NoChanged;
            }
            TALSALIA.Engines.Settings.CpcEnginesOptions.RecordFormat = GetValueFromUI();

            return EApplyDialogResult.Changed;
        }
    }
}
