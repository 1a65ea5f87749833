using System;
using System.Collections.Generic;
using BaseEngine;
using TALSALIA.Engines;
using UIC.LeftSide;
using UIC.RightSide;
using UIC.DialogPanels;

namespace UIC.Actions.Items
{
    /// <summary>
    /// Shows or hides the channel list.
    /// </summary>
    public class ChannelList : BaseItemAction
    {
        public ChannelList() : base(EAction.ChannelList, EActionType.Navigation, "chlist", "Action_ChannelList", MyKeycode.Unknown) { }

        public override void Execute(ExecuteParam p)
        {
            var w = ActionsWindow;
            if (w == null)
                return;
            if (LeftSideMode.IsChannelList(w.IUIMainApi_GetMenuMode()))
                w.IUIMainApi_SwitchMode(ELeftSideMode.None, ERightSideMode.NoChange, new DlgPanelInitParams());
            else
                MenuModels.MenuPanelFunctions.ShowTvChannelList(w);
        }
    }
}
