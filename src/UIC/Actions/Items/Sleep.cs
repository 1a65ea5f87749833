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
    /// Puts the computer to sleep.
    /// </summary>
    public class Sleep : BaseItemAction
    {
        public Sleep() : base(EAction.Sleep, EActionType.System, "sleep", "Action_Sleep", MyKeycode.Unknown) { }

        public override void Execute(ExecuteParam p)
        {
            if (TALSALIA.PlatformDepended.SystemFunctions == null)
            {
                PlayError(p);
                return;
            }
            TALSALIA.PlatformDepended.SystemFunctions.Sleep();
        }
    }
}
