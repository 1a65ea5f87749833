/*
 * Defines status indicators and window-control buttons for the toolbar. The record indicator
 * recomputes its visibility from engine record and graph events, not from layout changes. Update
 * indicators register with the shared UpdateIndManager, whose half-second timer polls the task
 * manager and moves between None, Updating and Report. The current mode goes to the registered
 * button with the highest OwnerPriority and None goes to the rest. The close, fullscreen and
 * minimize buttons share a base that hides them by owner and by right-side layout.
 */
using System;
using System.Collections.Generic;
using TALSALIA.Engines;
using TALSALIA.Engines.MultiChannel;
using UIC.Actions;
using UIC.LeftSide;
using UIC.Managers;
using UIC.RightSide;
using UIC.Layouts;
using UIC.DialogPanels;
using UIC.PopupDialogs;

namespace UIC.UIElementModels.TopButtons
{
	//----------------------------------------------------------
	public class TopButtonRecordInd : TopButtonBase
	{
		public int OwnerPriority;

		public TopButtonRecordInd(IGroup group, TopButtonsParams prms, int ownerPriority)
			: base(group, prms)
		{
			OwnerPriority = ownerPriority;
			// The initial state is computed before the event subscriptions, so the indicator
			// starts out matching the recordings that already exist.
			UpdateVisible();
			StaticEngineEvents.UpdateRecordState += UpdateRecordState;
			GraphDescriptionListStorage._m.Changed += GraphDescriptionListChanged;
		}

		private void GraphDescriptionListChanged(BaseEngine.GraphID graphID)
		{
			UpdateVisible();
		}

		private void UpdateRecordState(BaseEngine.RecordProcessID graphid, BaseEngine.ERecordUpdateType state, string fname, TALSALIA.Scheduler.ESchedulerCommand finishCommand)
		{
			UpdateVisible();
		}

		/// <summary>
		/// Recomputes _bEnabled and calls ApplyVisible only when the value changed. With video or
		/// radio on the right side, the current graph is passed to both IsAnyRecordGraphs queries.
		/// If its description marks it as background playback, Invalid is passed instead. Example:
		/// Video2 with a background-playback current graph passes Invalid, and so does any other
		/// right-side mode.
		/// </summary>
		private void UpdateVisible()
		{
			if (_ButtonBaseParams == null) return;

			bool bNew = _bEnabled;
			BaseEngine.GraphID noBackgroundVideoGraph = BaseEngine.GraphID.Invalid();
			if (_ButtonBaseParams.OwnerAppWindow.RightSideManager != null)
			{
				var rsp = _ButtonBaseParams.OwnerAppWindow.RightSideManager.RightSideMode;
				if (rsp == ERightSideMode.Video2 || rsp == ERightSideMode.RadioOnRight || rsp == ERightSideMode.RadioOnTop2)
				{
					noBackgroundVideoGraph = GraphDescriptionListStorage._m.CurrentGraphID;
					if (noBackgroundVideoGraph.IsGood)
					{
						var d = GraphDescriptionListStorage._m.GetDescription(noBackgroundVideoGraph);
						if (d != null && !d.IsNotBackgroundPlayback)
							noBackgroundVideoGraph = BaseEngine.GraphID.Invalid();
					}
				}
			}
			_bEnabled = GraphDescriptionListStorage._m.IsAnyRecordGraphs(noBackgroundVideoGraph) || RecordIdCollection._m.IsAnyRecordGraphs(noBackgroundVideoGraph);
			if (_bEnabled != bNew)
			{
			   ApplyVisible();
			}
		}
		public override void OnDestroy()
		{
			StaticEngineEvents.UpdateRecordState -= UpdateRecordState;
			GraphDescriptionListStorage._m.Changed -= GraphDescriptionListChanged;
		}

		public override string GetImageName()
		{
			return "control_record";
		}
		public override string GetToolTipText()
		{
			return TALSALIA.Loc.g.GetString("Options_Record");
		}

