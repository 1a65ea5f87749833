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
    /// Back to live (end of the timeshift buffer).
    /// </summary>
    public class TimeshiftEnd : BaseItemAction
    {
        public TimeshiftEnd() : base(EAction.TimeShiftEnd, EActionType.Video, "tsend", "Action_TimeShiftEnd", MyKeycode.Unknown) { }

        public override void Execute(ExecuteParam p)
        {
            TimeshiftLeft.MoveTo(HybridTimeShift._m.UtcEndTime, p);
        }
    }
}
