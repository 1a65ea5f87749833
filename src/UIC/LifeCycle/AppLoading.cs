/*
 * Runs the start-up sequence behind the splash screen as a forward-only state machine. PrePreInit
 * and Preinit run first, then OnStart, which launches a "Loading" thread. That thread calls
 * StartApp once, creates a playback engine on WPF if needed, and sleeps out any added splash delay
 * while posting progress steps. It then starts the main activity on the UI thread. State changes
 * go through a locked compare-and-set. OnDestroy and the thread itself close splash updates
 * through a shared locked flag.
 */
using System;
using System.Threading;

using ProvidersEngine;
using TALSALIA;
using TALSALIA.Customization;


namespace UIC.LifeCycle
{

	public class AppLoading : IInitProgress
	{
		public interface IOwner
		{
			void SplashLoading_OnStep(bool additionDelay);
			void SplashLoading_AddDelayTime(int additionTime);
		}

		/// <summary>
		/// Loading phases in the order they are reached; each move goes through
		/// ChangeInitStateAndReturnPrev and happens only from the expected prior phase.
		/// </summary>
		enum EInitState
		{
			First,
			Preiniting,
			Preinited,
			WaitingInitAndStart,
			InitAndStartProcess,
			InitAndStartFinished,
		}

		/// <summary>
		/// Seconds of added splash delay, and also the number of splash steps and of sleeps per
		/// step in ThreadProc.
		/// </summary>
		const int DELAY_STEPS = 5;

		/// <summary>
		/// Factory passed to customization setup: PelroFen yields a pair of custom objects, and any
		/// other mode gives null for both.
		/// </summary>
		public static TALSALIA.Customization.BaseCustom CreateCustomMode(TALSALIA.Customization.EProgTVCustomMode mode,
		                                                                out TALSALIA.Customization.CpcEnginesBaseCustom cpcCustom)
		{
			switch (mode)
			{
			case TALSALIA.Customization.EProgTVCustomMode.PelroFen:
				cpcCustom = new UIC.Customization.PelroFenCustomCPC();
				return new UIC.Customization.PelroFenCustom();
			default:
				cpcCustom = null;
				return null;
			}
		}

		object _csInitState = new object();
		private EInitState _InitState = EInitState.First;

		Thread m_hThread;
		IOwner _Owner;
		bool _bSkipStartMainActivity = false;
		UIC.PlatformDepended.AppInfo _AppInfo;

		/// <summary>
		/// MinValue means no delay; OnStart with addDelay sets a deadline DELAY_STEPS seconds
		/// ahead.
		/// </summary>
		DateTime _WaitTime = DateTime.MinValue;
		/// <summary>
		/// Cleared by OnDestroy and by the loading thread before the main activity starts; once it
		/// is false, no more splash steps are posted.
		/// </summary>
		bool _IsPossibleUpdate = true;
		object _csIsPossibleUpdate = new object();

		public virtual void PrePrePreInit_InitFileSystem()
		{
			// Files, threads, timers and web access of the core; a platform may have set its own.
			if (NoPCL.API.Owner == null)
				NoPCLImp.NoPCLImplementation.Init(null);
			TALSALIA.PlatformDepended.Localization = new UICLocalization();
		}

		protected void PrePreInit(UIC.PlatformDepended.AppInfo info)
		{
			_AppInfo = info;
			// Only the first pass reads the version and sets up customization; _AppInfo is stored
			// in any state.
			if (_InitState == EInitState.First)
			{
				System.Console.WriteLine("Sp.PrePreInit");

				Helpers.AppVersion.Init(info.Version);
				TALSALIA.Customization.Manager.InitCustomization(info.PackageName, info.Name, info.LongName,
				                                        CreateCustomMode);

				OSDependedFirstPreinit();
			}
		}

		public void SetOwner(IOwner own)
		{
			_Owner = own;
		}

		public void Preinit()
		{
			System.Console.WriteLine("Sp.PreInit");
			if (_InitState == EInitState.First)
			{
				OSDependedInitEngineAPI();
				System.Console.WriteLine("Sp.MM.PreInit");
			}
			try
			{
				// Preinitialization2 is told whether this is the first pass; a repeat call finds a
				// later state and passes false.
				var firstState = ChangeInitStateAndReturnPrev(EInitState.First, EInitState.Preiniting);

				MainLifeCycle._m.Preinitialization2(firstState == EInitState.First);

				ChangeInitStateAndReturnPrev(EInitState.Preiniting, EInitState.Preinited);
			}
			catch(Exception ex)
			{
				// A failure is logged and swallowed, leaving the state at Preiniting. OnStart's
				// move to WaitingInitAndStart then does not happen, and the loading thread skips
				// StartApp.
				System.Console.WriteLine("Sp.MM.PreInit ex: " + ex.ToString());
			}

			Tools.StartupLog.stWriteLine("Sp.PreInit ok");
		}

		#region Функции для GetProVersionUrl

		public virtual string GetProVersionUrl()
		{
			return "";
		}
		#endregion Функции для GetProVersionUrl



		// Аварийно сбрасывает задержку
		public virtual void SkipDelay()
		{
			_WaitTime = DateTime.MinValue;
		}

