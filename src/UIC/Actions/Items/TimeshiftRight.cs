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
    /// Timeshift one step forward.
    /// </summary>
    public class TimeshiftRight : BaseItemAction
    {
        public TimeshiftRight() : base(EAction.TimeShiftRight, EActionType.Video, "tsright", "Action_TimeShiftRight", MyKeycode.MediaFastForward) { }

        public override void Execute(ExecuteParam p)
        {
            TimeshiftLeft.Shift(true, p);
        }
    }
}
