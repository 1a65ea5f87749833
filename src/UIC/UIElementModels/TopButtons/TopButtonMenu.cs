/*
 * Defines toolbar buttons that open a context menu in the owner window. On click the abstract base
 * builds the menu request from the button's view and the toolbar button size, then passes the mode
 * that the subclass's CalcMenuMode returns. The subclasses differ in which mode they pick and when
 * they show. A button placed on the left side shows only while the right side is in the NoneNone,
 * NoneExt2 or NoneExtOrRadio layout. The top-menu and channel-or-playback buttons also hide while
 * search mode is visible; the channel-list button shows whenever its mode is not None.
 */
using System.Collections.Generic;
using System.Text;
using UIC.AppWindows;
using UIC.LeftSide;
using UIC.RightSide;

namespace UIC.UIElementModels.TopButtons
{
	//----------------------------------------------------------
	// Основа для кнопок открывающих меню
	//----------------------------------------------------------
	public abstract class TopButtonMenuBase : TopButtonBase
	{
		/// <summary>
		/// Passed in by the top-menu and channel-or-playback buttons. LeftSide limits their
		/// visibility to the three None right-side layouts.
		/// </summary>
		public enum EContextMenuPlace
		{
			LeftSide,
			RightSide
		}
		/// <summary>
		/// The mode returned here is handed unchanged to the window's context-menu call on click.
		/// </summary>
		protected abstract EMenuMode CalcMenuMode();
		public TopButtonMenuBase(IGroup group, TopButtonsParams prms)
			: base(group, prms)
		{
		}
		/// <summary>
		/// Always false, so every menu opened from these buttons is marked as not coming from the
		/// keyboard.
		/// </summary>
		public static bool IsKeyBoardEvent
		{
			get { return false; }
		}
		public override void OnClick()
		{
			var prms = new MenuEventParams();
				prms.IsKeyboard = IsKeyBoardEvent;
				prms.View = _TopButtonView.ITopButtonView_GetView();
				prms.ButtonSize = Dimentions.ToolBarButtonSize;
			_ButtonBaseParams.OwnerAppWindow.IUIMainApi_DoContextMenu(prms, CalcMenuMode());
		}
	}

	//----------------------------------------------------------
	public class TopButtonTopMenuAsContextMenu : TopButtonMenuBase
	{
		private EContextMenuPlace _Place;
		public TopButtonTopMenuAsContextMenu(IGroup group, TopButtonsParams prms, EContextMenuPlace place)
			: base(group, prms)
		{
			_Place = place;
		}

		public override string GetImageName()
		{
			return "toolbar_menu";
		}
		public override string GetToolTipText()
		{
			return TALSALIA.Loc.g.GetString("Action_Menu");
		}
		protected override bool IsForceVisible()
		{
			return true;
		}
		protected override EMenuMode CalcMenuMode()
		{
			return EMenuMode.TopMainMenu;
		}
		public override void OnUpdateVisible(ELeftSideMode lsm, ERightSideMode rsm)
		{
			// Shows only while the app header is hidden, since this button stands in for the
			// header's main menu.
			var bEnabled = !_ButtonBaseParams.OwnerAppWindow.AppWindowHeaderApi.IsVisible();
			if (bEnabled && (_Place == EContextMenuPlace.LeftSide))
			{
				bEnabled = (rsm == ERightSideMode.NoneNone || rsm == ERightSideMode.NoneExt2 ||
							 rsm == ERightSideMode.NoneExtOrRadio);
			}
			// While search mode is visible, this button ends up hidden.
			if (bEnabled && (_ButtonBaseParams.OwnerAppWindow.AppWindowSearchManager.IsSearchModeVisible()))
			{
				bEnabled = _ButtonBaseParams.OwnerAppWindow.AppWindowSearchManager.IsNeedSearchOptionsButton();
				bEnabled = false;
			}
			_bEnabled = bEnabled;
			ApplyVisible();
		}

		public override void OnClick()
		{
			// The search manager gets the click first. If it reports that it handled the click, no
			// menu opens.
			if (_ButtonBaseParams.OwnerAppWindow.AppWindowSearchManager.OnMenu())
			{
				return;
			}
			base.OnClick();
		}
	}

	//----------------------------------------------------------
	public class TopButtonChannelListContextMenu : TopButtonMenuBase
	{
		public TopButtonChannelListContextMenu(IGroup group, TopButtonsParams prms) : base(group, prms)
		{
		}

