/*
 * A dialog panel that shows the VOD film list with a status line under it and hands all loading
 * and opening to the shared UicVodManager. The manager is started once the left panel exists and
 * stopped before the page is destroyed. The processor reports back through the
 * IVodProcessorUIOwner methods. BeforeNewRequest shows a waiting text and cursor, FilesReceived
 * moves to the UI thread and reloads the list filtered by the current search text, and
 * FileDetailsReceived continues an open or description request according to its tag. The
 * _bIsWorking flag gates those callbacks and the simple commands.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UIC.Layouts;
using UIC.AppWindows;
using UIC.UIElementModels;
using VOD;
using UIC.LeftSide;
using UIC.UIElementModels.TopButtons;
using ExchangeHub;
using NoPCL;
using UIC.PlatformDepended;
using BaseTypes;
using UIC.DialogPanels;

namespace UIC.RightSide.UicVOD
{
	public class UicVodPage : BaseDlgPanel, UIElementModels.VodCollectionModel.IVodFilmsCollectionViewOwner, VodProcessor.IVodProcessorUIOwner
	{
		private UIElementModels.VodCollectionModel _VodCollectionModel;
		private LabelModel _StatusLine;

		/// <summary>
		/// True from AfterCreateLeftPanel until BeforeDestroy. While false, file-list callbacks are
		/// dropped and simple commands are only recorded in _DelayedCommand.
		/// </summary>
		private bool _bIsWorking;
		private VodSearchingImplementation _VodSearchingImplementation;

		private IVodSource _ParameterItem;

		/// <summary>
		/// When true, each focus command first asks the list for input focus and then sets the
		/// focused item.
		/// </summary>
		private bool _bNotSearchMode = true;

		/// <summary>
		/// Creation time of the panel. SetMouseWait ignores requests to show the waiting cursor
		/// within one second of it.
		/// </summary>
		private DateTime _UtcPanelTime = DateTime.UtcNow;

		/// <summary>
		/// Holds the last simple command received before the page started working; a later one
		/// overwrites an earlier one.
		/// </summary>
		private EUICSimpleCommands _DelayedCommand;
		/// <summary>
		/// Last cursor state passed to the mouse manager. IVodProcessorOwner_Progress also reads it
		/// to decide whether to show progress text.
		/// </summary>
		private bool _OldWaitState;

        /// <summary>
        /// Set in the constructor and cleared in BeforeDestroy. TopButtonVodInfo uses it to reach
        /// the focused item of the live page.
        /// </summary>
        internal static UicVodPage g_UicVodPageForSearch;

        public UicVodPage(ContextParams cp, DlgPanelInitParams p)
			: base(cp)
		{
            g_UicVodPageForSearch = this;
			_ParameterItem = p.ObjectParam as IVodSource;
			// Takes the search panel controller that VodLeftSideCaptionLayout stored on the
			// window's search manager, which pairs that search box with this page.
			_VodSearchingImplementation = new VodSearchingImplementation(OwnerAppWindow.AppWindowSearchManager.TakeCreatedButNotUsedSearchTextPanelController(), OwnerAppWindow, this);
			CreateViews();
		}

		private void CreateViews()
		{
			// The list, the divider and the status line are added to the root group in this order.
			_VodCollectionModel = new VodCollectionModel(this, Creator.RootGroup, this);

			UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);

			_StatusLine = new LabelModel(this, Creator.RootGroup, "", false, true, false);
			_StatusLine.SetMargin(Dimentions.RoundEdgesIndentation / 1, 0, Dimentions.RoundEdgesIndentation / 1, Dimentions.LeftRightBorder / 2);
		}

		public override void AfterCreateLeftPanel()
		{
			// The list model is initialised and _bIsWorking is set before StartUsing connects this
			// page as the UI owner, so callbacks arriving after the connection are not dropped by
			// the _bIsWorking checks.
			_VodCollectionModel.AfterInitPanel();
			_bIsWorking = true;
			UicVodManager.StartUsing(this, _ParameterItem);
		}

		public override void BeforeDestroy()
		{
            // The static reference and _bIsWorking are cleared first, so queued UI-thread
            // callbacks and top-button lookups skip this page while it is torn down. StopUsing
            // then disconnects the page from the processor without stopping the processor.
            g_UicVodPageForSearch = null;
			_bIsWorking = false;
			OwnerAppWindow.AppWindowSearchManager.OnBeforeDestroySearchTextPanelModel(_VodSearchingImplementation);

			_VodCollectionModel.BeforeDestroy();

			UicVodManager.StopUsing();

			base.BeforeDestroy();
		}

		public override string GetCaption()
		{
			// Uses the processor's current folder caption while a manager exists, and otherwise
			// the localised "VOD".
			if (UicVodManager._m != null)
			{
				return UicVodManager._m.VodProcessor.GetCurrentFolderCaption();
			}
			return TALSALIA.Loc.g.GetString("VOD");
		}

		public override bool IsNeedButtons()
		{
			return false;
		}

		public override bool IsCancelBackButton()
		{
			return true;
		}

		/// <summary>
		/// The back button moves the processor to the previous folder. It returns false when there
		/// is no manager or when DoBack reports no move.
		/// </summary>
		public override bool OnCancel()
		{
			if(UicVodManager._m == null)
				return false;

			return UicVodManager._m.DoBack();
		}

        public override bool SendSimpleCommand(EUICSimpleCommands cmd)
        {
            lock (this)
            {
                if (_VodCollectionModel == null)
                    return false;

                // Before AfterCreateLeftPanel the command is only recorded and is reported as
                // handled.
                if (!_bIsWorking)
                {
                    _DelayedCommand = cmd;
                    return true;
                }
                switch (cmd)
                {
                    case AppWindows.EUICSimpleCommands.FocusToLastItem:
                        if (_bNotSearchMode)
                        {
                            _VodCollectionModel.IVodCollectionModelView_RequestFucus();
                        }
                        // With an empty list this passes -1 as the focus index.
                        _VodCollectionModel.IVodCollectionModelView_SetFocusItem(_VodCollectionModel.IVodCollectionModelView_GetCount() - 1);
                        return true;

                    case AppWindows.EUICSimpleCommands.FocusToFirstItem:
                        if (_bNotSearchMode)
                        {
                            _VodCollectionModel.IVodCollectionModelView_RequestFucus();
                        }
                        _VodCollectionModel.IVodCollectionModelView_SetFocusItem(0);
                        return true;

                    case AppWindows.EUICSimpleCommands.BackFocusToMenuPanel:
                        if (_bNotSearchMode)
                        {
                            _VodCollectionModel.IVodCollectionModelView_RequestFucus();
                        }
                        // Re-applies the current focus index, so focus returns to the list without
                        // moving the selection.
                        _VodCollectionModel.IVodCollectionModelView_SetFocusItem(_VodCollectionModel.IVodCollectionModelView_GetFocusIndex());
                        return true;
                }
            }
            return false;
        }

        public override bool OnMenuButton(LeftSide.MenuEventParams menuEventParams, ref LeftSide.MenuListResult result)
        {
            if (_VodCollectionModel == null)
                return false;

            // The menu by keys takes the page's place: the focused film goes to it as the playing
            // one does, its details asked for first as the long press does.
            VodNode item = GetCurrentOfFirst();
            // GetCurrentOfFirst returns null for an empty list; then only the menu mode is set.
            if (item?.Item is VodFilm)
            {
                if (!item.IsReadyDescription())
                    UicVodManager._m.VodProcessor.RequestDetails(item, ERequestDetailsTag.None, TimeSpan.Zero);
                result.SetChannelParams = new TALSALIA.Engines.SetChannelParams(new DeviceIDWT { m_ID = VodProcessor.CurrentSourceDeviceID }, item);
            }

            result.MenuMode = EMenuMode.VodMenu;
            return true;
        }

		/// <summary>
		/// Reloads the list, filtered by the search text, so items already received stay visible.
		/// It then clears the wait cursor and shows the error text in the error colour.
		/// </summary>
		private void ShowErrorResult(string err)
		{
			if (_VodCollectionModel == null)
				return;

			List<VodNode> nodes = UicVodManager._m.VodProcessor.SearchInReceivedListOrTakeAll(_VodSearchingImplementation.CurrentText);
			_VodCollectionModel.ApplyList(FilmsReceiverParams.EListStep.LastItemsAppended2, false, nodes);
			SetMouseWait(false);

			_StatusLine.SetText(err);
			_StatusLine.SetErrorColor(true);
		}

		private void UpdateList(FilmsReceiverParams.EListStep step, bool IsFirst)
		{
			if (_VodCollectionModel == null)
				return;

			List<VodNode> nodes = UicVodManager._m.VodProcessor.SearchInReceivedListOrTakeAll(_VodSearchingImplementation.CurrentText);
			_VodCollectionModel.ApplyList(step, IsFirst, nodes);

			AfterUpdateLine();
		}

		/// <summary>
		/// The status line shows the item count in normal colour, which replaces a "Waiting" text
		/// or an earlier error.
		/// </summary>
		private void AfterUpdateLine()
		{
			if (_VodCollectionModel == null)
				return;

			string s = _VodCollectionModel.IVodCollectionModelView_GetCount().ToString();
			_StatusLine.SetText(s);
			_StatusLine.SetErrorColor(false);
		}


		/// <summary>
		/// A false result from OnItemClick plays the error sound. On success, any mode switch or
		/// playback is left to OnItemClick.
		/// </summary>
		public void IVodFilmsCollectionViewOwner_OnClick(VodNode item, bool isSame)
		{
			if (UicVodManager._m.OnItemClick(item, UicVodManager.EOpenMode.Open))
			{
			}
			else
				PlatformDepended.API.UiSounds.PlayError();
		}

		/// <summary>
		/// Requests missing details with tag None, so the reply only refreshes the status line. The
		/// menu opens at once without waiting for that reply.
		/// </summary>
		public void IVodFilmsCollectionViewOwner_OnLockPress(VodNode item)
		{
			if(!item.IsReadyDescription())
			{
				UicVodManager._m.VodProcessor.RequestDetails(item, ERequestDetailsTag.None, TimeSpan.Zero);
			}

			VodMenu.ShowLongPressMenu(OwnerAppWindow, item);
		}

		/// <summary>
		/// Selection matters only while the film info page exists; that page then shows the newly
		/// selected node.
		/// </summary>
		public void IVodFilmsCollectionViewOwner_OnSelect(VodNode item)
		{
			if (UicVodFilmInfoPage.g_DirectAccess != null)
			{
				UicVodFilmInfoPage.g_DirectAccess.OnSelect(item);
			}
		}
		#region IVodProcessorUIOwner Members

		public void IVodProcessorOwner_AfterStarted(string err)
		{
			if(string.IsNullOrEmpty(err))
				AfterUpdateLine();
			else
				ShowErrorResult(err);
		}

		/// <summary>
		/// Two guards apply here. A request to show the cursor within the first second is ignored,
		/// and a state equal to the last one is not sent again. Example: a request at 0.5 s leaves
		/// _OldWaitState false, so progress text is not shown for that load.
		/// </summary>
		private void SetMouseWait(bool waitMode)
		{
			if(waitMode && DateTime.UtcNow - _UtcPanelTime < TimeSpan.FromSeconds(1))
				return;

			if(_OldWaitState == waitMode)
				return;

			_OldWaitState = waitMode;
			OwnerAppWindow.MouseManager.SetWaitingCursor(waitMode);
		}

		public void IVodProcessorOwner_BeforeNewRequest(bool beforeNewChannels)
		{
			if (_VodCollectionModel == null)
				return;

			_VodCollectionModel.IVodCollectionModelView_BeforeRequest(beforeNewChannels);
			SetMouseWait(true);
			_StatusLine.SetText(TALSALIA.Loc.g.GetString("Waiting"));
			_StatusLine.SetErrorColor(false);
		}

		/// <summary>
		/// The flag is checked on the calling thread and again inside the UI-thread lambda, because
		/// the page can be destroyed before the lambda runs.
		/// </summary>
		public void IVodProcessorOwner_FilesReceived(FilmsReceiverParams p, bool IsFirst)
		{
			if(!_bIsWorking)
				return;

			TALSALIA.PlatformDepended.Sync.UIRunAsync(
				() =>
				{
					if(!_bIsWorking) // All is canceled or disposed amost close
						return;

					OwnerAppWindow.LeftSideManager.SetMenuCaption(UicVodManager._m.VodProcessor.GetCurrentFolderCaption());

                    // ShowErrorResult first applies the filtered list of items already received;
                    // an empty list is then applied with the reply's step and IsFirst value.
                    if (!string.IsNullOrEmpty(p.Error))
                    {
                        ShowErrorResult(p.Error);
                        _VodCollectionModel.ApplyList(p.Step, IsFirst, new List<VodNode>());
                    }
                    else
                    {
                        UpdateList(p.Step, IsFirst);
                        SetMouseWait(false);
                    }
						
				}
				);
		}

		/// <summary>
		/// Progress text is added only while the waiting cursor is shown.
		/// </summary>
		public void IVodProcessorOwner_Progress(string progress)
		{
			if(_OldWaitState)
				_StatusLine.SetText(TALSALIA.Loc.g.GetString("Waiting") + " " + progress);
		}

		/// <summary>
		/// Открытие элемента после получения полностью его данных (уже есть описание).
		/// Или отображения описания - при попытке открыть элемент без описания. 
		/// </summary>
		/// <param name="film"></param>
		/// <param name="tag"></param>
		public void IVodProcessorOwner_FileDetailsReceived(VodNode film, ApiCommandErrorArgs args, ERequestDetailsTag tag)
		{
			SetMouseWait(false);

			// A CANCELED result is treated like NoError, so the request still continues by its
			// tag.
			if(args.Type != ApiCommandErrorArgs.EType.NoError && args.Type != ApiCommandErrorArgs.EType.CANCELED)
			{
				ShowErrorResult(args.GetSomeText());
				return;
			}

			// OnItemClick sends ForOpen and OpenVodInfo sends ForDescription; the ForOpen and
			// ForSerialsInfo cases re-run OnItemClick, which now finds the data ready. ForOpen
			// skips the status refresh.
			switch(tag)
			{
				case ERequestDetailsTag.ForSerialsInfo:
					AfterUpdateLine();
					UicVodManager._m.OnItemClick(film);
					break;
				case ERequestDetailsTag.ForDescription:
					AfterUpdateLine();
					UicVodManager._m.OpenVodInfo(film);
					break;
				case ERequestDetailsTag.ForOpen:
					UicVodManager._m.OnItemClick(film);
					break;
				case ERequestDetailsTag.None:
					AfterUpdateLine();
					break;
			}
		}

		#endregion
		/// <summary>
		/// Filters the items already received without a new request and applies the result as a
		/// first list.
		/// </summary>
		internal void OnSearchTextChanged(string txt)
		{
			List<VodNode> nodes = UicVodManager._m.VodProcessor.SearchInReceivedListOrTakeAll(txt);
			_VodCollectionModel.ApplyList(FilmsReceiverParams.EListStep.LastItemsAppended2, true, nodes);

			AfterUpdateLine();
		}

		/// <summary>
		/// Returns the focused item, or the first item when none is focused. Example: focus -1 with
		/// 3 items gives item 0; focus -1 with 0 items gives null.
		/// </summary>
		public VodNode GetCurrentOfFirst()
		{
			int iFocus = _VodCollectionModel.IVodCollectionModelView_GetFocusIndex();

			if(iFocus < 0)
			{
				if(_VodCollectionModel.IVodCollectionModelView_GetCount() > 0)
					iFocus = 0;
			}

			if(iFocus < 0)
				return null;

			return _VodCollectionModel.IVodCollectionModelView_GetItem(iFocus);
		}
	}
}
