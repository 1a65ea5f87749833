/*
 * Tracks the record processes currently running, fed by StaticEngineEvents.FirstUpdateRecordState
 * once InitEvents has run. A Started update adds the ID unless an entry already matches by IsSame.
 * If the graph's stored description is a background record, it also shows a prompt with the file
 * name on the UI thread. Finished and Error updates remove the entry. All list access goes through
 * lock(this).
 */
using TALSALIA.Engines.ProgEngine;
using NoPCL;
using System;
using System.Collections.Generic;

namespace TALSALIA.Engines.MultiChannel
{
	public class RecordIdCollection
	{
		public void InitEvents()
		{
            StaticEngineEvents.FirstUpdateRecordState += OnUpdateRecordStateProc;
        }
        public void DoneEvents()
		{
            StaticEngineEvents.FirstUpdateRecordState -= OnUpdateRecordStateProc;
        }
        /// <summary>
        /// Caller must hold the lock; matching uses IsSame, not reference equality.
        /// </summary>
        private bool IsContains(BaseEngine.RecordProcessID id)
		{
			foreach (BaseEngine.RecordProcessID id1 in m_IDs)
				if (id1.IsSame(id))
					return true;
			return false;
		}
		public void Add(BaseEngine.RecordProcessID id)
		{
			lock (this)
			{
				if (IsContains(id))
					return;
				m_IDs.Add(id);
			}
		}
		/// <summary>
		/// Removes only the first entry that IsSame matches; an unknown ID is ignored.
		/// </summary>
		public void Remove(BaseEngine.RecordProcessID id)
		{
			lock (this)
			{
				for (int a = 0; a < m_IDs.Count; a++)
				{
					if (m_IDs[a].IsSame(id))
					{
						m_IDs.RemoveAt(a);
						return;
					}
				}
			}
		}

		/// <summary>
		/// One status per tracked record, in insertion order, gathered under the lock.
		/// </summary>
		public List<BaseEngine.RecordStatus> GetStatusAll()
		{
			List<BaseEngine.RecordStatus> _List = new List<BaseEngine.RecordStatus>();
			lock (this)
			{
				foreach (BaseEngine.RecordProcessID id in m_IDs)
					_List.Add(id.GetStatus());
			}
			return _List;
		}

		/// <summary>
		/// True if any tracked record belongs to a graph other than excludeGraph; an empty
		/// collection gives false.
		/// </summary>
		public bool IsAnyRecordGraphs(BaseEngine.GraphID excludeGraph)
		{
			lock (this)
			{
				foreach (BaseEngine.RecordProcessID id in m_IDs)
					if (!id.GetGraphID().Equals(excludeGraph))
						return true;
			}
			return false;
		}

        private void OnUpdateRecordStateProc(BaseEngine.RecordProcessID recID, BaseEngine.ERecordUpdateType state, string fname, Scheduler.ESchedulerCommand finishComand)
        {
            switch (state)
            {
                case BaseEngine.ERecordUpdateType.Started:
                    Add(recID);
                    BaseEngine.GraphDescription description = GraphDescriptionListStorage._m.GetDescription(recID.GetGraphID());
                    if (description != null)
                    {
                        if (description.m_Type == BaseEngine.GraphDescription.EType.BackgroundRecord)
                        {
                            // Queued on the UI thread without waiting, so the handler returns at
                            // once.
                            PlatformDepended.Sync.UIRunAsync(() => { PlatformDepended.Dialogs.ShowPromptDialog(fname); });
                        }
                    }
                    break;
                case BaseEngine.ERecordUpdateType.Finished:
                case BaseEngine.ERecordUpdateType.Error:
                    Remove(recID);
                    break;
            }
        }
        private List<BaseEngine.RecordProcessID> m_IDs = new List<BaseEngine.RecordProcessID>();

        public static RecordIdCollection _m = new RecordIdCollection();
    }
}
