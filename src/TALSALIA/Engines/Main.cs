using System;
using System.Collections.Generic;
using BaseEngine;
using BaseEngine.VideoSurface;
using BaseTypes;
using TALSALIA.Engines.Settings;

namespace TALSALIA.Engines
{
	/// <summary>
	/// The engine facade: picks and creates the playback engine for each request (the native engine,
	/// LibVLC or a system player, through PlatformDepended.EnginesCreator), switches channels and
	/// files on it, and tells the UI what happened.
	/// </summary>
	public static class Main
	{
		public delegate void OnPlaybackHandler(Channel channel, string fname, ESetChildChannelMode mode);
		public delegate void OnCreatePlaybackEngineHandler(bool ok, EPlaybackEngineType playbackEngineType);
		public delegate void OnAfterChannelOrFileChangeHandler(GraphID graph, Channel ch, string fname, bool is_file, bool isCurrentChannel, bool usedEngine);
		public delegate void TryForecastVideoWindowHandler(bool isRadio);

		public static event OnPlaybackHandler OnSetChannelOrFile;
		public static event OnCreatePlaybackEngineHandler OnCreatePlaybackEngine;
		public static event OnAfterChannelOrFileChangeHandler OnAfterChannelOrFileChange;
		public static event TryForecastVideoWindowHandler TryForecastVideoWindowBeforeSetChannel;

		public static readonly CpcEngines Engines = new CpcEngines();
		public static IVideoWindow g_IVideoWindow;
		public static bool bForceShowChannelInfoModeInLastSetChannel;
		/// <summary>
		/// Marks in the common ini that a channel is opening, so a crash there skips it at the next start.
		/// </summary>
		public static readonly Storage.CrashChannelProtection CrashChannelProtection = new Storage.CrashChannelProtection();

		static bool _bClosing;
		static readonly Dictionary<int, IVideoWindowController> _VideoPanels = new Dictionary<int, IVideoWindowController>();

		public static EPlaybackEngineType EngineMode => Engines.CurrentType;
		public static bool IsClosing => _bClosing;
		public static bool IsProgEngineWorking => Engines.Current is ProgEngine.ProgDvbEngine2;
		public static bool IsChromecast => EngineMode == EPlaybackEngineType.Chromecast || EngineMode == EPlaybackEngineType.ChromecastPlus;
		public static bool IsExternalPlayer => EngineMode == EPlaybackEngineType.ExternalPlayer || EngineMode == EPlaybackEngineType.ExternalPlayerPlus || EngineMode == EPlaybackEngineType.ExternalPlayerAfterBack;

		/// <summary>
		/// Video of the current playback is shown inside the app (not radio, not cast or handed out).
		/// </summary>
		public static bool IsVideoInApp
		{
			get
			{
				if (!IsAnyPlayback() || IsChromecast || IsExternalPlayer)
					return false;
				var ch = CurrentChannelStore.UI_GetCurrent_Channel();
				return ch == null || ch.ChannelType != EChannelType.Radio;
			}
		}

		public static bool IsEqualizerPossible
		{
			get
			{
				bool spectr;
				return Engines.Current != null && Engines.Current.Engine_IsEqualizerPossible(out spectr);
			}
		}

		#region life cycle
		/// <summary>
		/// Opens the engine log once; true when it was opened by this call.
		/// </summary>
		public static bool StartLogsIfNeed()
		{
			if (Log.g_EngineLog != null)
				return false;
			Log.g_EngineLog = new Tools.Log(Tools.MyFolders.GetLogsPath(), "Engine.txt", CpcEnginesOptions.bLogEnabled);
			return true;
		}

		public static void Start3()
		{
			_bClosing = false;
			ProgEngine.ProgEngineWrapperManager.Init();
			if (ProgEngine.EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi != null)
				MultiChannel.GraphDescriptionListStorage._m.InitEvents();
			MultiChannel.RecordIdCollection._m.InitEvents();
			Storage.ChannelsHistory._m.InitEvents();
			Providers.LocalFiles.FileMetaDataReaderManager.Init();
			GraphPlaybackInfo.StartTimer();
		}

		public static void OnResume()
		{
			if (Engines.Current != null)
				Engines.Current.Engine_OnResume();
			GraphPlaybackInfo.StartTimer();
		}