		/// <summary>
		/// Left empty because this indicator's visibility is driven by record and graph events
		/// rather than by side-mode changes.
		/// </summary>
		public override void OnUpdateVisible(ELeftSideMode p, ERightSideMode vmp)
		{
		}

		public override void OnClick()
		{
			// Opens record information through the same action that the RecordInfo hotkey
			// triggers.
			ActionsManager._m.TryExecuteByKeycode(Actions.MenuHotKeysActions.Shortcuts.RecordInfo, true, true);
		}
	}

//----------------------------------------------------------
	public class TopButtonUpdateInd : TopButtonBase
	{
		public int OwnerPriority;

		/// <summary>
		/// The button starts hidden. Registering with the manager then applies the manager's
		/// current mode, which may still be None if another button has a higher priority.
		/// </summary>
		public TopButtonUpdateInd(IGroup group, TopButtonsParams prms, int ownerPriority)
			: base(group, prms)
		{
			OwnerPriority = ownerPriority;
			_bEnabled = false;
			ApplyVisible();
			UpdateIndManager._m.AddButton(this);
		}
		public override void OnDestroy()
		{
			UpdateIndManager._m.RemoveButton(this);
		}

		public override string GetImageName()
		{
			switch (UpdateIndManager._m._Mode)
			{
				case UpdateIndManager.EMode.Updating:
					return "menu_ind_update";
				case UpdateIndManager.EMode.Report:
					return "menu_ind_report";
			}
			return "menu_ind_update";
		}
		public override string GetToolTipText()
		{
			// Updating and Report both show the task manager's state text; any other mode gives an
			// empty tooltip.
			switch (UpdateIndManager._m._Mode)
			{
				case UpdateIndManager.EMode.Updating:
					return ExchangeHub.TaskManager._m.GetStateText();
				case UpdateIndManager.EMode.Report:
					return ExchangeHub.TaskManager._m.GetStateText();
			}
			return "";
		}

		public override void OnUpdateVisible(ELeftSideMode p, ERightSideMode vmp)
		{
		}
		/// <summary>
		/// Reached from the manager's timer thread, which is why the view's async tooltip refresh
		/// is used.
		/// </summary>
		internal void UpdateToolTipText()
		{
			_TopButtonView.ITopButtonView_ToolTipTextAsync();
		}
		/// <summary>
		/// _bEnabled is set on the calling thread, which may be the timer thread, while all view
		/// work is queued to the UI thread. Report and Updating follow the same path. Their icons
		/// differ only through GetImageName reading the manager's mode.
		/// </summary>
		internal void SetMode(UpdateIndManager.EMode mode)
		{
			switch (mode)
			{
				case UpdateIndManager.EMode.None:
					_bEnabled = false;
					TALSALIA.PlatformDepended.Sync.UIRunAsync(delegate
					{
						ApplyVisible();
					});
					break;
				case UpdateIndManager.EMode.Report:
					_bEnabled = true;
					TALSALIA.PlatformDepended.Sync.UIRunAsync(delegate
					{
						_TopButtonView.ITopButtonView_UpdateImage(false);
						ApplyVisible();
					});
					break;
				case UpdateIndManager.EMode.Updating:
					_bEnabled = true;
					TALSALIA.PlatformDepended.Sync.UIRunAsync(delegate
					{
						_TopButtonView.ITopButtonView_UpdateImage(false);
						ApplyVisible();
					});
					break;
			}
		}
		/// <summary>
		/// A click does nothing in None. In Updating or Report it switches the left side to the
		/// updating status panel and leaves the right side unchanged.
		/// </summary>
		public override void OnClick()
		{
			switch (UpdateIndManager._m._Mode)
			{
				case UpdateIndManager.EMode.Updating:
				case UpdateIndManager.EMode.Report:
					_ButtonBaseParams.OwnerAppWindow.IUIMainApi_SwitchMode(ELeftSideMode.UpdatingStatus, ERightSideMode.NoChange, new DlgPanelInitParams());
					break;
			}
		}
	}

