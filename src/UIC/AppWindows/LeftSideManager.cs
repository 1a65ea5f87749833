/*
 * Tracks which left-side panel mode an app window shows and passes window events on to the current
 * panel fragment. SetMode2 is the entry point for mode changes. Repeating the current mode only
 * updates the fragment's parameters. A real change records the previous mode, chooses a hide or
 * show path, calls the overridable panel and animation hooks, and raises OnChangeMenuMode. Back,
 * menu, key and channel-list calls go to _UiFragment and return false or null when there is none.
 * OnDestroy removes the localization subscription made in the constructor.
 */
using BaseEngine;
using UIC.DialogPanels;

namespace UIC.AppWindows
{
public class LeftSideManager
{
	public AppWindows.AppWindow OwnerAppWindow;

	public delegate void ChangeMenuModeEventHandler(LeftSide.ELeftSideMode mode);
	public event ChangeMenuModeEventHandler OnChangeMenuMode;

	/// <summary>
	/// Starts as Unknow, so a first SetMode2 call for any other mode takes the full change path;
	/// OnReset sets it back to Unknow for the same effect.
	/// </summary>
	protected LeftSide.ELeftSideMode _LeftSizeMode = LeftSide.ELeftSideMode.Unknow;
	protected UicLeftSideUiFragment _UiFragment;
	protected UIElementModels.MyBundle _InstanceState;

	/// <summary>
	/// Parameters of the last SetMode2 call, returned by CurrentMenuPanelParam and saved with the
	/// mode in OnSaveInstanceState; starts as an empty parameter object rather than null.
	/// </summary>
	DialogPanels.DlgPanelInitParams _LastSideInitParams = new DlgPanelInitParams();
	/// <summary>
	/// Mode shown before the current one; SetMode2 sets it to NoneButHiding while a hide animation
	/// runs.
	/// </summary>
	LeftSide.ELeftSideMode _PrevMenuPanelMode;

	public RightSide.ERightSideMode FutureVideoModeInSetMenuMode;

	public OptionsElements.ChannelListOrMoviesMode MoviesMode;

	public LeftSideManager(AppWindows.AppWindow wnd)
	{
		OwnerAppWindow = wnd;
		MoviesMode = new OptionsElements.ChannelListOrMoviesMode(this);
		// The static localization event holds a reference to this manager until OnDestroy
		// unsubscribes.
		Loc.OnLocalizationChanged += Loc_OnLocalizationChanged;
}

	void Loc_OnLocalizationChanged ()
	{
		if (_UiFragment != null) {

			// Reads the caption from the fragment again so the title follows a language change.
			SetMenuCaption(_UiFragment.GetCaption());
		
		}
	}

	#region LifeCycle

	public void OnSaveInstanceState(UIElementModels.MyBundle state)
	{
		DialogPanels.SavedBundleParams.SaveInstanceState(state, LeftSideMode
		                                                 , CurrentMenuPanelParam
		                                                 );
		if (_UiFragment != null)
			_UiFragment.OnSaveInstanceState(state);
	}

	public void OnRestoreInstanceState(UIElementModels.MyBundle state)
	{
		_InstanceState = state;
	}

	#endregion LifeCycle


	public LeftSide.ELeftSideMode LeftSideMode { get { return _LeftSizeMode; } }

	public DialogPanels.DlgPanelInitParams CurrentMenuPanelParam {get {return _LastSideInitParams;}}

	public virtual void UpdateMenuPanelView()
	{
	}

	public bool SendSimpleCommand(EUICSimpleCommands cmd)
	{
		if (_UiFragment != null)
		{
			if (_UiFragment.SendSimpleCommand(cmd))
				return true;
		}
		return false;
	}


	protected UIC.Managers.AnimationManager.EDirection GetAnimationDirection()
	{
		// Portrait gives BottomPanel whichever side the menu is on; landscape slides from the
		// right or left edge according to Options.RightMenuMode.
		if (OwnerAppWindow.DisplayState.IsPortrait)
		{
			if (Options.RightMenuMode)
			{
				return UIC.Managers.AnimationManager.EDirection.BottomPanel;
			}
			else
			{
				return UIC.Managers.AnimationManager.EDirection.BottomPanel;
			}
		}
		else
		{
			if (Options.RightMenuMode)
			{
				return UIC.Managers.AnimationManager.EDirection.RightPanel;
			}
			else
			{
				return UIC.Managers.AnimationManager.EDirection.LeftPanel;
			}
		}
	}


