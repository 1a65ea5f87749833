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
    /// Brightness one step down.
    /// </summary>
    public class BrightnessMinus : BaseItemAction
    {
        public BrightnessMinus() : base(EAction.BrightnessMinus, EActionType.Video, "brightness-", "Action_BrightnessMinus", MyKeycode.Unknown) { }

        public override void Execute(ExecuteParam p)
        {
            BrightnessPlus.Add(-1, p);
        }
    }
}
