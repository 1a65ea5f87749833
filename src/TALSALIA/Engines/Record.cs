/*
 * Checks whether a graph can record or download, and starts recordings. IsPossibleRecord combines
 * the global record switch, the timeshift file state and the graph's RecordPossibility into
 * EPossible flags. DoRecord resolves the target directory and file name, passes the billing limit
 * check, and then hands off to Graph.StartRecord. StartBackgroundRecordIfNeed calls DoRecord with
 * the configured name format and keeps any returned ID in RecordIdCollection.
 */
using ChList;
using TALSALIA.Customization;
using ExchangeHub;
using TALSALIA.Engines.MultiChannel;
using TALSALIA.Engines.ProgEngine;
using TALSALIA.Engines.Settings;
using Tools;
using TALSALIA.Scheduler;
using CrossPlatformCpp;
using NoPCLImp;
using System;
using BaseEngine;
using BaseTypes;

namespace TALSALIA.Engines
{
    public class Record
    {
        /// <summary>
        /// Values combine as flags, so a graph able to do both returns Record | Download, which is
        /// 3.
        /// </summary>
        [Flags]
        public enum EPossible
        {
            None = 0,
            Record = 1,
            Download = 2,
        }
        public static EPossible IsPossibleRecord(GraphID graphID)
        {
            BaseEngine.RecordPossibility rp = null;
            return IsPossibleRecord(graphID, ref rp);
        }

        /// <summary>
        /// A non-null rp skips the graph lookup and is used as given. When rp is null, it is filled
        /// from the graph and handed back through ref for reuse.
        /// </summary>
        public static EPossible IsPossibleRecord(GraphID graphID, ref BaseEngine.RecordPossibility rp)
        {
            if (!GlobalCPC.bRecordPossible)
                return EPossible.None;
            bool reqStorage = !HybridTimeShift._m.IsFileOld;
            // When the timeshift file is old, only VOD playback mode lets the check continue;
            // otherwise the result is None.
            bool reqOutput = Engines.CurrentChannelStore.IsVodPlaybackMode || !HybridTimeShift._m.IsFileOld;

            if (!reqStorage && !reqOutput)
                return EPossible.None;

            if (rp == null)
            {
                Graph gr;
                if (graphID.IsCurrent)
                    gr = Engines.Main.GetCurrentGraph();
                else
                    gr = Engines.Main.GetGraph(graphID);

                // A graph ID that no longer resolves falls back to the current graph.
                if (gr == null)
                    gr = Engines.Main.GetCurrentGraph();
                if (gr == null || gr.ID.IsInvalid)
                    return EPossible.None;


                if (rp == null)
                    rp = gr.GetRecordPossibility();
                if (rp == null)
                    return EPossible.None;
            }

            return (rp.m_bPossibleRecord ? EPossible.Record : EPossible.None) | (rp.m_bPossibleDownload ? EPossible.Download : EPossible.None);
        }

        public static RecordProcessID DoRecord(
            bool IsScheduler,
            Graph graph,
            ref string FileName,
            TimeSpan clipDurationOr0,
            ESchedulerCommand finalAction,
            string fnameFormat,
            out ERecordResult rr,
            bool needDownload

            )
        {
            // rr starts as Error, so any early null return that does not assign rr reports Error.
            rr = ERecordResult.Error;
            string destDir = PlatformDepended.FileSystem.GetRecordDirectoryAndAsk();
            // A null directory ends the call before any file name is generated.
            if (destDir == null)
                return null;
            NoPCL.PclFolder directory = new NoPCLImp.PclFolderImp(destDir);

            var ch = graph.GetCurrentChannel();
            // An empty FileName is generated from the format, the channel and its EPG item at UTC
            // now, and local time.
            if (string.IsNullOrEmpty(FileName))
            {
                Tools.RecordFileNameGenerator.EpgParams epgParams = null;
                if (ch != null)
                {
                    epgParams = EPG.EpgInstance.GetEpgItemForRecord(ch.m_ID, ChannelTime.UtcNow());
                }
                FileName = RecordFileNameGenerator._m.Make(fnameFormat, ch, epgParams, System.DateTime.Now);
            }

            // The limit check runs after name generation, so a refused licence returns
            // ProVersionLimit with FileName already filled.
            if (!PlatformDepended.AppBilling.CheckAndShowLimitMessage())
            {
                rr = ERecordResult.ProVersionLimit;
                return null;
            }

            PlatformDepended.FileSystem.RequestExternalStoragePermissionsIfNeed();
            // The download path returns null in all cases. rr becomes OK only when a clip download
            // takes over; otherwise it stays Error.
            if (needDownload)
            {
                if (ch != null)
                {
                    bool cancel;
                    if (ClipsDownloadManager.TryRecordOverClipDownload(graph, ch, out cancel))
                    {
                        rr = ERecordResult.OK;
                        return null;
                    }
                }
                return null;

            }
            else
            {
                // StartRecord receives FileName and writes the name it used back through out, so
                // the ref parameter shows the final name to the caller. The fourth argument is the
                // negation of IsScheduler, and finalAction is passed as its integer value.
                return graph.StartRecord(FileName, out FileName, ref rr, !IsScheduler, EnginesSettings.Record.m_AndroidMediaStoreMode,
                                        clipDurationOr0,
                                       (int)finalAction
                                       );


            }
        }

        /// <summary>
        /// Only graphs described as BackgroundRecord start recording; others are left alone. An
        /// engine of one graph (a system player) describes it as its channel graph: there the graph
        /// that played a background record request records. The start goes through DoRecord, so
        /// the licence check holds, and a failed start is shown.
        /// </summary>
        internal static void StartBackgroundRecordIfNeed(GraphID graphID, SetChannelParams prms)
        {

            var graphInfo = Engines.MultiChannel.GraphDescriptionListStorage._m.GetDescription(graphID);
            if (graphInfo != null && (graphInfo.m_Type == GraphDescription.EType.BackgroundRecord
                || (prms.SetChildChannelMode == ESetChildChannelMode.BackgroundRecord && GraphDescriptionListStorage._m.MaxGraphCount <= 1)))
            {
                string nowFileName = "";
                var graph = Engines.Main.GetGraph(graphInfo.m_GraphID);
                if (graph != null)
                {
                    // An empty name makes DoRecord generate one from RecordFormat, and the call is
                    // not a scheduler call, has no final action and does not download.
                    var id = DoRecord(false, graph, ref nowFileName, prms.RecordClipDuration, ESchedulerCommand.None, Engines.Settings.CpcEnginesOptions.RecordFormat, out ERecordResult rr, false);
                    // the licence refusal has shown its own message
                    if (rr != ERecordResult.OK && rr != ERecordResult.ProVersionLimit)
                        PlatformDepended.Dialogs?.ShowRecordErrorMessage(rr, nowFileName);
                    // Only starts that return an ID are tracked, so a failed start leaves
                    // RecordIdCollection unchanged.
                    if (id != null)
                        RecordIdCollection._m.Add(id);
                }
            }
        }

    }




}
