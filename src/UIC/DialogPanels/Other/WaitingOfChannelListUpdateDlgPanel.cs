/*
 * Waiting page shown during a channel list update. When the customization flag
 * NoExitFromWaitingOfChannelListUpdatePage is set, the user cannot leave it: OK does not close,
 * the menu button is consumed, and no buttons or Cancel caption are shown. Otherwise Cancel is
 * labelled "Skip" and the base behaviour applies.
 */
using TALSALIA.Customization;
using UIC.AppWindows;
using UIC.LeftSide;

namespace UIC.DialogPanels.Other
{
    class WaitingOfChannelListUpdateDlgPanel : BaseDlgPanel
    {
        public WaitingOfChannelListUpdateDlgPanel(BaseDlgPanel.ContextParams cp) : base(cp)
        { }

        public override EResult DoSelfOK(bool isHardwareKey)
        {
            if (Manager.Current.GetDefault_BoolValue(BaseCustom.EBool.NoExitFromWaitingOfChannelListUpdatePage))
            {
                return EResult.NoClose;
            }
            return base.DoSelfOK(isHardwareKey);
        }

        public override bool OnMenuButton(MenuEventParams menuEventParams, ref UIC.LeftSide.MenuListResult result)
        {
            // True means the menu press is handled, so with the flag set it is swallowed before
            // the base handler runs.
            return Manager.Current.GetDefault_BoolValue(BaseCustom.EBool.NoExitFromWaitingOfChannelListUpdatePage) || base.OnMenuButton(menuEventParams, ref result);
        }

        public override string GetOKButtonCaptionOrNull()
        { 
            return NO_OK_BUTTON;
        }
        public override string GetCancelCaption()
        {
            return Manager.Current.GetDefault_BoolValue(BaseCustom.EBool.NoExitFromWaitingOfChannelListUpdatePage)?null : TALSALIA.Loc.g.GetString("Button_Skip");
        }
        public override bool IsNeedButtons()
        {
            return Manager.Current.GetDefault_BoolValue(BaseCustom.EBool.NoExitFromWaitingOfChannelListUpdatePage)?false:true;
        }
        public override string GetCaption()
        {
            return TALSALIA.Loc.g.GetString("This process can take time");
        }
    }
}
