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
    /// Sound on/off.
    /// </summary>
    public class Mute : BaseItemAction
    {
        public Mute() : base(EAction.Mute, EActionType.Sound, "mute", "Action_Mute", MyKeycode.VolumeMute) { }

        public override void Execute(ExecuteParam p)
        {
            Audio._m.bMute = !Audio._m.bMute;
        }
    }
}