	protected virtual void DoHideWithAnimation(UIC.DialogPanels.DlgPanelInitParams imps)
	{
	}

	private void ResetPanelToNone()
	{
		CreateAndSetPanel(UIC.LeftSide.ELeftSideMode.None, null);
	}

	protected virtual void DoAnimationBeforeShow(bool fade)
	{
	}

	protected virtual void DoAnimationAfterShow(bool fade)
	{
	}


	public virtual void SetMenuCaption(string s)
	{
		// The first main window sets its own caption model, tagged as a channel-list caption;
		// other windows go through MultiAppWindow.
		if (OwnerAppWindow.WindowClassID == AppWindows.EAppWindowClassID.FirstMain)
		{
			if (OwnerAppWindow.LeftMenuPanelCaptionModel != null)
				OwnerAppWindow.LeftMenuPanelCaptionModel.SetCaption(s, Layouts.ToolBarLayoutCaptionModelController.ECaptionSource.ChannelList);
		}
		else
		{
			AppWindows.MultiAppWindow.SetMenuCaption(OwnerAppWindow, s);
		}
	}

	/// <summary>
	/// Returns true only when mode differs from the current one; a repeat returns false after
	/// passing imps to the fragment.
	/// </summary>
	public bool SetMode2(LeftSide.ELeftSideMode mode, DlgPanelInitParams imps, bool fromTv2Tv, RightSide.ERightSideMode vm)
	{
		bool res = false;

		// A repeated None-type mode without ForceLeftPanelReset skips the search-mode stop and VOD
		// notice below and only hands the new parameters to the fragment.
		if (mode == _LeftSizeMode && LeftSide.LeftSideMode.IsNone(mode) && (imps == null || !imps.ForceLeftPanelReset))
		{
			if (_UiFragment != null)
			{
				if (imps != null)
				{
					_LastSideInitParams = imps;
					_UiFragment.OnUpdateOfParameter(imps);
				}
				else TALSALIA.UILog.Log("Not params in UpdateUpdateParams");
			}

			return res;
		}

		// Leaves any channel search and notifies the VOD manager before the panel changes.
		OwnerAppWindow.ChannelListState.DoOnStopSearchMode(false);

		UIC.RightSide.UicVOD.UicVodManager.OnLeftMenuMode(mode);

		// Same mode but not None-type: the fragment is kept and only refreshed with imps.
		if (mode == LeftSideMode && !imps.ForceLeftPanelReset)
		{
			_LastSideInitParams = imps;
			_UiFragment.OnUpdateOfParameter(imps);
			res = false;
		}
		else
		{
			res = (_LeftSizeMode != mode);

			_LastSideInitParams = imps;

			_PrevMenuPanelMode = _LeftSizeMode;
			bool fade = false;
			// The show animation applies only when coming from a None-type mode with fromTv2Tv
			// set; for example, None to a list mode with fromTv2Tv true runs
			// DoAnimationBeforeShow, CreateAndSetPanel, then DoAnimationAfterShow.
			bool doHide = LeftSide.LeftSideMode.IsNone(_LeftSizeMode) & fromTv2Tv;

			_LeftSizeMode = mode;
			switch (mode)
			{
			case UIC.LeftSide.ELeftSideMode.None:
			case UIC.LeftSide.ELeftSideMode.NoneButHiding:
				doHide = false;
				// _LeftSizeMode already equals mode here, so this tests that mode is None and not
				// NoneButHiding. If a fragment is present, it animates out and is kept, and the
				// previous mode is marked NoneButHiding. Otherwise the panel is replaced by None
				// at once.
				if (fromTv2Tv && _UiFragment != null && _LeftSizeMode != UIC.LeftSide.ELeftSideMode.NoneButHiding)
				{
					_PrevMenuPanelMode = UIC.LeftSide.ELeftSideMode.NoneButHiding;
					DoHideWithAnimation(imps);
				}
				else
				{
					CreateAndSetPanel(UIC.LeftSide.ELeftSideMode.None, null);
				}
				break;
			default:
				if (doHide)
				{
					DoAnimationBeforeShow(fade);
				}
				CreateAndSetPanel(mode, imps);
				break;
			}

			// Without the animation path the fragment still receives OnAfterShowAnimation.
			if (doHide)
				DoAnimationAfterShow(fade);
			else if (_UiFragment != null)
				_UiFragment.OnAfterShowAnimation();

			if (OnChangeMenuMode != null)
				OnChangeMenuMode(_LeftSizeMode);
		}

		return res;
	}

