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
    /// Previous channel of the current list.
    /// </summary>
    public class ChannelMinus : BaseItemAction
    {
        public ChannelMinus() : base(EAction.ChannelMinus, EActionType.ChangeChannel, "ch-", "Action_ChannelMinus", MyKeycode.ChannelDown) { }

        public override void Execute(ExecuteParam p)
        {
            ChannelPlus.Step(false, p);
        }
    }
}
