using System;
using EPG.Data;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using PriroRel.FtvAppWindows;
using PriroRel.MyViews;
using PriroRel.RightSideForms;
using UIC.AppWindows;
using UIC.LeftSide;
using UIC.RightSide.UicEpg;
using UIC.UIElementModels;

namespace PriroRel.UIEpg
{
	/// <summary>
	/// The right side with the programme guide as a grid of channels and times. In the TV
	/// variant the playing video and the focused programme's text stand above the grid. A timer
	/// keeps the "now" line moving; scheduler changes redraw the record marks.
	/// </summary>
	internal class EpgGridMainPanel : BaseEpgVideoPanel, EpgGridGraphicsViewMaui.IOwner
	{
		readonly VideoPanelsLayoutManagerBase _VideoLayoutOrNull;
		EpgGridPanelState _State;
		EpgGridChannelList _ChList;
		EpgGridGraphicsViewMaui _GridView;
		Grid _TvPlace;
		DescriptionLabel _EventText;
		bool _bDestroyed;

		public EpgGridMainPanel(AppWindow wnd, VideoPanelsLayoutManagerBase videoLayoutOrNull) : base(wnd)
		{
			_VideoLayoutOrNull = videoLayoutOrNull;
		}

		public override View CreateView(MyBundle state)
		{
			_State = new EpgGridPanelState(OwnerAppWindow);
			_State.UpdateZoom();
			_ChList = new EpgGridChannelList() { _State = _State };
			_GridView = new EpgGridGraphicsViewMaui(this, _ChList, OwnerAppWindow);
			var root = new DefaultFrameworkGrid("EpgGridMainPanel") { HorizontalOptions = LayoutOptions.Fill, VerticalOptions = LayoutOptions.Fill };
			if (_VideoLayoutOrNull != null)
			{
				root.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
				root.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(2, GridUnitType.Star) });
				var top = new DefaultFrameworkGrid("EpgGridTvRow") { ColumnSpacing = UIC.Dimentions.LeftRightBorder };
				top.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
				top.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
				_TvPlace = new DefaultFrameworkGrid("EpgGridTvPlace");
				_EventText = new DescriptionLabel() { Margin = new Thickness(UIC.Dimentions.LeftRightBorder), LineBreakMode = LineBreakMode.WordWrap };
				top.GridAdd(_TvPlace, 0, 0);
				top.GridAdd(_EventText, 1, 0);
				root.GridAdd(top, 0, 0);
				root.GridAdd(_GridView, 0, 1);
				_VideoLayoutOrNull.ITvPosition_Set(_TvPlace);
			}
			else
				root.GridAdd(_GridView, 0, 0);
			BaseEpgOnCreate(true);
			return root;
		}

		public override bool OnMenuButton(MenuEventParams menuEventParams, ref MenuListResult result)
		{
			result.MenuMode = EMenuMode.EpgToolsMenu_Grid;
			result.TrySetCurrentChannelParams(OwnerAppWindow);
			return true;
		}

		public override bool OnBackPressed(EBackType bt, bool isHardwareKey)
		{
			return _GridView != null && _GridView._CaptionPanel.OnBackPressed();
		}

		public override bool SendSimpleCommand(EUICSimpleCommands cmd)
		{
			if (_GridView == null)
				return false;
			switch (cmd)
			{
				case EUICSimpleCommands.Epg_UpdateZoom:
					_GridView.UpdateZoom();
					return true;
				case EUICSimpleCommands.Now:
					_GridView.DoNow();
					return true;
				case EUICSimpleCommands.Focus:
					(OwnerAppWindow as AppWindowForms)?.FocusManager?.DoRequestFocus(_GridView);
					return true;
				case EUICSimpleCommands.SearchMode:
					_GridView._CaptionPanel.EnableSearchMode();
					return true;
			}
			return false;
		}

		protected override void OnTimer(object source, EventArgs e)
		{
			TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
			{
				if (_bDestroyed)
					return;
				_State.DoUpdateNow();
				_GridView.Invalidate();
			});
		}

		protected override void UpdateSchedulerList(object sender, EventArgs ar)
		{
			TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
			{
				if (_bDestroyed)
					return;
				_GridView.RefreshChannelsAndEventsCanvasSize();
				_GridView.Invalidate();
			});
		}

		public void OnEventInFocus(EpgEvent ev)
		{
			if (_EventText == null)
				return;
			var text = ev?.GetDefaultEpgText(_ChList._LanguageID);
			_EventText.Text = ev == null ? "" : EpgEventItemModel.GetEventCaptionForList(ev, text) + "\n" + EpgEventItemModel.GetEventDescriptionForList(ev, text);
		}

		public void OnChannelWithoutEventsInFocus(EpgGridChannel ch)
		{
			if (_EventText != null)
				_EventText.Text = ch?.NodeCaption ?? "";
		}

		public override void OnBeforeDestroyView()
		{
			_bDestroyed = true;
			BaseEpgOnDestroy();
			_GridView?.OnBeforeDestroy();
			_VideoLayoutOrNull?.ITvPosition_Reset();
			_ChList?.DisposeItemsAndClear();
		}
	}
}
