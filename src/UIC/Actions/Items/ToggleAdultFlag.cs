using System;
using System.Collections.Generic;
using TALSALIA.Engines;
using UIC.DialogPanels;
using UIC.LeftSide;

namespace UIC.Actions.Items
{
    /// <summary>
    /// Marks the channel as adult or not (the parental list and EChFlags.AdultChannel) and saves it. With parental
    /// control on, the parental password is asked first, as in the channel properties.
    /// </summary>
    public class ToggleAdultFlag : BaseItemAction
    {
        public ToggleAdultFlag() : base(EAction.ToggleAdult, EActionType.ChangeChannel, "adult", "Action_ToggleAdult", MyKeycode.Unknown) { }

        public override void Execute(ExecuteParam p)
        {
            var ch = CurrentChannelStore.UI_GetCurrent_Channel();
            if (ch == null || !SwitchAdultStateAndSave(new global::ChList.Node(ch)))
                p.BoolResult = false;
        }
        /// <summary>false when nothing was saved now (no channel, or waiting for the password)</summary>
        public static bool SwitchAdultStateAndSave(global::ChList.Node node)
        {
            if (node == null || node.Type != global::ChList.Node.EType.Channel || node.Channel == null)
                return false;
            if (global::ChList.ChListOptions.g_ParentControl.IsParentControlRequested())
            {
                var w = ActionsWindow ?? AppWindows.AppWindowsManager.DefaultDialogWindow;
                if (w == null)
                    return false;
                var pip = new DlgPanelInitParams();
                pip.PopupOKEvent = () => Switch(node);
                w.RaisePopupDlgPanel(ELeftSideMode.ParentControl, pip);
                return false;
            }
            return Switch(node);
        }
        static bool Switch(global::ChList.Node node)
        {
            var ch = node.Channel;
            var pc = global::ChList.ChListOptions.g_ParentControl;
            pc.SetChannelAdultChannelState(ch, !(ch.IsFlag(BaseTypes.EChFlags.AdultChannel) || pc.IsAdultChannel(ch.m_ID)), true);
            global::ChList.ChannelList._m.m_UiChannelTree?.RefreshDataInNodes(node);
            return true;
        }
    }
}