	//--------------------------------------------------
	class UpdateIndManager
	{
		/// <summary>
		/// The single shared instance used by every update indicator. The constructor argument has
		/// no effect.
		/// </summary>
		public static UpdateIndManager _m = new UpdateIndManager(false);

		/// <summary>
		/// Report mode is kept only while the last task finish is less than this far in the past.
		/// </summary>
		private static TimeSpan MAX_DELAY_FOR_REPORT_IND = TimeSpan.FromSeconds(8);
		DateTime _ReportStartTime;

		/// <summary>
		/// Set to the window of the most recently added button. The timer reads this window's
		/// header, menu and search state.
		/// </summary>
		private UIC.AppWindows.AppWindow OwnerAppWindow;
		private List<TopButtonUpdateInd> _Buttons = new List<TopButtonUpdateInd>();
		private System.Timers.Timer _Timer;
		public EMode _Mode = EMode.None;

		public enum EMode
		{
			None,
			Updating,
			Report
		}
		public UpdateIndManager(bool test)
		{
		}
		/// <summary>
		/// Duplicate buttons are ignored. A new button first receives the current mode. The timer
		/// is then started if none exists, and priority selection reruns over all buttons.
		/// </summary>
		public void AddButton(TopButtonUpdateInd b)
		{
			lock (this)
			{
				if (_Buttons.IndexOf(b) < 0)
				{
					OwnerAppWindow = b._ButtonBaseParams.OwnerAppWindow;
					_Buttons.Add(b);
					b.SetMode(_Mode);
					EnableTimer();
					UpdateButtonsMode();
				}
			}
		}
		/// <summary>
		/// Removing the last button stops the timer. Otherwise the remaining buttons are re-ranked,
		/// so the next highest priority can take over the visible mode.
		/// </summary>
		public void RemoveButton(TopButtonUpdateInd b)
		{
			lock (this)
			{
				_Buttons.Remove(b);
				if (_Buttons.Count == 0)
					DisableTimer();
				else
					UpdateButtonsMode();
			}
		}

