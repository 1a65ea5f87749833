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
    /// Stops the records of the current graph.
    /// </summary>
    public class StopRecord : BaseItemAction
    {
        public StopRecord() : base(EAction.StopRecord, EActionType.Record, "stoprecord", "Action_StopRecord", MyKeycode.Unknown) { }

        public override void Execute(ExecuteParam p)
        {
            if (!StopRecords(GetGraph(p)))
                PlayError(p);
        }
        /// <summary>stops the records of the graph (null: all); false when none ran</summary>
        internal static bool StopRecords(Graph g)
        {
            bool any = false;
            foreach (var st in TALSALIA.Engines.MultiChannel.RecordIdCollection._m.GetStatusAll())
            {
                var id = st.m_RecordProcessID;
                if (id == null || (g != null && !id.GetGraphID().Equals(g.ID)))
                    continue;
                id.Stop();
                TALSALIA.Engines.MultiChannel.RecordIdCollection._m.Remove(id);
                any = true;
            }
            return any;
        }
    }
}
