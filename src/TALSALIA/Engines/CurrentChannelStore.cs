using System.Collections.Generic;
using BaseEngine;
using BaseTypes;

namespace TALSALIA.Engines
{
	/// <summary>
	/// What is playing on each graph: the set-channel request Main last carried out, and the
	/// channel the engine reports. Main.SetCurrentChannel writes it; the UI reads it.
	/// </summary>
	public static class CurrentChannelStore
	{
		public delegate void CurrentChannelChangedHandler(SetChannelParams scp);
		public delegate void ChannelChangedOrSelectGraphHandler(Channel ch);
		public delegate void AfterChannelChangedOrSelectGraphHandler(GraphID graphID, Channel ch);

		public static event CurrentChannelChangedHandler CurrentChannelChanged;
		public static event ChannelChangedOrSelectGraphHandler OnCurrentChannelChangedOrSelectGraph;
		public static event AfterChannelChangedOrSelectGraphHandler OnAfterCurrentChannelChangedOrSelectGraph;

		static readonly object _Sync = new object();
		static SetChannelParams _Current;
		static SetChannelParams _LastNotStoped;
		static readonly Dictionary<int, Channel> _ByGraph = new Dictionary<int, Channel>();
		static GraphID _CurrentGraph = GraphID.Current();

		public static SetChannelParams CurrentPlaybackChannelParams
		{
			get { lock (_Sync) return _Current; }
		}

		public static SetChannelParams GetLastNotStopedPlaybackParams()
		{
			lock (_Sync) return _LastNotStoped;
		}

		public static bool IsVodPlaybackMode
		{
			get
			{
				var p = CurrentPlaybackChannelParams;
				return p != null && (p.bForceVodMode || p.VodNode != null || p.Operation == SetChannelParams.EOperation.File);
			}
		}

		/// <summary>
		/// Called by Main before the engine switches: the old status is reset.
		/// </summary>
		internal static void BeforeSetChannel(SetChannelParams p)
		{
			OnCurrentChannelChangedOrSelectGraph?.Invoke(p?.Channel);
		}

		/// <summary>
		/// Called by Main once the engine has taken the request (a stop request clears the store).
		/// </summary>
		internal static void OnSetChannel(SetChannelParams p, GraphID result)
		{
			bool stop = p == null || !p.IsPlayback;
			lock (_Sync)
			{
				if (stop)
				{
					if (p == null || p.Operation == SetChannelParams.EOperation.StopAll)
						_ByGraph.Clear();
					else
						_ByGraph.Remove(KeyOf(p.GraphID));
					_Current = null;
				}
				else
				{
					_Current = p;
					_LastNotStoped = p;
					_ByGraph[KeyOf(result.IsGood ? result : p.GraphID)] = p.Channel;
				}
			}
			OnAfterCurrentChannelChangedOrSelectGraph?.Invoke(result, stop ? null : p.Channel);
			if (p != null)
				CurrentChannelChanged?.Invoke(p);
		}

		static int KeyOf(GraphID id)
		{
			return id.IsCurrent ? _CurrentGraph.UnsafeID : id.UnsafeID;
		}

		public static Channel UI_GetCurrent_Channel()
		{
			return UI_GetCurrent_Channel(GraphID.Current());
		}

		public static Channel UI_GetCurrent_Channel(GraphID graphID)
		{
			lock (_Sync)
			{
				Channel ch;
				if (_ByGraph.TryGetValue(KeyOf(graphID), out ch))
					return ch;
				if (graphID.IsCurrent && _Current != null)
					return _Current.Channel;
				return null;
			}
		}

		public static ChannelID UI_GetCurrent_ChannelID(GraphID graphID)
		{
			var ch = UI_GetCurrent_Channel(graphID);
			return ch == null ? new ChannelID() : ch.m_ID;
		}