		public virtual void OnStart(bool addDelay)
		{
			ChangeInitStateAndReturnPrev(EInitState.Preinited, EInitState.WaitingInitAndStart);

			_bSkipStartMainActivity = false;

			if (addDelay)
			{
				_WaitTime = DateTime.UtcNow + TimeSpan.FromSeconds(DELAY_STEPS);
				// A delayed start dereferences _Owner, so SetOwner must come first.
				_Owner.SplashLoading_AddDelayTime(DELAY_STEPS);
			}

			// The thread starts inside the lock that ThreadProc takes first, so its work waits
			// until OnStart leaves the lock.
			lock(_csSkipStartMainActivity)
			{
				m_hThread = new Thread(ThreadProc);
				m_hThread.Name = "Loading";
				m_hThread.Start();
			}
		}

		public void OnDestroy()
		{
			// По умолчанию не пропускать
			_bSkipStartMainActivity = false;

			lock(_csIsPossibleUpdate)
			{
				_IsPossibleUpdate = false;
			}
		}

		object _csSkipStartMainActivity = new object();

		public void InitProgress_AfterStep(bool additionDelay)
		{
			// Posted to the UI thread; the step is dropped there once splash updates are closed.
			TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
			{
				lock(_csIsPossibleUpdate)
				{
					if (_IsPossibleUpdate)
						_Owner.SplashLoading_OnStep(additionDelay);
				}
			});
		}

		/// <summary>
		/// Moves to newState only from old and returns the state seen before, so a caller can tell
		/// whether its move took effect.
		/// </summary>
		EInitState ChangeInitStateAndReturnPrev(EInitState old, EInitState newState)
		{
			lock(_csInitState)
			{
				var ret = _InitState;
				if (_InitState == old)
					_InitState = newState;
				return ret;
			}
		}

		#region Поток

		void ThreadProc()
		{
			lock (_csSkipStartMainActivity)
			{
				if (_bSkipStartMainActivity)
					return;

				Tools.StartupLog.stWriteLine("Init and start");

				// StartApp runs only after OnStart's move succeeded; any other state logs the
				// splash path and goes on to start the main activity.
				if (ChangeInitStateAndReturnPrev(EInitState.WaitingInitAndStart, EInitState.InitAndStartProcess) == EInitState.WaitingInitAndStart)
				{
					System.Console.WriteLine("Sp.MM.Start");
					TALSALIA.UicCPCMainManager.Parameters par = new UicCPCMainManager.Parameters();
					par.m_Dialogs = new TALSALIA.PEWrapper.MyUICDialogsInterface();
					// The channel base and lists (its constructor sets ChList.ChannelList._m; the
					// providers engine loads it).
					par.m_ChannelList = ChList.ChannelList._m ?? new UIC.ChannelList.CpcOwner.UiChannelList(ChList.ChannelList.GetDefaultChannelsPath());

					MainLifeCycle._m.StartApp(par, this);

					ChangeInitStateAndReturnPrev(EInitState.InitAndStartProcess, EInitState.InitAndStartFinished);
				}
				else
				{
					Tools.StartupLog.stWriteLine("Splash");
				}

				Tools.StartupLog.stWriteLine("MainActivity starting");
				MainLifeCycle._m.PreinitAudio();

				if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_WPF)
				{
					System.Console.WriteLine("Sp.MA Starting engine");
					BaseEngine.AboutEngineInfo info = TALSALIA.Engines.ProgEngine.EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi.GetAboutEngineInfo2();
					// Creates the engine on the UI thread and waits for it when there is no engine
					// info or its extended name lacks the "[cp]" marker.
					if ((info == null) || (info.m_ExtName.IndexOf("[cp]") < 0))
					{
						TALSALIA.PlatformDepended.Sync.UIRunSyncAndWait(() =>
						{

							TALSALIA.Engines.Main.CreatePlaybackWayEngineIfNeed(BaseTypes.DeviceID.Empty
							                                           , null,
							                                           BaseTypes.EPlayerWay.Normal,
							                                           false,
							                                           false);
						});
					}
					InitProgress_AfterStep(false);
				}

				System.Console.WriteLine("Sp.MA Starting");

				// Checked again after the slow start-up work above.
				if (_bSkipStartMainActivity)
					return;

				if (_WaitTime > DateTime.MinValue)
				{
					// Splits the remaining wait into DELAY_STEPS steps of DELAY_STEPS sleeps each.
					// With 5000 ms left, stepTimeInMs is 1000 and sleepTime is 200, giving 25
					// sleeps of 200 ms with a splash step after every five. A passed deadline
					// gives no sleep.
					int stepTimeInMs = (int)(_WaitTime - DateTime.UtcNow).TotalMilliseconds / DELAY_STEPS;
					if (stepTimeInMs > 0)
					{
						int sleepTime = stepTimeInMs / DELAY_STEPS;
						for(int i2 = 0; i2 < DELAY_STEPS && _IsPossibleUpdate; i2 ++)
						{
							for (int i1 = 0; i1 < DELAY_STEPS && _IsPossibleUpdate; i1++)
							{
								System.Threading.Thread.Sleep(sleepTime);
							}

							InitProgress_AfterStep(true);
						}
					}
				}

				// Splash steps stop before the main activity takes over.
				lock (_csIsPossibleUpdate)
				{
					_IsPossibleUpdate = false;
				}

				TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
				{
					// Takes the lock again on the UI thread, after the loading thread has released
					// it.
					lock (_csSkipStartMainActivity)
					{
						if (!_bSkipStartMainActivity)
						{
							StartMainActivity();
							System.Console.WriteLine("Sp.MA Started");
						}
					}
				});
			}
		}

		#endregion Поток

		#region OSDepended

		// Переопределяется
		protected virtual void OSDependedInitEngineAPI()
		{
		}

		protected virtual void OSDependedFirstPreinit()
		{
		}

		protected virtual void StartMainActivity()
		{
		}

		#endregion OSDepended
	}

}
