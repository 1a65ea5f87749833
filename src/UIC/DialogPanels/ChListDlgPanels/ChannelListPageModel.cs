/*
 * Channel-list page of the dialog panel system. It wraps a ChannelListModelController, which
 * builds and owns the list view, and forwards commands, node queries and teardown to it. The menu
 * caption is the current folder caption built from the default video panel caption. That caption
 * is pushed to the window again when the folder changes, or when a video mode change alters the
 * root caption. The video-mode subscription is added in AfterCreateLeftPanel and removed in
 * BeforeDestroy, so both must run, in that order.
 */
using System;
using TALSALIA;
using TALSALIA.Customization;
using static TALSALIA.Engines.Main;

using ChList;
using UIC.LeftSide;
using UIC.Layouts;

using UIC.UIElementModels;
using UIC.UIElementModels.CheckBox;
using UIC.UIElementModels.ComboBox;
using UIC.ChannelList;
using UIC.AppWindows;

namespace UIC.DialogPanels.ChListDlgPanels
{
	public class ChannelListPageModel : BaseDlgPanel
	{
		protected ChannelListModelController _ChannelListModelController;
		// data
		private String _RootCaption;
		#region creator
		#region creator
		#region BeforeSearch param
		/// <summary>
		/// bBeforeSearch only goes into the log line, and source may be null; it is passed to the
		/// controller as it is.
		/// </summary>
		public ChannelListPageModel(DlgPanelsFactory.CreateParams p, Boolean bBeforeSearch, IChNodesSource source = null)
			: base(new ContextParams(p.State, p.Creator, p.OwnerAppWindow))
		{
			UILog.Log("ChListPanel. Init bf=" + bBeforeSearch);

			// The root caption is cached so that OnVideoPanelChanged can tell whether it really
			// changed.
			_RootCaption = OwnerAppWindow.IUIMainApi_GetDefaultVideoPanelCaption();

			_ChannelListModelController = new ChannelListModelController(OwnerAppWindow, source);
			_ChannelListModelController.CreateView(p.Creator);

			// Each folder change makes the window show the caption of the new folder.
			_ChannelListModelController.OnChangeFolder += new NoPCL.SimpleEventHandler(delegate()
			{
				OwnerAppWindow.IUIMainApi_SetMenuCaption(GetCaption(), ToolBarLayoutCaptionModelController.ECaptionSource.ChannelList);
            });
		}
		public override void AfterCreateLeftPanel()
		{
			_ChannelListModelController.AfterCreate(IsNeedFocusAfterCreate(OwnerAppWindow), true);

			// Subscribed only once the left panel exists; BeforeDestroy removes this handler
			// again.
			OwnerAppWindow.ChangedVideoMode += new NoPCL.SimpleEventHandler(OnVideoPanelChanged);
		}
		#endregion
		#endregion
		public void OnVideoPanelChanged()
		{
			String s = OwnerAppWindow.IUIMainApi_GetDefaultVideoPanelCaption();
			// Mode events that leave the default caption the same are ignored, so the menu caption
			// is only rewritten on a real change.
			if (s != _RootCaption)
			{
				_RootCaption = s;
				OwnerAppWindow.IUIMainApi_SetMenuCaption(GetCaption(), ToolBarLayoutCaptionModelController.ECaptionSource.ChannelList);
			}
		}
		public override String GetCaption()
		{
			// The folder caption is built from the cached root caption, so it follows a new video
			// panel caption only after OnVideoPanelChanged has stored it.
			return OwnerAppWindow.ChannelListState.GetFolderCaption(_RootCaption);
		}
		#endregion
		public override Object GetViewObjectForListMode()
		{
			return _ChannelListModelController.RootMauiView;
		}
		#region SendSimpleCommand
		public override bool SendSimpleCommand(EUICSimpleCommands cmd)
		{
			return _ChannelListModelController.SendSimpleCommand(cmd);
		}
		#endregion
		#region OnMenuButton
		public override Boolean OnMenuButton(MenuEventParams menuEventParams, ref MenuListResult result)
		{
			// result is a ref parameter: when the channel-list option is hidden it keeps whatever
			// the caller passed in, yet true is still returned.
			if (!Manager.Current.IsHide(BaseCustom.EHideFlags.HideChannelListsOption))
				result = new MenuListResult(EMenuMode.ChannelListContext);
			return true;
		}
		#endregion
		#region container
		#region GetCurrentNodeIfChannelList
		public override Node GetCurrentNodeIfChannelList()
		{
			return _ChannelListModelController.GetCurrentNodeIfChannelList();
		}
		#endregion
		#region UpdateNodeIfChannelList
		public override void UpdateNodeIfChannelList(Node node)
		{
			_ChannelListModelController.UpdateNodeIfChannelList(node);
		}
		#endregion
		#region DoPanelOK
		public override EResult DoSelfOK(Boolean isHardwareKey)
		{
			// A hardware OK key opens the current channel; NoClose keeps the panel when that
			// succeeds and Normal is returned otherwise. Any other OK tries a back step in the
			// channel list state, and the panel stays open only when DoBack returns true.
			if (isHardwareKey)
			{
				if (OwnerAppWindow.OpenCurrentChannelAndClearDialogHistory())
					return EResult.NoClose;
				else
					return EResult.Normal;
			}
			else
			{
				if (!OwnerAppWindow.ChannelListState.DoBack())
					return EResult.Normal;

				return EResult.NoClose;
			}
		}
		#endregion
		#region OnEnter
		private void UpdateListCaption()
		{
		}
		#endregion
		#endregion

		public override void BeforeDestroy()
		{
			// A new delegate for the same instance method compares equal to the one added in
			// AfterCreateLeftPanel, so this removes it. The controller is torn down before the
			// base panel.
			OwnerAppWindow.ChangedVideoMode -= new NoPCL.SimpleEventHandler(OnVideoPanelChanged);
			_ChannelListModelController.BeforeDestroy();
			base.BeforeDestroy();
		}
	}
}
