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
