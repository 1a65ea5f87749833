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
    /// Volume one step up.
    /// </summary>
    public class VolumeUp : BaseItemAction
    {
        public VolumeUp() : base(EAction.VolumeUp, EActionType.Sound, "volup", "Action_VolumeUp", MyKeycode.VolumeUp) { }

        public override void Execute(ExecuteParam p)
        {
            VolumeDown.AddDeltaVolume100(Options.VolumeStep);
        }
    }
}
