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
    /// To the start of the timeshift buffer.
    /// </summary>
    public class TimeshiftStart : BaseItemAction
    {
        public TimeshiftStart() : base(EAction.TimeShiftStart, EActionType.Video, "tsstart", "Action_TimeShiftStart", MyKeycode.Unknown) { }

        public override void Execute(ExecuteParam p)
        {
            TimeshiftLeft.MoveTo(HybridTimeShift._m.UtcBeginTime, p);
        }
    }
}
