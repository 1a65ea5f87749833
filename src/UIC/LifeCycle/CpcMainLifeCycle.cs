using TALSALIA.Engines;

namespace UIC.LifeCycle
{
	/// <summary>
	/// Hooks channel history and recording events into the app start, pause, resume and stop.
	/// </summary>
	public class CpcMainLifeCycle
	{
		public PauseResumeUiStateManager PauseResumeUiStateManager = new PauseResumeUiStateManager();


		/// <summary>
		/// Вызывается один раз при первом запуске Активности
		/// </summary>
		public virtual void OnStart()
		{
			TALSALIA.Engines.Storage.ChannelsHistory._m.OnStart(Options.CommonIni);
			StaticEngineEvents.PlaybackFinished += OnPlaybackFinishedProc;
		}

		#region OnPause/OnResume


		/// <summary>
		/// Вызывается перед тем как начнутся работать нативные обработчики (ф-ии) событий типа 'window.onfocus='
		/// В функции OnPause вызывается в конце, т.е. когда нет обработчиков
		/// </summary>
		public virtual void OnResume()
		{
			// Subscribes on each resume and OnPause unsubscribes the same two handlers; calls must
			// stay paired or handlers pile up and fire twice.
			StaticEngineEvents.UpdateRecordState += OnUpdateRecordStateProc;
			StaticEngineEvents.UpdateRecordState += TALSALIA.Scheduler.TALSALIAScheduler._m.OnUpdateRecordStateProc;

			TALSALIA.Scheduler.TALSALIAScheduler._m.Resume();
		}


		/// <summary>
		/// вызывается сразу после обработки всех нативных обработчиков событий
		/// </summary>
		public virtual void OnPause()
		{
			{
				// Handlers are removed before the scheduler pauses, so no record event reaches a
				// paused scheduler.
				StaticEngineEvents.UpdateRecordState -= OnUpdateRecordStateProc;
				StaticEngineEvents.UpdateRecordState -= TALSALIA.Scheduler.TALSALIAScheduler._m.OnUpdateRecordStateProc;
			}

			TALSALIA.Scheduler.TALSALIAScheduler._m.Pause();
		}

		#endregion OnPause/OnResume

		public virtual void OnStop()
		{
			TALSALIA.Engines.Storage.ChannelsHistory._m.OnExit(Options.CommonIni);
		}

		static readonly Random _Random = new Random();

		/// <summary>
		/// The end of a file of a file list (a list that offers Repeat): the next file plays, or
		/// another one at random with Shuffle; after the last file the list starts over only with
		/// Repeat.
		/// </summary>
		static void OnPlaybackFinishedProc(BaseEngine.GraphID graphID)
		{
			var ch = CurrentChannelStore.UI_GetCurrent_Channel();
			var tree = ChList.ChannelList._m?.GetCurrentTree();
			if (ch == null || tree == null || Main.IsClosing)
				return;
			ChList.Tree.EGroupType[] groups;
			if ((tree.Info_GetCaps(null, false, out groups) & ChList.EListCaps.Repeat) == 0)
				return;
			var files = tree.Enums_GetAllChannelsNodes();
			int i = files.IndexOf(tree.FindChannel(ch));
			if (i < 0)
				return;
			ChList.Node next;
			if (Options.bRandomNextChannelforLocals && files.Count > 1)
			{
				files.RemoveAt(i);
				next = files[_Random.Next(files.Count)];
			}
			else if (i + 1 < files.Count)
				next = files[i + 1];
			else if (Options.bRepeatAfterFinishOfList)
				next = files[0];
			else
				return;
			Main.SetCurrentChannel(new SetChannelParams(next, false));
		}

		/// <summary>
		/// Only a started recording refreshes the recorded files list; other states are ignored.
		/// </summary>
		static void OnUpdateRecordStateProc(BaseEngine.RecordProcessID recID
		                                    , BaseEngine.ERecordUpdateType state
		                                    , string fname
		                                    , TALSALIA.Scheduler.ESchedulerCommand finishComand)
		{
			switch(state)
			{
			case BaseEngine.ERecordUpdateType.Started:
				Providers.LocalFiles.RecordedFilesProvider.CreateListOrRefreshIfNeed();
				break;
			}
		}
	}
}