		public override string GetImageName()
		{
			return "toolbar_menu_list";
		}
		public override string GetToolTipText()
		{
			return TALSALIA.Loc.g.GetString("List properties");
		}

		protected override bool IsForceVisible()
		{
			return true;
		}
		public override void OnUpdateVisible(ELeftSideMode p, ERightSideMode rsm)
		{
			// Visibility follows the menu mode alone: None hides the button, and any other mode
			// shows it.
			_bEnabled = CalcMenuMode() != EMenuMode.None;
			ApplyVisible();
		}

		/// <summary>
		/// In channel-list modes a menu is offered only when customization does not hide the
		/// channel-lists option. At the root list it gives the TV sources menu, with a history
		/// entry selected it gives the history menu, and otherwise the channel-list menu. VOD and
		/// VODInfo give the VOD menu. Every other left mode gives None, which hides the button.
		/// </summary>
		protected override EMenuMode CalcMenuMode()
		{
			ELeftSideMode m = _ButtonBaseParams.OwnerAppWindow.LeftSideManager.LeftSideMode;
			if (LeftSideMode.IsChannelList(m))
			{
				if ((!TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.HideChannelListsOption)))
				{
					if (_ButtonBaseParams.OwnerAppWindow.ChannelListState.IsRoot)
					{
						return EMenuMode.Fake_TvSources;
					}
					if (ChList.ChListHistoryTree.IsSelected())
					{
						return EMenuMode.HistoryContext;
					}
					return EMenuMode.ChannelListContext;
				}
				return EMenuMode.None;
			}

			if (m == ELeftSideMode.VOD || m == ELeftSideMode.VODInfo)
			{
				return EMenuMode.VodMenu;
			}
			return EMenuMode.None;
		}

	}

	//----------------------------------------------------------
	public class TopButtonChannelOrPlaybackContextMenu : TopButtonChannelListContextMenu
	{
		private EContextMenuPlace _Place;
		public TopButtonChannelOrPlaybackContextMenu(IGroup group, TopButtonsParams prms, EContextMenuPlace place)
			: base(group, prms) 
		{
			_Place = place;
		}

		public override string GetImageName()
		{
			return "toolbar_menu";
		}
		/// <summary>
		/// The right-side EPG modes take precedence, and grid and large grid share one menu.
		/// Outside those modes the channel menu is offered only while some playback exists.
		/// Example: a List right side with no playback gives None.
		/// </summary>
		protected override EMenuMode CalcMenuMode()
		{
			var m = _ButtonBaseParams.OwnerAppWindow.LeftSideManager.LeftSideMode;
			var rs = _ButtonBaseParams.OwnerAppWindow.RightSideManager.RightSideMode;
			switch (rs)
			{
			case ERightSideMode.EPG_Grid:
			case ERightSideMode.EPG_GridLarge:
				return EMenuMode.EpgToolsMenu_Grid;

			case ERightSideMode.EPG_List:
				return EMenuMode.EpgToolsMenu_List;
			}
			bool bp = TALSALIA.Engines.Main.IsAnyPlayback();
			if (bp)
				return EMenuMode.ChannelContext;
			return EMenuMode.None;
		}


		/// <summary>
		/// Replaces the inherited mode-only rule by adding the placement and search checks used by
		/// the top-menu button.
		/// </summary>
		public override void OnUpdateVisible(ELeftSideMode p, ERightSideMode rsm)
		{
			_bEnabled = CalcMenuMode() != EMenuMode.None;
			if (_bEnabled && (_Place == EContextMenuPlace.LeftSide))
			{
				_bEnabled = (rsm == ERightSideMode.NoneNone || rsm == ERightSideMode.NoneExt2 ||
							 rsm == ERightSideMode.NoneExtOrRadio);
			}
			if (_bEnabled && (_ButtonBaseParams.OwnerAppWindow.AppWindowSearchManager.IsSearchModeVisible()))
			{
				_bEnabled = _ButtonBaseParams.OwnerAppWindow.AppWindowSearchManager.IsNeedSearchOptionsButton();
				_bEnabled = false;
			}
			ApplyVisible();
		}

		public override string GetToolTipText()
		{
			return TALSALIA.Loc.g.GetString("Properties");
		}

	}
}
