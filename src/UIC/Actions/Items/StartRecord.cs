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
    /// Starts recording the current graph.
    /// </summary>
    public class StartRecord : BaseItemAction
    {
        public StartRecord() : base(EAction.StartRecord, EActionType.Record, "startrecord", "Action_StartRecord", MyKeycode.Unknown) { }

        public override void Execute(ExecuteParam p)
        {
            if (!MainStartRecordPoint(false, GetGraph(p)?.ID ?? GraphID.Current(), "", TimeSpan.Zero, TALSALIA.Scheduler.ESchedulerCommand.None))
                p.BoolResult = false;
        }
        /// <summary>
        /// Starts recording (or downloading) what the graph plays; errors are shown to the user.
        /// </summary>
        public static bool MainStartRecordPoint(bool isScheduler, GraphID graphID, string fileName, TimeSpan durationOr0, TALSALIA.Scheduler.ESchedulerCommand finalAction, bool download = false)
        {
            Graph g = graphID.IsCurrent ? Main.GetCurrentGraph() : Main.GetGraph(graphID);
            if (g == null)
                g = Main.GetCurrentGraph();
            var possible = g == null ? Record.EPossible.None : Record.IsPossibleRecord(g.ID);
            if ((possible & (download ? Record.EPossible.Download : Record.EPossible.Record)) == 0)
            {
                PlatformDepended.API.UiSounds?.PlayError();
                return false;
            }
            string fname = fileName;
            var id = Record.DoRecord(isScheduler, g, ref fname, durationOr0, finalAction, TALSALIA.Engines.Settings.CpcEnginesOptions.RecordFormat, out ERecordResult rr, download);
            if (rr != ERecordResult.OK)
            {
                TALSALIA.PlatformDepended.Dialogs?.ShowRecordErrorMessage(rr, fname);
                return false;
            }
            if (id != null)
                TALSALIA.Engines.MultiChannel.RecordIdCollection._m.Add(id);
            return true;
        }
    }
}