		/// <summary>
		/// The app goes to the background: the engine keeps working only for what GetStopMode allows.
		/// </summary>
		public static void EngineSuspend()
		{
			GraphPlaybackInfo.StopTimer();
			if (Engines.Current != null)
				Engines.Current.Engine_OnSuspend(PlaybackEnginesManager.GetStopMode() == EStopMode.Background);
		}

		public static void Stop(bool closeEngine)
		{
			DnSetChannelOrFile(null, null);
			if (closeEngine)
				DestroyEngine();
		}

		public static void OnExit()
		{
			_bClosing = true;
			Storage.ChannelsCountersManager.OnExit();
			GraphPlaybackInfo.StopTimer();
			CrashChannelProtection.OnAppExit();
			DestroyEngine();
			if (ProgEngine.EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi != null)
				MultiChannel.GraphDescriptionListStorage._m.DoneEvents();
			MultiChannel.RecordIdCollection._m.DoneEvents();
			Storage.ChannelsHistory._m.DoneEvents();
			Providers.LocalFiles.FileMetaDataReaderManager.Done();
			ProgEngine.ProgEngineWrapperManager.Done();
		}

		static void DestroyEngine()
		{
			var e = Engines.Current;
			Engines.Set(null, EPlaybackEngineType.None);
			if (e != null)
			{
				try { e.Engine_Stop(); }
				catch (Exception ex) { Log.WriteLine("Engine_Stop " + ex.Message); }
			}
		}
		#endregion

		#region engines
		/// <summary>
		/// Creates the engine that would play this channel (or the default one) unless it already runs.
		/// </summary>
		public static bool CreatePlaybackWayEngineIfNeed(DeviceID dev, Channel ch, EPlayerWay way, bool isVod, bool force)
		{
			return CreateEngineIfNeed(PlaybackEnginesManager.GetEngineTypeByProvider(dev, ch ?? new Channel(), way, isVod), force);
		}

		static bool CreateEngineIfNeed(EPlaybackEngineType type, bool force)
		{
			if (!force && Engines.Current != null && !PlaybackEnginesManager.IsNeedDestroy(type))
				return true;
			DestroyEngine();
			string err = null;
			IBaseEngine e = null;
			bool ok = false;
			if (type != EPlaybackEngineType.None && PlatformDepended.EnginesCreator != null)
			{
				try
				{
					e = PlatformDepended.EnginesCreator.Engines_CreatePlaybackEngine(GraphID.Current(), type, ref err);
					ok = e != null && e.Engine_Init(EngineInitParams.Default, ref err, false);
				}
				catch (Exception ex)
				{
					err = ex.Message;
					ok = false;
				}
			}
			Log.WriteLine("CreateEngine " + type + (ok ? " ok" : " failed " + err));
			if (ok)
			{
				Engines.Set(e, type);
				lock (_VideoPanels)
					foreach (var kv in _VideoPanels)
						GetGraph(new GraphID(kv.Key))?.XtvGraph_SetVideoWindowController(kv.Value);
			}
			else if (e != null)
				try { e.Engine_Stop(); } catch { }
			OnCreatePlaybackEngine?.Invoke(ok, type);
			if (!ok && !string.IsNullOrEmpty(err) && PlatformDepended.Dialogs != null)
				PlatformDepended.Dialogs.ErrorMessageBox(err);
			return ok;
		}

		public static void BeforeUseDVBOnCurrentEngine()
		{
			CreateEngineIfNeed(PlaybackEnginesManager.IsPossible(EPlaybackEngineType.ProgDvbEngine), false);
		}

		public static void AddNewGraphsIfNeedAndSelectCurrent(GraphDescription[] list, GraphID current)
		{
			if (Engines.Current != null)
				Engines.Current.AddNewGraphsIfNeedAndSelectCurrent(list, current);
		}

		public static bool Engine_IsSubtitlesPossible()
		{
			return Engines.Current != null && Engines.Current.Engine_IsSubtitlesPossible();
		}

		public static bool Engine_IsAudioSwitchPossible()
		{
			return Engines.Current != null && Engines.Current.Engine_IsAudioSwitchPossible();
		}

		/// <summary>
		/// Binds a video panel to a graph; kept so that a later engine gets it too (null unbinds).
		/// </summary>
		public static void Engine_SetVideoPanelOfPlayer(GraphID graphID, IVideoWindowController panel)
		{
			lock (_VideoPanels)
			{
				if (panel == null)
					_VideoPanels.Remove(graphID.UnsafeID);
				else
					_VideoPanels[graphID.UnsafeID] = panel;
			}
			var g = GetGraph(graphID);
			if (g != null)
				g.XtvGraph_SetVideoWindowController(panel);
		}