	/// <summary>
	/// Overridable and empty here, so in this class a mode change swaps no fragment.
	/// </summary>
	protected virtual void CreateAndSetPanel(LeftSide.ELeftSideMode mode, DialogPanels.DlgPanelInitParams imps)
	{
	}

	protected virtual void DoSetMenuPanel(UicLeftSideUiFragment panel)
	{
	}

	public void OnResume()
	{
	}

	public virtual void AfterRefreshChannelList()
	{
	}

	public virtual void OnDestroy()
	{
		Loc.OnLocalizationChanged -= Loc_OnLocalizationChanged;
		if (_UiFragment != null)
		{
			_UiFragment.OnDestroy();
		}
		_UiFragment = null;
	}

	public void OnReset()
	{
		SetMode2(UIC.LeftSide.ELeftSideMode.None, new DlgPanelInitParams(), false, RightSide.ERightSideMode.NoneNone);
		// Makes the next SetMode2 call, even for None, take the full change path.
		_LeftSizeMode = UIC.LeftSide.ELeftSideMode.Unknow;
	}


	#region Menu Panel Result

	public void ApplyMenuPanelResult(LeftSide.MenuPanelResult mr)
	{
		// Steps back once in the window's menu history; with no earlier state nothing happens.
		MenuHistory.Item i = OwnerAppWindow.MenuHistory.PopPrevState(OwnerAppWindow);

		if (i != null)
		{
			var impulse = i.DlgPanelInitParams;
			if (impulse != null)
				impulse.Result = mr;

			RightSide.ERightSideMode videoMode = RightSide.ERightSideMode.NoChange;
			// The video mode is restored only when the video panel is in NoneExt2 now and the
			// saved state had another mode; otherwise NoChange leaves it as it is.
			if (OwnerAppWindow.IUIMainApi_VideoPanel_GetMode() == RightSide.ERightSideMode.NoneExt2
				&& i.RightSideMode != RightSide.ERightSideMode.NoneExt2)
				videoMode = i.RightSideMode;

			OwnerAppWindow.IUIMainApi_SwitchMode(i.MenuPanelMode, videoMode, impulse);
		}
	}

	#endregion Menu Panel Result

	#region Menu events

	public bool OnMenuButton(LeftSide.MenuEventParams menuEventParams, ref LeftSide.MenuListResult result)
	{
		if (_UiFragment == null)
			return false;
		return _UiFragment.OnMenuButton(menuEventParams, ref result);
	}

	#endregion Menu events

	public bool IsReserveThisKey(Actions.MyKeycode key)
	{
		if (_UiFragment == null)
			return false;
		return _UiFragment.IsReserveThisKey(key);
	}

	public ChList.Node GetCurrentNodeIfChannelList()
	{
		if (_UiFragment == null)
			return null;
		return _UiFragment.GetCurrentNodeIfChannelList();
	}

	public void UpdateNodeIfChannelList(ChList.Node node)
	{
		if (_UiFragment != null)
			_UiFragment.UpdateNodeIfChannelList(node);
	}





	public bool OnBackPressed(ELeftSideDialogButton btn, bool isHardwareKey)
	{
		if (_UiFragment != null)
		{
			if (_UiFragment.OnBackPressed(btn, isHardwareKey))
				return true;
		}
		return false;
	}

}

}
