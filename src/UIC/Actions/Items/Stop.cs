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
    /// Stops the playback (a given other graph is closed).
    /// </summary>
    public class Stop : BaseItemAction
    {
        public Stop() : base(EAction.Stop, EActionType.Video, "stop", "Action_Stop", MyKeycode.MediaStop) { }

        public override void Execute(ExecuteParam p)
        {
            if (p.Graph != null && !Main.IsCurrentGraphID(p.Graph.ID))
                p.Graph.Close();
            else
                Main.SetCurrentChannel(SetChannelParams.ParamsForStopCurrent());
        }
    }
}
