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
    /// Downloads the playing VOD film or clip.
    /// </summary>
    public class DownloadVOD : BaseItemAction
    {
        public DownloadVOD() : base(EAction.DownloadVOD, EActionType.Record, "downloadvod", "Action_DownloadVOD", MyKeycode.Unknown) { }

        public override void Execute(ExecuteParam p)
        {
            if (!StartRecord.MainStartRecordPoint(false, GetGraph(p)?.ID ?? GraphID.Current(), "", TimeSpan.Zero, TALSALIA.Scheduler.ESchedulerCommand.None, true))
                p.BoolResult = false;
        }
    }
}
