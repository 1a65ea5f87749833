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
    /// Turns the computer off (param given: without asking).
    /// </summary>
    public class PowerOff : BaseItemAction
    {
        public PowerOff() : base(EAction.PowerOff, EActionType.System, "poweroff", "Action_PowerOff", MyKeycode.Power) { }

        public override void Execute(ExecuteParam p)
        {
            if (TALSALIA.PlatformDepended.SystemFunctions == null)
            {
                PlayError(p);
                return;
            }
            TALSALIA.PlatformDepended.SystemFunctions.PowerOff(string.IsNullOrEmpty(p.String));
        }
    }
}
