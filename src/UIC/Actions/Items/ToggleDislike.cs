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
    /// Marks the current channel (file) as disliked or not.
    /// </summary>
    public class ToggleDislike : BaseItemAction
    {
        public ToggleDislike() : base(EAction.ToggleDislike, EActionType.ChangeChannel, "dislike", "Action_ToggleDislike", MyKeycode.Unknown) { }

        public override void Execute(ExecuteParam p)
        {
            var ch = CurrentChannelStore.UI_GetCurrent_Channel();
            if (ch == null)
            {
                PlayError(p);
                return;
            }
            TALSALIA.Engines.Storage.ChannelsCountersManager.SwitchDislikeChannel(ch);
        }
    }
}
