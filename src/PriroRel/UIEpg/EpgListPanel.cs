/*
 * Shows the guide as a list: a vertical layout holds a toolbar on top and the list model's view
 * below it, and the panel passes commands, back presses and key navigation to one of the two.
 * CreateView builds the model and the toolbar, so the other members depend on it having run first.
 * AfterCreatePanel delays the model's AfterCreate through a background task and then returns to
 * the UI thread. The _bDestroed flag, set in OnBeforeDestroyView, stops that delayed call if the
 * view has been torn down by then. Left and right keys swap roles depending on RightMenuMode.
 */
using PriroRel.LeftSideForms;
using PriroRel.UIElements;
using System;
using System.Threading;
using System.Threading.Tasks;
using UIC;
using UIC.AppWindows;
using UIC.LeftSide;
using UIC.DialogPanels;
using Microsoft.Maui.Controls;
using UIC.UIElementModels;
using TALSALIA.Customization;
using UIC.RightSide.UicEpg;
using NoPCL;
using UIC.Actions;
using UIC.RightSide.Scheduler;

namespace PriroRel.UIEpg
{
	internal class EpgListPanel : BaseEpgVideoPanel, UIC.AppWindows.IUIKeyEvent
	{
		EpgListModel _EpgListModel;
		public EpgListModel EpgListModel => _EpgListModel;

		LeftSideForms.CaptionForms.LeftSideCaptionForms _Toolbar;
		bool _bDestroed;
		EpgSearchingImplementation _EpgSearchingImplementation;
		View _EpgItemsView;

		StackLayout _MainLayout = new StackLayout();
		StackLayout _ToolBarLayout = new StackLayout();

		public EpgListPanel(AppWindow wnd)
				: base(wnd)
		{
		}

		public override void AfterCreatePanel()
		{
			// The model's AfterCreate runs only after CreateView has returned. On platforms other
			// than Windows and Android there is an extra 500 ms wait before it is posted back to
			// the UI thread.
			_ = System.Threading.Tasks.Task.Run(() =>
			{
				if (!GlobalCPC.IsAnyWindowsCpcPlatform && GlobalCPC.CpcPlatform != ECpcPlatform.Android)
					System.Threading.Thread.Sleep(500);
					
				TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
				{
					// Skipped when the panel was destroyed while the call waited, because the
					// model's OnBeforeDestroy has already run by then.
					if (!_bDestroed)
						_EpgListModel.AfterCreate();
				});
			});
		}

		public override bool OnBackPressed(EBackType bt, bool isHardwareKey)
		{
			// Only the toolbar handles back; before CreateView has run the key is reported as
			// unhandled.
			return _Toolbar == null ? false : _Toolbar.OnBackPressed();
		}

		public override bool OnMenuButton(MenuEventParams menuEventParams, ref MenuListResult result)
		{
			// In menu mode the menu key opens the guide instead of a context menu. The key is also
			// consumed when the context menu is hidden, so nothing is shown.
			if (OwnerAppWindow.IUIMainApi_GetMenuMode() == ELeftSideMode.Menu)
			{
				UIC.Actions.Items.SwitchToGuide.ShowGuide(false);
				return true;
			}

			if (Manager.Current.IsHide(BaseCustom.EHideFlags.EpgContextMenu))
				return true;

			result.MenuMode = EMenuMode.EpgToolsMenu_List;
			result.TrySetCurrentChannelParams(OwnerAppWindow);
			return true;
		}

