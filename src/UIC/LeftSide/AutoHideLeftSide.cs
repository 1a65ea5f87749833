/*
 * Hides the left-side menu after a period without key events while video plays, and feeds activity
 * to a sleep timer. Start creates a periodic timer (period argument 1000) whose OnTimer callback
 * compares the time since the last key event with the hide delay. OnKeyEvent resets that clock,
 * and registered processes keep pushing it forward. Lock mode, the virtual keyboard, radio
 * playback, the current panel modes and the mouse position can each veto hiding. The actual switch
 * is posted to the UI thread. LeftSideMode classifies menu modes, and MenuPanelResult carries one
 * boxed string, int or TimeSpan picked from a menu panel.
 */
using System;
using System.Collections.Generic;
using UIC.Managers;
using UIC.AppWindows;
using UIC.DialogPanels;
using UIC.PlatformDepended;
using TALSALIA.Engines;
using static TALSALIA.PlatformDepended;
using UIC.RightSide;
using UIC.MultiChannel;

using NoPCL;

namespace UIC.LeftSide
{
	public class AutoHideLeftSide
	{
		/// <summary>
		/// Receives every key and mouse event plus each tick, so sleep handling runs even when
		/// auto-hide never fires.
		/// </summary>
		private SleepTimerManager _SleepTimerManager = new SleepTimerManager();

		private NoPCL.Timer _Timer;
		private DateTime _LastEventTime;
		/// <summary>
		/// Keys are the objects passed to BeginSomeProcess and the value is ignored, so repeated
		/// Begin calls for one object collapse into one entry, and a single EndSomeProcess clears
		/// it.
		/// </summary>
		private Dictionary<object, int> _SomeProcesses = new Dictionary<object, int>();
		private bool _bLockButtonValue;

		/// <summary>
		/// Raised only when bLockButtonValue actually changes, with the new value.
		/// </summary>
		public EventHandler<bool> Changed;
		/// <summary>
		/// Static, so one flag is shared by every instance and blocks auto-hide in all of them
		/// through bLockMode.
		/// </summary>
		public static bool bAnyContextMenu = false;

		public bool bLockButtonValue
		{
			set
			{
                if (_bLockButtonValue != value)
                {
                    _bLockButtonValue = value;
					Changed?.Invoke(this, value);
                }
			}
			get
			{
				return _bLockButtonValue;
			}
		}

		/// <summary>
		/// True while anything holds the menu open: the lock button, any context menu, the right
		/// description panel or edit mode.
		/// </summary>
		public bool bLockMode
		{
			get
			{
				return bLockButtonValue || bAnyContextMenu || OwnerAppWindow.ChRightDescriptionPanelManager.IsVisible() || OwnerAppWindow.EditModeManager.Enabled;
			}
		}

		public DateTime LastEventTime
		{
			get
			{
				return _LastEventTime;
			}
		}

		AppWindow OwnerAppWindow;

		public AutoHideLeftSide(AppWindow o)
		{
			OwnerAppWindow = o;
		}

		/// <summary>
		/// Calling it again while running does nothing; the clock starts from now so the first hide
		/// waits a full delay.
		/// </summary>
		public void Start()
		{
			if (_Timer == null)
			{
				_LastEventTime = DateTime.UtcNow;

				_Timer = NoPCL.API.Owner.Timer_Create(1000, OnTimer, 0);
			}
		}

		public void Stop()
		{
			if (_Timer != null)
			{
				NoPCL.API.Owner.Timer_Destroy(_Timer);

				_Timer = null;
			}
		}

		public void BeginSomeProcess(object model)
		{
			_SomeProcesses[model] = 1;
		}

		public void EndSomeProcess(object model)
		{
			if (_SomeProcesses.ContainsKey(model))
				_SomeProcesses.Remove(model);
		}

		/// <summary>
		/// Key events both postpone hiding and count as activity for the sleep timer.
		/// </summary>
		public void OnKeyEvent()
		{
			_LastEventTime = DateTime.UtcNow;

			_SleepTimerManager.OnAnyEvent();
		}

		/// <summary>
		/// Mouse movement only counts for the sleep timer and does not postpone hiding; a mouse
		/// over the menu panel is checked separately on each tick.
		/// </summary>
		public void OnMouseMove()
		{
			_SleepTimerManager.OnAnyEvent();
		}