		/// <summary>
		/// Does nothing if the mode is unchanged. Entering Report stamps the start time, and any
		/// real change re-ranks the buttons. The only caller here is OnTimer, which already holds
		/// the lock.
		/// </summary>
		private void SetMode(EMode mode)
		{
			if (mode == _Mode) return;
			_Mode = mode;
			if (_Mode == EMode.Report)
				_ReportStartTime = DateTime.UtcNow;
			UpdateButtonsMode();
		}
		private void UpdateButtonsTooltip()
		{
			lock (this)
			{
				foreach (var i in _Buttons)
				{
					i.UpdateToolTipText();
				}
			}
		}
		/// <summary>
		/// lock(this) is re-entrant, so this method can also be called from AddButton, RemoveButton
		/// and OnTimer while they hold the same lock.
		/// </summary>
		private void UpdateButtonsMode()
		{
			lock (this)
			{
				if (_Mode == EMode.None)
				{
					foreach (var i in _Buttons)
					{
						i.SetMode(EMode.None);
					}
					return;
				}
				// в режиме Updating/Report, только одна кнопка может иметь видимый статус - 
				// другие скрываются
				// приоритеты, например при разных профилях и вариантах кнопок,
				// задается свойствами кнопок
				int nLowLevel = _Buttons[0].OwnerPriority;
				// Despite the variable names, the loop keeps the highest OwnerPriority. Only a
				// strictly greater value replaces the current pick, so on a tie the earliest-added
				// button wins. Example: priorities 1, 3, 3 means the second button shows the mode
				// and the other two get None.
				TopButtonUpdateInd bMinLevel = _Buttons[0];
				for (int i = 1; i < _Buttons.Count; i++)
				{
					if (nLowLevel < _Buttons[i].OwnerPriority)
					{
						nLowLevel = _Buttons[i].OwnerPriority;
						bMinLevel = _Buttons[i];
					}
				}
				foreach (var i in _Buttons)
				{
					i.SetMode((i == bMinLevel) ? _Mode : EMode.None);
				}
			}
		}
		/// <summary>
		/// Polling resumes only if some button is registered. OnPause stops it unconditionally.
		/// </summary>
		public void OnResume()
		{
			if (_Buttons.Count > 0)
			{
				EnableTimer();
			}
		}
		public void OnPause()
		{
			DisableTimer();
		}
		/// <summary>
		/// Creates the 500 ms polling timer only if none exists, so repeated calls still leave a
		/// single timer.
		/// </summary>
		private void EnableTimer()
		{
			if (_Timer == null)
			{
				_Timer = new System.Timers.Timer();
				_Timer.Interval = 500;
				_Timer.Elapsed += OnTimer;
				_Timer.Start();
			}
		}
		private void DisableTimer()
		{
			lock (this)
			{
				if (_Timer != null)
				{
					_Timer.Dispose();
					_Timer = null;
				}
			}
		}
		/// <summary>
		/// With the header hidden, being on the updating status screen or in search mode forces
		/// None. Otherwise any running task gives Updating, and tooltips are refreshed first when
		/// tooltips are possible. If no task runs and the mode is not None, the next mode is Report
		/// when reports exist and the last finish is under 8 seconds old; otherwise it is None.
		/// Example: reports present and last finish 5 s ago gives Report; at 9 s it gives None.
		/// </summary>
		private void OnTimer(object source, EventArgs e)
		{ // Запускается не UI-потоке
			lock (this)
			{
				var wnd = OwnerAppWindow;
				if (wnd == null)
					return;
				if (!wnd.AppWindowHeaderApi.IsVisible())
				{
					if (wnd.IUIMainApi_GetMenuMode() == ELeftSideMode.UpdatingStatus || wnd.IUIMainApi_IsSearchMode())
					{
						SetMode(EMode.None);
						return;
					}	
				}

				if (ExchangeHub.TaskManager._m.bAnyProcessesPresent)
				{
					if (TALSALIA.Customization.GlobalUI.bPossibleToolTips)
					{
						UpdateButtonsTooltip();
					}
					SetMode(EMode.Updating);
					return;
				}
				else if (_Mode != EMode.None)
				{
					//Если обновление перестаёт работать, то режим сразу переключается на Report или None 
					var dt = ExchangeHub.TaskManager._m.statusTimeOfLastFinishOrMax;
					SetMode((ExchangeHub.TaskReportManager._m.IsAnyReports && (DateTime.UtcNow - dt < MAX_DELAY_FOR_REPORT_IND)) ? EMode.Report : EMode.None);
					return;
				}
			}
		}
	}
	//----------------------------------------------------------
	public abstract class TopButtonWindowBase : TopButtonBase
	{
		/// <summary>
		/// Records whether the button belongs to the app header, which decides the hiding rule that
		/// DisableIfAppMenu applies.
		/// </summary>
		protected WindowButtonsHelper.EOwner _Owner;
		public TopButtonWindowBase(IGroup group, TopButtonsParams prms, WindowButtonsHelper.EOwner o) : base(group, prms)
		{
			_Owner = o;
		}
		public override void OnUpdateVisible(ELeftSideMode p, ERightSideMode vmp)
		{
			// Header-owned buttons start enabled only when the right side is NoneNone; buttons
			// with any other owner start enabled.
			_bEnabled = (_Owner != WindowButtonsHelper.EOwner.AppHeader) || (vmp == ERightSideMode.NoneNone);
			DisableIfAppMenu(vmp);
			ApplyVisible();
		}
		/// <summary>
		/// Can only clear _bEnabled, never set it. A button not owned by the header hides whenever
		/// the app header is visible, and that fact is stored in bUsedOtherButton. A header-owned
		/// button hides unless the right side is NoneNone or NoneExt2.
		/// </summary>
		protected void DisableIfAppMenu(ERightSideMode vmp)
		{
			if (_Owner != WindowButtonsHelper.EOwner.AppHeader)
			{
				bUsedOtherButton = _ButtonBaseParams.OwnerAppWindow.AppWindowHeaderApi.IsVisible();
				if (bUsedOtherButton)
				{
					_bEnabled = false;
				}
			}
			if (_Owner == WindowButtonsHelper.EOwner.AppHeader)
			{
				if (_ButtonBaseParams.OwnerAppWindow.RightSideManager.RightSideMode != ERightSideMode.NoneNone &&
					_ButtonBaseParams.OwnerAppWindow.RightSideManager.RightSideMode != ERightSideMode.NoneExt2)
				{
					_bEnabled = false;
				}
			}
		}
	}

