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
    /// Shows the channel info panel over the video.
    /// </summary>
    public class ChannelInfo : BaseItemAction
    {
        public ChannelInfo() : base(EAction.ChannelInfo, EActionType.Navigation, "info", "Action_ChannelInfo", MyKeycode.Info) { }

        public override void Execute(ExecuteParam p)
        {
            if (CurrentOSD == null || !CurrentOSD.OnManualShowInfoPanel(true))
                PlayError(p);
        }
    }
}
