/*
 * Checkbox model bound to m_bShowMostPopularChannels on ChListOptions._m. OnOK stores a changed UI
 * state and follows it with a refresh of the MostPopularTree state.
 */
using System.Text;
using UIC.DialogPanels;
using ChList;
using static TALSALIA.Loc;

namespace UIC.UIElementModels.CheckBox
{
    class ChannelsMostPopular : UIC.UIElementModels.CheckBox.BaseModel
    {
        public ChannelsMostPopular(BaseDlgPanel context)
            : base(context) {
        }

        public override EApplyDialogResult OnOK() {
            if (ChListOptions._m.m_bShowMostPopularChannels == GetValueFromUI())
                return EApplyDialogResult.NoChanged;

            ChListOptions._m.m_bShowMostPopularChannels = GetValueFromUI();

            // Called only after the new flag is written, so the refresh works from the updated
            // setting. An unchanged box returns earlier and triggers no refresh.
            MostPopularTree.RefreshMostPopularListState();

            return EApplyDialogResult.Changed;
        }

        protected override bool GetValue() {
            return ChListOptions._m.m_bShowMostPopularChannels;
        }

        protected override string GetValueName() {
            return ("Options_MostPopular");
        }

        protected override string GetCaption() {
            return g.GetString("ChannelListCaption_MostPopular");
        }
    }
}
