using System;
using Microsoft.Maui.Controls;
using UIC.AppWindows;
using UIC.Helpers;
using UIC.OSD.ChannelInfo;
using UIC.RightSide;

namespace PriroRel.OSD
{
	/// <summary>
	/// The timeshift bar of the channel info panel: it puts the bar in its zone, shows it when
	/// the playback has a timeshift and the user has not hidden it (the switch is shared by all
	/// panels), keeps it moving on the OSD timer and hands it the keys first.
	/// </summary>
	internal class ChannelInfoTimeShiftModel : UIC.OSD.ChannelInfo.Indicators.IIndicatorPause_OSDChannelInfo_Timeshift
	{
		static bool g_bTimeshiftVisible = true;
		static event Action g_VisibleChanged;

		public readonly AppWindow OwnerAppWindow;
		internal readonly TimeShiftTrackBarView _PanelTimeShiftBar;
		readonly Layout _Zone;
		readonly Func<bool> _IsEngineWorking;
		readonly TimeShiftVisibleState _VisibleState;
		readonly UIC.OSD.Timeshift.TimeShiftTimeWindow.OnChangedCurrentEpgEventByTimeshiftMovingHandler _OnEpgEventChanged;
		bool _bErrorState;
		UIC.OSD.ChannelInfo.Indicators.IIndicatorPause _IndicatorPause;

		public static void DoChangeTimeShiftVisible(bool visible)
		{
			g_bTimeshiftVisible = visible;
			g_VisibleChanged?.Invoke();
		}

		public static void ToggleTimeshiftVisible()
		{
			DoChangeTimeShiftVisible(!g_bTimeshiftVisible);
		}

		public ChannelInfoTimeShiftModel(Layout zone, UIC.OSD.Timeshift.TimeShiftTimeWindow.OnChangedCurrentEpgEventByTimeshiftMovingHandler onEpgEventChanged,
			Func<bool> isEngineWorking, bool isManualChannelInfo, AppWindow wnd)
		{
			OwnerAppWindow = wnd;
			_Zone = zone;
			_IsEngineWorking = isEngineWorking;
			_VisibleState = new TimeShiftVisibleState(isManualChannelInfo);
			_PanelTimeShiftBar = new TimeShiftTrackBarView(wnd, true) { HorizontalOptions = LayoutOptions.Fill };
			zone.Children.Add(_PanelTimeShiftBar);
			_OnEpgEventChanged = onEpgEventChanged;
			if (onEpgEventChanged != null)
				wnd.OSD.TimeShiftTimeWindow.OnChangedCurrentEpgEventByTimeshiftMoving += onEpgEventChanged;
			g_VisibleChanged += UpdateVisible;
			UpdateVisible();
		}

		public bool IsTimeShiftControlTrackingMode => OwnerAppWindow.OSD.TimeShiftTimeWindow.IsTrakingMode;

		void UpdateVisible()
		{
			var state = _VisibleState.GetTimeShiftBarVisibility(OwnerAppWindow);
			bool v = g_bTimeshiftVisible && !_bErrorState && _IsEngineWorking()
				&& OwnerAppWindow.OSD.TimeShiftTimeWindow.IsTimeshiftPressent
				&& (state == TimeShiftVisibleState.EVisibleState.Visible || state == TimeShiftVisibleState.EVisibleState.VisibleWithoutKeys);
			_PanelTimeShiftBar.Model.bEnabled = state != TimeShiftVisibleState.EVisibleState.VisibleWithoutKeys;
			if (_PanelTimeShiftBar.IsVisible != v)
			{
				_PanelTimeShiftBar.IsVisible = v;
				_IndicatorPause?.Update();
			}
		}

		public void SetIndicatorPause(UIC.OSD.ChannelInfo.Indicators.IIndicatorPause ip)
		{
			_IndicatorPause = ip;
		}

		public bool IsTimeShiftVisible() => _PanelTimeShiftBar.IsVisible;

		/// <summary>The pause button of the bar stands for the pause while the bar shows.</summary>
		public bool IsPauseInTimeShift() => _PanelTimeShiftBar.IsVisible && TALSALIA.Engines.HybridTimeShift._m.IsLastPausedState;

		public void _StateManager_UpdateTimeshiftVisibleAfterErrorChange(bool errorState)
		{
			_bErrorState = errorState;
			UpdateVisible();
		}

		public void OnTimer()
		{
			_PanelTimeShiftBar.Model.UpdateTime();
			UpdateVisible();
		}

		public void OnUpdateSize(ERightSideMode mode)
		{
			UpdateVisible();
			_PanelTimeShiftBar.Invalidate();
		}

		public bool OnKeypress(UICKeyEventArgs args, out bool result)
		{
			result = false;
			if (!_PanelTimeShiftBar.IsVisible || !_PanelTimeShiftBar.Model.bEnabled)
				return false;
			bool handled = false;
			_PanelTimeShiftBar.Model.MyKeyPressEventProc(this, args, ref handled);
			result = handled;
			return handled;
		}

		public void OnDestory()
		{
			g_VisibleChanged -= UpdateVisible;
			if (_OnEpgEventChanged != null)
				OwnerAppWindow.OSD.TimeShiftTimeWindow.OnChangedCurrentEpgEventByTimeshiftMoving -= _OnEpgEventChanged;
			_PanelTimeShiftBar.Model.OnDestroy2();
			_Zone.Children.Remove(_PanelTimeShiftBar);
		}
	}
}
