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
    /// Timeshift one step back.
    /// </summary>
    public class TimeshiftLeft : BaseItemAction
    {
        public TimeshiftLeft() : base(EAction.TimeShiftLeft, EActionType.Video, "tsleft", "Action_TimeShiftLeft", MyKeycode.MediaRewind) { }

        public override void Execute(ExecuteParam p)
        {
            Shift(false, p);
        }
        /// <summary>
        /// Moves the timeshift position by one step (param "1": ten steps) forward or back, within
        /// the buffer, and shows the timeshift bar.
        /// </summary>
        internal static void Shift(bool forward, ExecuteParam p)
        {
            var ts = HybridTimeShift._m;
            TimeSpan step = HybridTimeShift.m_TimeshiftStep;
            if (p.String == "1")
                step = TimeSpan.FromTicks(step.Ticks * 10);
            DateTime view = ts.UtcViewTime == DateTime.MinValue ? DateTime.UtcNow : ts.UtcViewTime;
            DateTime t = forward ? view + step : view - step;
            MoveTo(t, p);
        }
        internal static void MoveTo(DateTime utc, ExecuteParam p)
        {
            var ts = HybridTimeShift._m;
            if (utc == DateTime.MinValue)
            {
                PlayError(p);
                return;
            }
            if (ts.UtcEndTime > ts.UtcBeginTime)
            {
                if (utc < ts.UtcBeginTime)
                    utc = ts.UtcBeginTime;
                if (utc > ts.UtcEndTime)
                    utc = ts.UtcEndTime;
            }
            if (!ts.NavChangePosition(utc, 0))
                PlayError(p);
            CurrentOSD?.ShowTimeshift(false);
        }
    }
}
