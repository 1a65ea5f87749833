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
    /// Opens the current channel once more in a picture-in-picture window.
    /// </summary>
    public class PIP : BaseItemAction
    {
        public PIP() : base(EAction.PIP, EActionType.ChangeChannel, "pip", "Action_PIP", MyKeycode.Unknown) { }

        public override void Execute(ExecuteParam p)
        {
            var ch = CurrentChannelStore.UI_GetCurrent_Channel();
            if (ch == null || !MultiChannel.MultiChannelManagerBase._mBase.IsPipPossible(ch, out bool _))
            {
                PlayError(p);
                return;
            }
            Main.SetCurrentChannel(new SetChannelParams(ch) { SetChildChannelMode = ESetChildChannelMode.Child });
        }
    }
}