	//----------------------------------------------------------
	public class TopButtonWindowClose : TopButtonWindowBase
	{
		public TopButtonWindowClose(IGroup group, TopButtonsParams prms, WindowButtonsHelper.EOwner owner)
			: base(group, prms, owner)
		{
		}
		public override string GetImageName()
		{
			return "window_close";
		}
		public override string GetToolTipText()
		{
			return "";
		}
		public override void OnUpdateVisible(ELeftSideMode p, ERightSideMode vmp)
		{
			bool bEnabled = true;

			if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_UWP_Win && _ButtonBaseParams.OwnerAppWindow.PlatformDependedWindowApi.IAppMainWindow_GetFullscreenMode() != PlatformDepended.EAppMainWindowFullScreenMode.Fullscreen)
			{// вне полного экрана эта кнопка становится недоступной, если есть кнопка "закрыть окно"  аналогичная по дейтсвию в системном меню
				bEnabled = false;
			}
			_bEnabled = bEnabled;
			DisableIfAppMenu(vmp);
			ApplyVisible();
		}

		public override void OnClick()
		{
			// The main window goes through the close-application dialog, while any other window is
			// closed asynchronously without a prompt.
			if (_ButtonBaseParams.OwnerAppWindow.WindowClassID == UIC.AppWindows.MultiAppWindow.EWCID.Main)
			{
				UIC.PopupDialogs.MessageBox.CloseApplicationDialog();
				return;
			}
			_ButtonBaseParams.OwnerAppWindow.AsyncCloseWindow();
		}
	}

	//----------------------------------------------------------
	public class TopButtonWindowFullscreen : TopButtonWindowBase
	{
		public TopButtonWindowFullscreen(IGroup group, TopButtonsParams prms, WindowButtonsHelper.EOwner owner)
			: base(group, prms, owner)
		{
		}
		public override string GetImageName()
		{
			return "window_fullscreen";
		}
		public override string GetToolTipText()
		{
			return "";
		}
		public override void OnUpdateVisible(ELeftSideMode p, ERightSideMode vmp)
		{
			// The three desktop Windows platforms always offer this button. Elsewhere it appears
			// only when Android picture-in-picture is possible for the window.
			if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_UWP_Win || 
				TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_WinUI3 ||
				TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_WPF)
			{
				_bEnabled = true;
			}
			else
			{
				_bEnabled = Actions.Items.AndroidPip.IsPossible(_ButtonBaseParams.OwnerAppWindow);
			}
			DisableIfAppMenu(vmp);
			ApplyVisible();
		}

		public override void OnClick()
		{
			// On Android the button enters picture-in-picture, and on every other platform it
			// executes the app-window fullscreen action.
			if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Android)
			{
				ActionsManager._m.Execute(EAction.AndroidPiP);
			}
			else
			{
				ActionsManager._m.Execute(EAction.AppWindowFullScreen);
			}
		}
	}

	//----------------------------------------------------------
	public class TopButtonWindowMinimization : TopButtonWindowBase
	{
		public TopButtonWindowMinimization(IGroup group, TopButtonsParams prms, WindowButtonsHelper.EOwner owner)
			: base(group, prms, owner)
		{
		}
		public override string GetImageName()
		{
			return "window_min";
		}
		public override string GetToolTipText()
		{
			return "";
		}
		public override void OnClick()
		{
			// Always targets the main window, whichever window owns the button. Visibility uses
			// the inherited base rule.
			UIC.AppWindows.AppWindowsManager.MainWindow.PlatformDependedWindowApi.IAppMainWindow_DoMinimization();
		}
	}
}
