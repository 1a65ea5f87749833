/*
 * Checkbox model bound to m_bShowLastImported on the ChListOptions._m instance. OnOK stores a
 * changed UI state and then asks ChListLastImported to refresh.
 */
using System.Text;
using UIC.DialogPanels;
using ChList;
using static TALSALIA.Loc;

namespace UIC.UIElementModels.CheckBox
{
    class ChannelsLastImported : UIC.UIElementModels.CheckBox.BaseModel
    {
        public ChannelsLastImported(BaseDlgPanel context)
            : base(context) {
        }

        public override EApplyDialogResult OnOK() {
            if (ChListOptions._m.m_bShowLastImported == GetValueFromUI())
                return EApplyDialogResult.NoChanged;

            ChListOptions._m.m_bShowLastImported = GetValueFromUI();

            // Runs after the option is stored, so the refresh sees the new value. It is skipped
            // entirely when nothing changed, because the method returns earlier.
            ChListLastImported.RefreshLastImported();

            return EApplyDialogResult.Changed;
        }

        protected override bool GetValue() {
            return ChListOptions._m.m_bShowLastImported;
        }

        protected override string GetValueName() {
            return ("Options_LastImported");
        }

        protected override string GetCaption() {
            return g.GetString("ChannelList_LastImported");
        }
    }
}