		void OnTimer()
		{
			DateTime now;
			ERightSideMode pm;

			// Serializes ticks that touch _LastEventTime and the process table.
			lock (this)
			{
				// Without in-app video the delay is TimeSpan.MaxValue, so the elapsed-time test
				// below can never succeed and the menu is never hidden.
				TimeSpan timeout = Main.IsVideoInApp ? Options.MenuAutoHideDelay : TimeSpan.MaxValue;

				now = DateTime.UtcNow;

				// Each tick with a running process sets the clock 3 seconds into the future, so
				// hiding can start no sooner than 3 seconds plus the delay after the last process
				// ends.
				if (_SomeProcesses.Count > 0)
				{
					_LastEventTime = now + TimeSpan.FromSeconds(3);
				}

				_SleepTimerManager.OnTimer(_LastEventTime, now);

				var api = OwnerAppWindow.RightSideManager;
				if (api != null)
				{
					// An open virtual keyboard restarts the delay on every tick, so the menu stays
					// up while it is shown.
					if (UIC.PlatformDepended.API.VirtKeyboard.IsVisible())
					{
						_LastEventTime = now;
						return;
					}

					if (now - _LastEventTime > timeout)
					{
						pm = OwnerAppWindow.IUIMainApi_VideoPanel_GetMode();
						
						// Example: with no lock, playback running and the right side in Video2,
						// hiding continues; in any other right-side mode it stops here.
						bool bNeedMenu =
							!bLockMode
								&&
							Main.IsAnyPlayback()
							&&
							(pm == ERightSideMode.Video2 || pm == ERightSideMode.NoneExt2)
							;

						if (PlaybackChannelTypeDetector.IsCurrentChannelInRadioMode)
						{
							// skip for radio mode
							bNeedMenu = false;
						}

						if (bNeedMenu)
						{
							ELeftSideMode l = OwnerAppWindow.IUIMainApi_GetMenuMode();

							// Only channel lists, the main menu and the updating status are hidden
							// automatically; other left-side modes stay until the user closes
							// them.
							if (l == ELeftSideMode.ChannelList_TvRadio
								||
								l == ELeftSideMode.ChannelList_Undelete
								||
								l == ELeftSideMode.Menu
								||
								l == ELeftSideMode.UpdatingStatus
								)
							{
								bNeedMenu = true;
							}
							else
							{
								bNeedMenu = false;
							}
						}

						if (bNeedMenu)
						{
							if (OwnerAppWindow.PanelsLayout.IsMouseInMenuPanel())
							{
								bNeedMenu = false;
							}
						}

						if (bNeedMenu)
						{
							// Restarts the delay at once, so later ticks don't post the switch
							// again while the UI thread handles it.
							OnKeyEvent();
							Sync.UIRunAsync(() =>
							{
								// In search mode the timer closes the search instead of the menu
								// and restarts the delay.
								if (OwnerAppWindow.IUIMainApi_IsSearchMode())
								{
									OwnerAppWindow.AppWindowSearchManager.OnCloseByTimer();
									_LastEventTime = now;
									return;
								}

								ERightSideMode pm2 = OwnerAppWindow.IUIMainApi_VideoPanel_GetMode();
								ELeftSideMode l = OwnerAppWindow.IUIMainApi_GetMenuMode();

								if (pm != ERightSideMode.RadioOnRight)
									if (pm != ERightSideMode.RadioOnTop2)
										if (l != ELeftSideMode.None)
											if (!LeftSideMode.IsNone(l))
												OwnerAppWindow.IUIMainApi_SwitchMode(ELeftSideMode.None, ERightSideMode.Video2, new DlgPanelInitParams(AnimationManager.EEffect.Fade));
							});
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Shared tests on ELeftSideMode values used by the menu code.
	/// </summary>
	public static class LeftSideMode
	{
		public static bool IsNone(ELeftSideMode e)
		{
			return e == ELeftSideMode.None || e == ELeftSideMode.NoneButHiding;
		}

		public static bool IsChannelList(this ELeftSideMode e)
		{
			switch (e)
			{
				case ELeftSideMode.ChannelList_TvRadio:
				case ELeftSideMode.ChannelList_Undelete:
				case ELeftSideMode.LeftMenuEpgList:
					return true;
			}
			return false;
		}

		public static bool IsOptionsOrMenu(ELeftSideMode l)
		{
			if (l == ELeftSideMode.Menu) 
				return true;

			// Apart from Menu, any mode with no bit of the __ChannelList_OR_Options mask counts as
			// options or menu.
			return (l & ELeftSideMode.__ChannelList_OR_Options ) == 0;
		}
	}
	/// <summary>
	/// Holds one value chosen in a menu panel, tagged with the kind of setting it belongs to.
	/// </summary>
	public class MenuPanelResult
	{
		public enum EType
		{
			Codepage,
			ServerSource,
			TimeZone,
			Bitrate,
			LnbType,
			Satellite
		}
		public EType Type;
		private object ValueO;
		/// <summary>
		/// The typed getters cast the single stored object, so reading it as a type other than the
		/// one it was stored with throws InvalidCastException.
		/// </summary>
		public string AsString
		{
			get
			{
				return (string)ValueO;
			}
			set
			{
				ValueO = value;
			}
		}
		public int AsInt
		{
			get
			{
				return (int)ValueO;
			}
			set
			{
				ValueO = value;
			}
		}
		public TimeSpan AsTimeSpan
		{
			get
			{
				return (TimeSpan)ValueO;
			}
			set
			{
				ValueO = value;
			}
		}

		public object Tag;
		/// <summary>
		/// Kept with the result so the caller can hand back state from before the choice.
		/// </summary>
		public object PrevStateBundle;

        public MenuPanelResult(EType t, int v)
		{
			Type = t;
			ValueO = v;
		}

		public MenuPanelResult(EType t, TimeSpan v)
		{
			Type = t;
			ValueO = v;
		}

        public MenuPanelResult(EType t, string v)
		{
			Type = t; 
			ValueO = v;
		}
	}
}
