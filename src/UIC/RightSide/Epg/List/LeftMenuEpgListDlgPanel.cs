/*
 * Shows the EPG list in the left-menu area as a buttonless dialog panel titled Guide. An
 * EpgListModel built in the left-menu integration mode does the work. This panel passes it
 * creation, teardown, simple commands and the request for the list-mode view object.
 */
using ChList;
using TALSALIA;
using EPG.Data;
using System.Collections.Generic;
using System.Text;
using UIC.DialogPanels;
using UIC.MenuModels;
using UIC.RightSide.UicEpg;
using UIC.AppWindows;
using UIC.LeftSide;
using static UIC.DialogPanels.BaseDlgPanel;
using static UIC.RightSide.UicEpg.EpgListModel;
using static System.Net.Mime.MediaTypeNames;
using NoPCL;

namespace UIC.RightSide.Epg.List
{
	class LeftMenuEpgListDlgPanel : BaseDlgPanel
	{
		EpgListModel _EpgListModel;
		public LeftMenuEpgListDlgPanel(ContextParams cp) : base(cp)
		{
			this._EpgListModel = new EpgListModel(OwnerAppWindow, cp.Creator.RootGroup, EIntegrationMode.InPlaceOfLeftMenu, null);
		}
		public override void AfterCreateLeftPanel()
		{
			_EpgListModel.AfterCreate();
		}
		public override void BeforeDestroy()
		{
			_EpgListModel.OnBeforeDestroy();
			base.BeforeDestroy();
		}

		public override bool SendSimpleCommand(EUICSimpleCommands cmd)
		{
			return _EpgListModel.SendSimpleCommand(cmd);
		}

		/// <summary>
		/// заголовок панельки
		/// </summary>
		/// <returns></returns>
		public override string GetCaption()
		{
			return Loc.g.GetString("Guide");
		}
		public override bool IsNeedButtons()
		{
			return false;
		}

		public override object GetViewObjectForListMode()
		{
			return _EpgListModel.GetViewObject();
		}

		/// <summary>
		/// OK leaves the guide for the TV channel list. EPG mode is switched off and menu history
		/// cleared before the list is shown, and NoClose is returned so the panel is not closed the
		/// usual way.
		/// </summary>
		public override EResult DoSelfOK(bool isHardwareKey)
		{
			OwnerAppWindow.ChannelListState.SetEpgMode(false);
			OwnerAppWindow.MenuHistory.Clear();
			MenuPanelFunctions.ShowTvChannelList(OwnerAppWindow);
			return EResult.NoClose;
		}
	}
}