		public override View CreateView(MyBundle state)
		{
			_MainLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
			_MainLayout.VerticalOptions = LayoutOptions.FillAndExpand;
			_MainLayout.Children.Add(_ToolBarLayout);

			_EpgListModel = new EpgListModel(OwnerAppWindow, new MyStackLayoutGroup(_MainLayout), EpgListModel.EIntegrationMode.NormalGuide, null);

			_Toolbar = new LeftSideForms.CaptionForms.LeftSideCaptionForms(_ToolBarLayout, OwnerAppWindow, false, false, UIC.RightSide.ERightSideMode.EPG_List);

			_EpgItemsView = _EpgListModel.GetViewObject() as View;
			_EpgItemsView.VerticalOptions = LayoutOptions.FillAndExpand;
			_MainLayout.Children.Add(_EpgItemsView);

			_EpgItemsView = null;

			// Base setup runs after both views are in the layout; the toolbar's focus request is
			// then handed to the model so it can move focus up to the toolbar.
			BaseEpgOnCreate(true);
			_EpgListModel.InitToolbar(this, _Toolbar.Layout.RequestFocus);

			// Search text from the toolbar reaches the model's searcher through this object;
			// OnBeforeDestroyView unregisters it from the window's search manager.
			_EpgSearchingImplementation = new EpgSearchingImplementation(_Toolbar.Layout.SearchTextPanelController, OwnerAppWindow, this._EpgListModel.Searcher);
			_Toolbar.Layout.SearchTextPanelController.SetOwner(_EpgSearchingImplementation);

			return _MainLayout;
		}

		private void _MainLayout_SizeChanged(object sender, EventArgs e)
		{
			var h = (_MainLayout.Parent as Microsoft.Maui.Controls.View).Height;
			_MainLayout.HeightRequest = h;
			_EpgItemsView.HeightRequest = h - _MainLayout.Children[0].Height;
		}

		protected override void UpdateSchedulerList(object sender, EventArgs ar)
		{
			_EpgListModel.SendSimpleCommand(EUICSimpleCommands.UpdateSchedulerList);
		}

		public override void OnBeforeDestroyView()
		{
			// Set first, so a pending AfterCreate callback does nothing from here on.
			_bDestroed = true;
			OwnerAppWindow.AppWindowSearchManager.OnBeforeDestroySearchTextPanelModel(_EpgSearchingImplementation);
			_Toolbar.Layout.OnDestroy();

			_EpgListModel.OnBeforeDestroy();

			BaseEpgOnDestroy();
		}

		public override bool SendSimpleCommand(EUICSimpleCommands cmd)
		{
			// SearchMode is the only command the panel handles itself; every other command goes to
			// the model.
			if (cmd == EUICSimpleCommands.SearchMode)
			{
				_Toolbar.EnableSearchMode();
				return true;
			}

			return _EpgListModel.SendSimpleCommand(cmd);
		}

		public void AfterSearch()
		{
			// Search mode is switched off before focus is sent, so focus lands on the grid in its
			// normal state.
			_EpgListModel.SendSimpleCommand(EUICSimpleCommands.DisableSearchMode);
			_EpgListModel.SendSimpleCommand(EUICSimpleCommands.Focus); // -- direct to grid panel
		}

		protected override void OnTimer(object source, EventArgs e)
		{
			lock (this)
			{
			}
		}

		#region IUIKeyEvent members

		/// <summary>
		/// Right moves to the menu panel when the menu sits on the right, and to the toolbar
		/// otherwise; OnLeft mirrors this.
		/// </summary>
		public void IUIKeyEvent_OnRight()
		{
			if (Options.RightMenuMode)
			{
				OwnerAppWindow.IUIMainApi_SendSimpleCommand(EUICSimpleCommands.BackFocusToMenuPanel);
			}
			else
			{
				_Toolbar.Layout.RequestFocus();
			}
		}

		public void IUIKeyEvent_OnLeft()
		{
			if (!Options.RightMenuMode)
			{
				OwnerAppWindow.IUIMainApi_SendSimpleCommand(EUICSimpleCommands.BackFocusToMenuPanel);
			}
			else
			{
				_Toolbar.Layout.RequestFocus();
			}
		}

		public void IUIKeyEvent_OnFocus()
		{
			_Toolbar.Layout.RequestFocus();
		}
		#endregion
	}
}