		static IVideoWindowController GetVideoPanel(GraphID graphID)
		{
			IVideoWindowController panel;
			lock (_VideoPanels)
				_VideoPanels.TryGetValue(graphID.UnsafeID, out panel);
			return panel;
		}

		/// <summary>
		/// The engine asks for a new surface of a graph (e.g. after a player switch).
		/// </summary>
		public static void DoRequestRecreateOfSurface(GraphID graphID)
		{
			var panel = GetVideoPanel(graphID);
			if (panel != null)
				PlatformDepended.Sync.UIRunAsync(panel.IVideoWindowController_RequestRecreateOfSurface);
		}

		public static VideoSurfaceWrapper RequestSendOfSurface(GraphID graphID)
		{
			var panel = GetVideoPanel(graphID);
			return panel == null ? null : panel.IVideoWindowController_RequestResendOfSurface();
		}
		#endregion

		#region graphs
		public static Graph GetCurrentGraph()
		{
			return Engines.Current == null ? null : Engines.Current.Engine_GetCurrentGraph2();
		}

		public static Graph GetCurrentGraphForRedisign()
		{
			return GetCurrentGraph();
		}

		public static Graph GetGraph(GraphID id)
		{
			var e = Engines.GetEngineByIDOrCurrent(id);
			if (e == null)
				return null;
			return id.IsCurrent ? e.Engine_GetCurrentGraph2() : e.Engine_GetGraph(id);
		}

		public static bool IsCurrentGraphID(GraphID id)
		{
			if (id.IsCurrent)
				return true;
			var g = GetCurrentGraph();
			return g != null && g.ID.Equals(id);
		}

		public static bool IsAnyPlayback()
		{
			var p = CurrentChannelStore.CurrentPlaybackChannelParams;
			return p != null && p.IsPlayback && Engines.Current != null;
		}

		public static IEqualizerImplementation GetEqualizer(bool force, out bool isPossibleNow)
		{
			isPossibleNow = false;
			var g = GetCurrentGraph();
			return g == null ? null : g.XtvGraph_GetEqualizer(force, out isPossibleNow);
		}

		public static MediaProperties CurrentGraph_GetMediaInfo()
		{
			var g = GetCurrentGraph();
			return g == null ? null : g.GetMediaProperties(false);
		}

		public static List<StreamItem> CurrentGraph_GetAudioStreams(out int current)
		{
			current = -1;
			var g = GetCurrentGraph();
			return g == null ? new List<StreamItem>() : g.Graph_GetAudioStreams(out current);
		}

		public static List<StreamItem> CurrentGraph_GetSubtitles(out int current)
		{
			current = -1;
			var g = GetCurrentGraph();
			return g == null ? new List<StreamItem>() : g.Graph_GetSubtitles(out current);
		}

		public static Ratio CurrentGraph_GetAutoRatio()
		{
			var g = GetCurrentGraph();
			return g == null ? Ratio.Unknow() : g.VideoWindow_GetRatio();
		}
		#endregion

