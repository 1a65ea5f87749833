/*
 * Keeps a lock-guarded snapshot of the graph descriptions reported by the current engine, along
 * with the current graph ID, the main display rectangle and the maximum graph count. After
 * InitEvents registers RefreshGraphList2 with the back API's after-change-graph event, each graph
 * change pulls a fresh GraphDescriptionList, passes it to Main, the engines and
 * CurrentChannelStore, replaces the stored list and raises Changed. Query methods either scan
 * _List under the lock or work on the copy from GetGraphDescriptions. The static _m field holds a
 * shared instance.
 */
using TALSALIA.Engines.ProgEngine;
using NoPCL;
using System;
using System.Collections.Generic;

namespace TALSALIA.Engines.MultiChannel
{
    public class GraphDescriptionListStorage
	{
		/// <summary>
		/// Signature of Changed, which receives the current graph ID after each refresh.
		/// </summary>
		public delegate void ChangedHandler(BaseEngine.GraphID graphID);

		/// <summary>
		/// Copied from the engine list's m_MaxGraphsCount on each refresh that brings a non-null
		/// list, and 0 until then.
		/// </summary>
		private int _MaxCount;
		/// <summary>
		/// Main display edges as last reported by the engine; all four are set to 0 when the engine
		/// reports no list.
		/// </summary>
		public int m_MainDisplayLeft;
		public int m_MainDisplayTop;
		public int m_MainDisplayRight;
		public int m_MainDisplayBottom;

		public int Count
		{
			get { return _List.Count; }
		}

		public BaseEngine.GraphID CurrentGraphID
		{
			get { return _CurrentGraphID; }
		}

		public event ChangedHandler Changed;

		public int MaxGraphCount
		{
			get { return _MaxCount; }
		}

		/// <summary>
		/// Pair with DoneEvents; until InitEvents runs, the stored list changes only through
		/// ForceForNotEngineChannel or ClearAllGraphs.
		/// </summary>
		public void InitEvents()
		{
			EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi._BackApi.AfterChangeGraph_AddEvent(RefreshGraphList2);
		}
		public void DoneEvents()
		{
			EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi._BackApi.AfterChangeGraph_RemoveEvent(RefreshGraphList2);
		}

		/// <summary>
		/// A graphID flagged IsCurrent is first replaced by the stored current ID, read before the
		/// lock is taken; null means no stored description matches.
		/// </summary>
		public BaseEngine.GraphDescription GetDescription(BaseEngine.GraphID graphID)
		{
			if (graphID.IsCurrent)
				graphID = _CurrentGraphID;
			lock (this)
			{
				foreach (BaseEngine.GraphDescription d in _List)
					if (d.m_GraphID.Equals(graphID))
						return d;
			}
			return null;
		}

