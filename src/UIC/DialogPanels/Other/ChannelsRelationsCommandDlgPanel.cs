/*
 * Left-side menu of channel-relation commands; each item's click forwards a simple command to the
 * owner window. Two flags shape the menu: _RelationMode chooses between the relations view and the
 * time-offset view, and _NotZeroMode follows the NoTasks/AnyTasks commands. SetRalationMode turns
 * the pair into item visibility and has the menu page re-lay itself out. Focus requests use
 * positions in _AllList, which match the index each MenuItemModel was built with.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UIC.UIElementModels;
using UIC.MenuModels;
using UIC.LeftSide;

namespace UIC.DialogPanels.Other
{
	public class ChannelsRelationsCommandDlgPanel:BaseDlgPanel
	{
		MenuItemModel _StrictAutoSet;
		MenuItemModel _NotStrictAutoSet;
		MenuItemModel _OffsetForAll;
		MenuItemModel _Reset;
		MenuItemModel _TimeOffetMode;
		MenuItemModel _Relations;
		/// <summary>
		/// List order matches the index passed to each MenuItemModel (0 to 5), so a list position
		/// can be handed directly to ILeftMenuPageOwnerApi_SetFocus.
		/// </summary>
		List<MenuItemModel> _AllList = new List<MenuItemModel>();
		bool _RelationMode;
		bool _NotZeroMode;

		/// <summary>
		/// focusedItem receives the position of the first visible item, or -1 when none is visible.
		/// </summary>
		public ChannelsRelationsCommandDlgPanel(ContextParams cp, ref int focusedItem):base(cp)
		{
			_StrictAutoSet = new MenuItemModel(this, 0, new UicMenuItem(OwnerAppWindow, TALSALIA.Loc.g.GetString("Strict auto set"), StrictAutoSetClick), -1);
			_NotStrictAutoSet = new MenuItemModel(this, 1, new UicMenuItem(OwnerAppWindow, TALSALIA.Loc.g.GetString("Not strict auto set"), NotStrictAutoSetClick), -1);
			_OffsetForAll = new MenuItemModel(this, 2, new UicMenuItem(OwnerAppWindow, TALSALIA.Loc.g.GetString("Offset for all"), OffsetForAllSetClick), -1);
			_Reset = new MenuItemModel(this, 3, new UicMenuItem(OwnerAppWindow, TALSALIA.Loc.g.GetString("Relation reset"), ResetClick), -1);

			_TimeOffetMode = new MenuItemModel(this, 4, new UicMenuItem(OwnerAppWindow, TALSALIA.Loc.g.GetString("Time offset table"), TimeOffetModeClick), -1);
			_Relations = new MenuItemModel(this, 5, new UicMenuItem(OwnerAppWindow, TALSALIA.Loc.g.GetString("Relations table"), RelationsClick), -1);

			_AllList.Add(_StrictAutoSet);
			_AllList.Add(_NotStrictAutoSet);
			_AllList.Add(_OffsetForAll);
			_AllList.Add(_Reset);
			_AllList.Add(_TimeOffetMode);
			_AllList.Add(_Relations);

			// Starts in relations mode with notZero false: the time-offset-table item is shown,
			// while strict, not-strict, offset-for-all and the relations-table item are hidden.
			SetRalationMode(true, false);
			focusedItem = FindFirstVisibleButton();
		}

		public override bool IsNeedButtons()
		{
			return false;
		}

		public override string GetCaption()
		{
			return TALSALIA.Loc.g.GetString("Channels Relations");
		}
		public override bool SendSimpleCommand(AppWindows.EUICSimpleCommands cmd)
		{
			switch (cmd)
			{
				// NoTasks and AnyTasks switch only the notZero flag and keep the current
				// relations/time-offset mode.
				case AppWindows.EUICSimpleCommands.NoTasks:
					SetRalationMode(_RelationMode, false);
					return true;

				case AppWindows.EUICSimpleCommands.AnyTasks:
					SetRalationMode(_RelationMode, true);
					return true;

				case AppWindows.EUICSimpleCommands.BackFocusToMenuPanel:
					// Focus goes back to the first visible item; with no visible item (-1) no
					// focus call is made.
					int icurr = FindFirstVisibleButton();
					if (icurr >= 0)
						Creator.LeftMenuPageOwnerApi.ILeftMenuPageOwnerApi_SetFocus(icurr);
					return true;
			}
			return base.SendSimpleCommand(cmd);
		}
		public override void BeforeDestroy()
		{
			_AllList.Clear();
			base.BeforeDestroy();
		}
		/// <summary>
		/// Linear scan of _AllList; -1 means every item is hidden.
		/// </summary>
		int FindFirstVisibleButton()
		{
			for(int i=0; i< _AllList.Count; i++)
			{
				if (_AllList[i].IsVisible())
					return i;
			}
			return -1;
		}
		private void StrictAutoSetClick()
		{
			OwnerAppWindow.IUIMainApi_SendSimpleCommand(AppWindows.EUICSimpleCommands.Relation_StrictAutoSet);
		}
		private void NotStrictAutoSetClick()
		{
			OwnerAppWindow.IUIMainApi_SendSimpleCommand(AppWindows.EUICSimpleCommands.Relation_NotStrictAutoSet);
		}
		private void ResetClick()
		{
			OwnerAppWindow.IUIMainApi_SendSimpleCommand(AppWindows.EUICSimpleCommands.Relation_Reset);
		}

		private void OffsetForAllSetClick()
		{
			OwnerAppWindow.IUIMainApi_SendSimpleCommand(AppWindows.EUICSimpleCommands.Relation_OffsetForAll);
		}

		/// <summary>
		/// Visibility rules: strict and not-strict auto set need relations mode and notZero; offset
		/// for all needs time-offset mode and notZero; exactly one of the two view-switch items is
		/// visible. The reset item is left unchanged.
		/// </summary>
		void SetRalationMode(bool en, bool notZero)
		{
			_RelationMode = en;
			_NotZeroMode = notZero;
			_StrictAutoSet.SetVisible(en && notZero);
			_NotStrictAutoSet.SetVisible(en && notZero);
			_OffsetForAll.SetVisible(!en && notZero);
			_TimeOffetMode.SetVisible(en);
			_Relations.SetVisible(!en);
			Creator.LeftMenuPageOwnerApi.ILeftMenuPageOwnerApi_UpdateAfterVisibleChange();
		}
		void TimeOffetModeClick()
		{
			// Switches to the time-offset view; the relations-table item (position 5) becomes
			// visible and receives focus.
			OwnerAppWindow.IUIMainApi_SendSimpleCommand(AppWindows.EUICSimpleCommands.Relation_TimeOffset);
			SetRalationMode(false, _NotZeroMode);
			Creator.LeftMenuPageOwnerApi.ILeftMenuPageOwnerApi_UpdateAfterVisibleChange();
			Creator.LeftMenuPageOwnerApi.ILeftMenuPageOwnerApi_SetFocus(_AllList.IndexOf(_Relations));
		}
		void RelationsClick()
		{
			// Switches back to the relations view and focuses the time-offset-table item (position
			// 4), which becomes visible.
			OwnerAppWindow.IUIMainApi_SendSimpleCommand(AppWindows.EUICSimpleCommands.Relation_RelationsMode);
			SetRalationMode(true, _NotZeroMode);
			Creator.LeftMenuPageOwnerApi.ILeftMenuPageOwnerApi_UpdateAfterVisibleChange();
			Creator.LeftMenuPageOwnerApi.ILeftMenuPageOwnerApi_SetFocus( _AllList.IndexOf(_TimeOffetMode));
		}
	}
}