		#region set channel
		/// <summary>
		/// Plays (or stops) what the request names on the engine that fits it. Returns the graph that
		/// plays it, Invalid when nothing was started.
		/// </summary>
		public static GraphID SetCurrentChannel(SetChannelParams p)
		{
			if (p == null || p.Operation == SetChannelParams.EOperation.Unknow || _bClosing)
				return GraphID.Invalid();
			if (!p.IsPlayback)
			{
				StopPlayback(p);
				return GraphID.Current();
			}
			if (p.bForceShowChannelInfo)
				bForceShowChannelInfoModeInLastSetChannel = true;

			bool isFile = p.Operation != SetChannelParams.EOperation.Channel;
			bool isVod = p.bForceVodMode || p.VodNode != null;
			Channel ch = p.Channel;
			if (!isFile && ch == null)
				return GraphID.Invalid();
			// A protected channel asks for the parental password first; the dialog replays p.
			if (!isFile && !Storage.ParentControlBC._m.PCCheckChannel(ch, p))
				return GraphID.Invalid();

			EPlaybackEngineType type = isFile
				? PlaybackEnginesManager.IsPossible(PlaybackEnginesManager.GetPlaybackWayForFile(p.Url, IsAudioFile(p.Url)))
				: PlaybackEnginesManager.GetEngineTypeByProvider(ch.m_ID.m_DevID, ch, p.ForcePlaybackWay, isVod);
			TryForecastVideoWindowBeforeSetChannel?.Invoke(!isFile && ch.ChannelType == EChannelType.Radio);
			if (!CreateEngineIfNeed(type, false))
				return GraphID.Invalid();

			// counted while the old channel is still the current one: its position and skips are kept
			Storage.ChannelsCountersManager.OnSetChannel(ch, p.SetChildChannelMode);
			CrashChannelProtection.OnChannelStart();
			CurrentChannelStore.BeforeSetChannel(p);

			GraphID res;
			var engine = Engines.Current;
			try
			{
				if (isFile)
				{
					res = engine.Engine_PlaybackFile(p.Url, p.Operation == SetChannelParams.EOperation.FileSpeedTest, p.FileStartPosition, TimeSpan.Zero, TimeSpan.Zero)
						? (engine.Engine_GetCurrentGraph2()?.ID ?? GraphID.Current()) : GraphID.Invalid();
				}
				else
				{
					var f = new BaseEngineSetChannelParams(p.SetChildChannelMode);
					f.GraphID = p.GraphID;
					f.Channel = ch;
					f.UtcStartTime = p.utcTime;
					f.FileStartPosition = p.FileStartPosition;
					f.ForcePlaybackWay = p.ForcePlaybackWay;
					f.ProviderParams = GetProviderParams(f, p.ForcePlaybackWay);
					res = engine.Engine_SetChannel(f);
					p.IsChannelChanged = f.IsChannelChanged;
				}
			}
			catch (Exception ex)
			{
				Log.WriteLine("SetCurrentChannel " + ex);
				res = GraphID.Invalid();
			}
			if (res.IsInvalid)
			{
				CrashChannelProtection.OnStopChannel();
				return res;
			}

			CurrentChannelStore.OnSetChannel(p, res);
			Storage.RemoteControlPosition.OnSetChListPosition(p);
			AfterChangeGraphOfSystemPlayer(engine, res);
			if (!isFile)
				Record.StartBackgroundRecordIfNeed(res, p);
			OnSetChannelOrFile?.Invoke(ch, isFile ? p.Url : null, p.SetChildChannelMode);
			OnAfterChannelOrFileChange?.Invoke(res, ch, p.Url, isFile, IsCurrentGraphID(res), true);
			return res;
		}

		/// <summary>
		/// The native engine reports its graph changes itself; a system player's are announced here.
		/// </summary>
		static void AfterChangeGraphOfSystemPlayer(IBaseEngine engine, GraphID id)
		{
			if (engine is SystemPlayers.SystemPlayerEngineBase)
				ProgEngine.EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi?._BackApi.DoAfterChangeGraph(false, id);
		}

		static bool IsAudioFile(string fname)
		{
			string ext = System.IO.Path.GetExtension(fname ?? "").ToLowerInvariant();
			return ext.Length > 1 && Providers.LocalFiles.LocalFilesProviderBase.AUDIO_EXT.IndexOf(ext) >= 0;
		}

		/// <summary>
		/// The provider of the channel's device prepares what the engine needs to reach it (session,
		/// dynamic URL) in a copy of the channel, which the engine plays (the stored channel keeps its
		/// URL); a URL the source gives later is played when it comes. A channel of no provider is
		/// played from its own URL.
		/// </summary>
		static List<ProviderParams> GetProviderParams(BaseEngineSetChannelParams f, EPlayerWay way)
		{
			var list = new List<ProviderParams>();
			Channel ch = f.Channel;
			var prov = Providers.ProvidersManager._m == null ? null : Providers.ProvidersManager._m.FindProviderForDeviceID(ch.m_ID.m_DevID);
			if (prov == null)
				return list;
			f.Channel = ch.CloneMe();
			var op = new Providers.OTTBase.GetUrlBaseParams(f.GraphID, ch, f.Channel, f.UtcStartTime, way);
			var later = new PlayUrlWhenGiven(f, ch);
			prov.UpdateDynamicUrlBeforeOpenChannel(op, later, false);
			// (a source that gives its URLs, or a URL it gives later, may answer after the call)
			if ((prov.GetAvailableFunctions() & Providers.AvailableFunctions.DynamicUrl) != 0 || f.Channel.m_Url == Channel.CHANNEL_DELAYED_URL)
				later.Wait();
			if (prov.ProviderParams != null)
				list.Add(prov.ProviderParams.Clone());
			return list;
		}