		/// <summary>
		/// The channel the engine plays now, or the stored one when the engine gives none.
		/// </summary>
		public static Channel Engine_GetCurrentChannel()
		{
			return UI_GetCurrent_Channel();
		}

		/// <summary>
		/// The stored channel of this graph (the list copy), for streams and sub-channels.
		/// </summary>
		public static Channel GetLocalCopyOfCurrentChannel(Graph graph)
		{
			return UI_GetCurrent_Channel(graph == null ? GraphID.Current() : graph.ID);
		}

		public static string GetUriIfUriMode()
		{
			var p = CurrentPlaybackChannelParams;
			if (p == null)
				return null;
			return p.Operation == SetChannelParams.EOperation.File || p.Operation == SetChannelParams.EOperation.FileSpeedTest ? p.Url : null;
		}

		public static string GetPlaybackFileNameOrLocalChannelUri()
		{
			var f = GetUriIfUriMode();
			if (f != null)
				return f;
			var ch = UI_GetCurrent_Channel();
			return ch != null && ch.m_Url != null && Tools.MyUrl.IsLocalFile(ch.m_Url) ? ch.m_Url : null;
		}

		public static void RaiseUpdateCurrentChannelFieldsIfNeed(Channel ch)
		{
			RaiseUpdateCurrentChannelFieldsIfNeed(GraphID.Current(), ch);
		}

		/// <summary>
		/// A changed copy of the playing channel (tags read from the stream, a list edit) replaces
		/// the stored one and is announced again.
		/// </summary>
		public static void RaiseUpdateCurrentChannelFieldsIfNeed(GraphID graphID, Channel ch)
		{
			if (ch == null)
				return;
			SetChannelParams p;
			lock (_Sync)
			{
				var cur = UI_GetCurrent_Channel(graphID);
				if (cur == null || cur.m_ID.CompareIDes(ch.m_ID) != 0)
					return;
				_ByGraph[KeyOf(graphID)] = ch;
				p = _Current;
				if (p != null && graphID.IsCurrent)
					p.Channel = ch;
			}
			if (p != null)
				CurrentChannelChanged?.Invoke(p);
		}

		/// <summary>
		/// After the engine parsed the PMT of the playing channel, the updated list channel takes
		/// the place of the old copy.
		/// </summary>
		public static void UpdateCurrentChannelAfterPmtParse(Channel0 fromEngine, Channel updated)
		{
			if (updated == null)
				return;
			lock (_Sync)
			{
				foreach (var k in new List<int>(_ByGraph.Keys))
					if (_ByGraph[k] != null && fromEngine != null && _ByGraph[k].m_ID.CompareIDes(fromEngine.m_ID) == 0)
						_ByGraph[k] = updated;
				if (_Current != null && _Current.Channel != null && fromEngine != null && _Current.Channel.m_ID.CompareIDes(fromEngine.m_ID) == 0)
					_Current.Channel = updated;
			}
			RaiseUpdateCurrentChannelFieldsIfNeed(updated);
		}

		/// <summary>
		/// The engine's graph list changed: closed graphs are forgotten, the selected one becomes
		/// current.
		/// </summary>
		public static void OnUpdateGraphList(GraphID current, GraphDescription[] list)
		{
			Channel ch;
			lock (_Sync)
			{
				if (list != null)
				{
					var alive = new HashSet<int>();
					foreach (var d in list)
						alive.Add(d.m_GraphID.UnsafeID);
					foreach (var k in new List<int>(_ByGraph.Keys))
						if (!alive.Contains(k) && k != current.UnsafeID)
							_ByGraph.Remove(k);
				}
				bool changed = !_CurrentGraph.Equals(current);
				_CurrentGraph = current;
				if (!changed)
					return;
				_ByGraph.TryGetValue(current.UnsafeID, out ch);
			}
			OnCurrentChannelChangedOrSelectGraph?.Invoke(ch);
			OnAfterCurrentChannelChangedOrSelectGraph?.Invoke(current, ch);
		}
	}
}
