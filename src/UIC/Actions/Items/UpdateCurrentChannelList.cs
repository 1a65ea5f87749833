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
    /// Updates the channel lists and guides of the sources.
    /// </summary>
    public class UpdateCurrentChannelList : BaseItemAction
    {
        public UpdateCurrentChannelList() : base(EAction.UpdateCurrentChannelList, EActionType.Service, "updatelist", "Action_UpdateCurrentChannelList", MyKeycode.Unknown) { }

        public override void Execute(ExecuteParam p)
        {
            Helpers.ShortFunctions.Update();
        }
    }
}
