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
    /// Record on/off for the current graph.
    /// </summary>
    public class SwitchRecord : BaseItemAction
    {
        public SwitchRecord() : base(EAction.SwitchRecord, EActionType.Record, "record", "Action_SwitchRecord", MyKeycode.MediaRecord) { }

        public override void Execute(ExecuteParam p)
        {
            var g = GetGraph(p);
            if (!StopRecord.StopRecords(g) && g != null)
                StartRecord.MainStartRecordPoint(false, g.ID, "", TimeSpan.Zero, TALSALIA.Scheduler.ESchedulerCommand.None);
        }
    }
}