		/// <summary>
		/// Returns true when a graph that is not background playback currently shows channel id,
		/// optionally selecting it; a missing current graph gives false.
		/// </summary>
		public bool IsPresentGraphForChannel(BaseTypes.ChannelID id, bool bSetFocusIfFound)
		{
			if (_CurrentGraphID.IsInvalid)
				return false;
			// Walks a copy of _List taken under the lock; Main.GetGraph and Select run
			// inside the loop.
			foreach (BaseEngine.GraphDescription description in GetGraphDescriptions())
			{
				// Background playback graphs are skipped, as are descriptions whose graph Main no
				// longer returns.
				if (!description.IsNotBackgroundPlayback)
					continue;
				BaseEngine.Graph gr = Main.GetGraph(description.m_GraphID);
				if (gr == null)
					continue;
				BaseTypes.Channel0 channel = gr.GetCurrentChannel();
				if ((channel != null) && (channel.m_ID.CompareIDes(id) == 0))
				{
					if (bSetFocusIfFound)
						gr.Select();
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True if any stored BackgroundRecord description has an ID other than excludeGraph.
		/// </summary>
		public bool IsAnyRecordGraphs(BaseEngine.GraphID excludeGraph)
		{
			lock (this)
			{
				foreach (BaseEngine.GraphDescription d in _List)
					if ((d.m_Type == BaseEngine.GraphDescription.EType.BackgroundRecord) && !excludeGraph.Equals(d.m_GraphID))
						return true;
			}
			return false;
		}

		/// <summary>
		/// A fresh list, so callers can iterate without the lock while a refresh replaces _List.
		/// </summary>
		public List<BaseEngine.GraphDescription> GetGraphDescriptions()
		{
			List<BaseEngine.GraphDescription> _Res = new List<BaseEngine.GraphDescription>();
			lock (this)
			{
				if (_List != null)
					_Res.AddRange(_List);
			}
			return _Res;
		}

		/// <summary>
		/// Only DsChannel, FileAudio, FileVideo and FileTs graphs count, and the graph with
		/// excludeGraphID is ignored.
		/// </summary>
		public bool IsPresentNotEmptyGraphs(BaseEngine.GraphID excludeGraphID)
		{
			lock (this)
			{
				foreach (BaseEngine.GraphDescription d in _List)
				{
					if (d.m_GraphID.Equals(excludeGraphID))
						continue;
					if ((d.m_Type == BaseEngine.GraphDescription.EType.DsChannel) ||
						(d.m_Type == BaseEngine.GraphDescription.EType.FileAudio) ||
						(d.m_Type == BaseEngine.GraphDescription.EType.FileVideo) ||
						(d.m_Type == BaseEngine.GraphDescription.EType.FileTs))
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Runs the same refresh as the after-change-graph event, without that event firing.
		/// </summary>
		public void ForceForNotEngineChannel(BaseEngine.GraphID id)
		{
			RefreshGraphList2(id);
		}

		/// <summary>
		/// Order matters: the current ID is stored and Main, the engines and CurrentChannelStore
		/// are told before _List is replaced, and Changed fires last so handlers see the new list.
		/// Nothing happens while Main is closing.
		/// </summary>
		private void RefreshGraphList2(BaseEngine.GraphID updatedGraphID)
		{
			if (Main.IsClosing)
				return;
			BaseEngine.GraphDescriptionList list = null;
			if (Main.Engines.Current != null)
				list = Main.Engines.Current.Engine_GetGraphDescriptionList();
			// With no current engine or no list from it, an empty GraphDescriptionList is used,
			// and a null m_List leads to the clearing branch below.
			if (list == null)
				list = new BaseEngine.GraphDescriptionList();
			_CurrentGraphID = list.m_CurrentGraphID;
			Main.AddNewGraphsIfNeedAndSelectCurrent(list.m_List, list.m_CurrentGraphID);
			Main.Engines.OnSelectGraph(list.m_CurrentGraphID);
			CurrentChannelStore.OnUpdateGraphList(list.m_CurrentGraphID, list.m_List);
			if (list.m_List != null)
			{
				lock (this)
				{
					m_MainDisplayLeft = list.m_MainDisplayLeft;
					m_MainDisplayTop = list.m_MainDisplayTop;
					m_MainDisplayRight = list.m_MainDisplayRight;
					m_MainDisplayBottom = list.m_MainDisplayBottom;
					_MaxCount = list.m_MaxGraphsCount;
					// Clear and AddRange sit in one lock, so readers never see a half-filled list.
					_List.Clear();
					_List.AddRange(list.m_List);
				}
			}
			else
			{
				m_MainDisplayLeft = m_MainDisplayTop = m_MainDisplayRight = m_MainDisplayBottom = 0;
				// ClearAllGraphs also resets _CurrentGraphID to Invalid, overwriting the ID stored
				// above before Changed is raised.
				ClearAllGraphs();
			}
			if (Changed != null)
				Changed(_CurrentGraphID);
		}

		public void ClearAllGraphs()
		{
			lock (this)
			{
				_List.Clear();
				_CurrentGraphID = BaseEngine.GraphID.Invalid();
			}
		}

		/// <summary>
		/// For engines with at most one graph: graphPresent gives a single DsChannel description
		/// for gr, otherwise an empty array; max count is 1 either way.
		/// </summary>
		public static BaseEngine.GraphDescriptionList CreateDescriptionListForOneGraphEngine(BaseEngine.Graph gr, bool graphPresent)
		{
			BaseEngine.GraphDescriptionList list = new BaseEngine.GraphDescriptionList();
			list.m_CurrentGraphID = gr.ID;
			if (graphPresent)
			{
				list.m_MaxGraphsCount = 1;
				list.m_List = new BaseEngine.GraphDescription[1];
				list.m_List[0] = new BaseEngine.GraphDescription();
				list.m_List[0].m_Type = BaseEngine.GraphDescription.EType.DsChannel;
				list.m_List[0].m_GraphID = gr.ID;
				list.m_List[0].m_Type = BaseEngine.GraphDescription.EType.DsChannel;
				// Only for a media player graph are the current channel's ID and caption copied
				// in.
				if (gr.ID.IsMediaPlayer)
				{
					BaseTypes.Channel0 channel = gr.GetCurrentChannel();
					if (channel != null)
					{
						list.m_List[0].m_ChannelID = channel.m_ID;
						list.m_List[0].m_Caption = channel.m_Caption;
					}
				}
			}
			else
			{
				list.m_MaxGraphsCount = 1;
				list.m_List = new BaseEngine.GraphDescription[0];
			}
			return list;
		}

		/// <summary>
		/// Every method here touches it only under lock(this).
		/// </summary>
		private List<BaseEngine.GraphDescription> _List = new List<BaseEngine.GraphDescription>();
		private BaseEngine.GraphID _CurrentGraphID = BaseEngine.GraphID.Invalid();

		public static GraphDescriptionListStorage _m = new GraphDescriptionListStorage();
	}
}