		/// <summary>
		/// Takes the stream URL a source gives after the engine has started: until then the engine has
		/// the channel's "URL comes later" marker; then it plays the URL, if the channel is still the
		/// one of its graph.
		/// </summary>
		class PlayUrlWhenGiven : Providers.OTTBase.IGetUrlBaseCommandResult
		{
			readonly BaseEngineSetChannelParams m_Set;
			readonly Channel m_Stored;
			bool m_Given, m_Waiting;

			public PlayUrlWhenGiven(BaseEngineSetChannelParams set, Channel stored)
			{
				m_Set = set;
				m_Stored = stored;
			}

			public void Wait()
			{
				lock (this)
				{
					if (m_Given)
						return;
					m_Waiting = true;
					m_Set.Channel.m_Url = Channel.CHANNEL_DELAYED_URL;
				}
			}

			public void IGetUrlBaseCommandResult_OnFinish(Providers.Provider prov, Providers.OTTBase.GetUrlBaseParams prms, string url, Providers.OTTBase.EGetUrlBaseCommandResultUpdateFields updateFields)
			{
				bool play;
				lock (this)
				{
					m_Given = true;
					if (url != null)
						prms.CopyOfChannel.m_Url = url;
					play = m_Waiting && url != null;
				}
				if (play)
					PlatformDepended.Sync.UIRunAsync(() =>
					{
						if (_bClosing || CurrentChannelStore.UI_GetCurrent_Channel(m_Set.GraphID) != m_Stored)
							return;
						try
						{
							var engine = Engines.GetEngineByIDOrCurrent(m_Set.GraphID);
							if (engine != null)
								AfterChangeGraphOfSystemPlayer(engine, engine.Engine_SetChannel(m_Set));
						}
						catch (Exception ex) { Log.WriteLine("SetCurrentChannel later URL " + ex.Message); }
					});
			}
		}

		static void StopPlayback(SetChannelParams p)
		{
			var engine = Engines.Current;
			OnSetChannelOrFile?.Invoke(null, null, ESetChildChannelMode.Normal);
			if (engine != null)
			{
				var f = new BaseEngineSetChannelParams(ESetChildChannelMode.Normal);
				f.GraphID = p.Operation == SetChannelParams.EOperation.StopAll ? GraphID.Current() : p.GraphID;
				f.ProviderParams = new List<ProviderParams>();
				try { engine.Engine_SetChannel(f); }
				catch (Exception ex) { Log.WriteLine("Stop " + ex.Message); }
			}
			CrashChannelProtection.OnStopChannel();
			CurrentChannelStore.OnSetChannel(p, p.GraphID);
			Storage.RemoteControlPosition.OnSetChListPosition(p);
			AfterChangeGraphOfSystemPlayer(engine, p.GraphID);
			OnAfterChannelOrFileChange?.Invoke(p.GraphID, null, null, false, true, engine != null);
		}

		/// <summary>
		/// Plays the channel or file, or stops when both are null.
		/// </summary>
		public static GraphID DnSetChannelOrFile(Channel ch, string fname)
		{
			if (ch != null)
				return SetCurrentChannel(new SetChannelParams(ch, false));
			if (!string.IsNullOrEmpty(fname))
				return SetCurrentChannel(SetChannelParams.PlaybackAnyUrl(fname, false));
			if (Engines.Current == null && CurrentChannelStore.CurrentPlaybackChannelParams == null)
				return GraphID.Current();
			return SetCurrentChannel(SetChannelParams.ParamsForStopAll());
		}

		/// <summary>
		/// Switches the graph to one of the extra streams of its channel (by the stream's ID).
		/// </summary>
		public static void SwitchSubChannel(GraphID graphID, UInt16 id, bool showInfo)
		{
			var ch = CurrentChannelStore.UI_GetCurrent_Channel(graphID);
			if (ch == null)
				return;
			var coll = Tools.AdditionStreamUrlManager.GetAdditionStreamUrlCollecttion(ch, graphID, Tools.AdditionStreamUrlManager.EFilter.All);
			if (coll == null || coll.m_SubChannels == null)
				return;
			foreach (var s in coll.m_SubChannels)
			{
				if (s.m_ID != id)
					continue;
				var sub = ch.CloneMe();
				sub.m_Url = s.m_Url;
				var p = new SetChannelParams(sub, showInfo);
				p.GraphID = graphID;
				p.SetChildChannelMode = ESetChildChannelMode.Child;
				SetCurrentChannel(p);
				return;
			}
		}
		#endregion

	}
}
