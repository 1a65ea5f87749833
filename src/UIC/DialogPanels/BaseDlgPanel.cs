/*
 * Provides the base class for a dialog page. A page gets its saved state, view creator and owning
 * window through a ContextParams object, and it holds a list of small UI element models. Skin,
 * localization, save-state, OK and cancel events are passed on to each model in that list. The
 * virtual members give default answers that derived pages override. The constructor subscribes to
 * two events, and BeforeDestroy must be called to unsubscribe them.
 */
using System;
using System.Collections.Generic;
using TALSALIA;
using TALSALIA.Engines.Settings;
using TALSALIA.Scheduler;
using ChList;
using UIC.AppWindows;
using UIC.LeftSide;
using UIC.MultiChannel;
using UIC.UIElementModels;
using UIC.UIElementModels.ComboBox;
using UIC.Helpers;
using UIC.MenuModels;
using UIC.Managers;

namespace UIC.DialogPanels
{
	public class BaseDlgPanel
	{
		public static string NO_OK_BUTTON = "NO_OK_BUTTON";

		/// <summary>
		/// Holds what every page needs from its creator. The constructor does not set
		/// bRightOptionsMode, so it stays false unless assigned afterwards.
		/// </summary>
		public class ContextParams
		{
			public MyBundle State;
			public UIElementModelsViewCreator Creator;
			public AppWindow OwnerAppWindow;
			public bool bRightOptionsMode;

			public ContextParams(MyBundle s, UIElementModelsViewCreator creator, AppWindow w)
			{
				State = s;
				Creator = creator;
				OwnerAppWindow = w;
			}
		}

		public bool							bAfterCreateLeftPanelCalled;
		public ButtonModel _SpecialCustomButton;
		protected ContextParams _ContextParams;
		public MyBundle State { get { return _ContextParams.State; } }
		public AppWindow OwnerAppWindow { get { return _ContextParams.OwnerAppWindow; } }
		public UIElementModelsViewCreator Creator { get { return _ContextParams.Creator; } }
		public bool bRightOptionsMode { get { return _ContextParams.bRightOptionsMode; } }
		/// <summary>
		/// Elements added here take part in every forwarded event, including ApplyOptions and
		/// OnCancel, in insertion order.
		/// </summary>
		public List<UIElementBaseModel> List = new List<UIElementBaseModel>();  //Маленькие элементы, кторые состоят из ViewModel и текстового видоизменяемого представления

		/// <summary>
		/// cp and its OwnerAppWindow must not be null, because the constructor dereferences the
		/// window to subscribe to its skin event.
		/// </summary>
		public BaseDlgPanel(ContextParams cp)
		{
			_ContextParams = cp;

			Loc.OnLocalizationChanged += OnChangeLocalization;
			OwnerAppWindow.OnSkinChange += OnSkinChanged;

		}

		void OnSkinChanged()
		{
			foreach(var item in List)
			{
				item.OnSkinChanged();
			}
		}

		public void OnChangeLocalization()
		{
			foreach(var item in List)
			{
				item.OnChangeLocalization();
			}
		}

		/// <summary>
		/// Replaces the bundle in the context object, so State returns v afterwards, and then lets
		/// each element write into it.
		/// </summary>
		public virtual void OnSaveInstanceState(MyBundle v)
		{
			_ContextParams.State = v;
			foreach(var item in List)
			{
				item.OnSaveInstanceState(State);
			}
		}

		public virtual string GetCaption()
		{
			return "";
		}

		public virtual string GetOKButtonCaptionOrNull()
		{
			return null;
		}

		public virtual string GetCancelCaption()
		{
			return Loc.g.GetString("Button_Cancel");
		}

		public virtual string GetCustomButtonCaptionOrNull()
		{
			return null;
		}

		public virtual string GetSecondCustomButtonCaptionOrNull()
		{
			return null;
		}

		//будут быть кнопки или нет
		public virtual bool IsNeedButtons()
		{
			return true;
		}

		public virtual bool IsNoSleep()
		{
			return false;
		}

		public virtual void SwitchSimpleMode(bool simple)
		{
		}

		public virtual void UpdateSettingsOnUI(AllSettings s)
		{
		}

		public virtual void SwitchToThisPage()
		{
		}

		/// <summary>
		/// ORs the results of all elements together, starting from NoChanged. It returns Error as
		/// soon as any element reports it, and the remaining elements are then not asked.
		/// </summary>
		public virtual EApplyDialogResult ApplyOptions()
		{
			EApplyDialogResult ret = EApplyDialogResult.NoChanged;

			foreach(var item in List)
			{
				var r = item.OnOK();
				if(r == EApplyDialogResult.Error)
					return r;

				ret = r | ret;
			}

			return ret;
		}

		public virtual bool IsLeftButtonToBack()
		{
			return true;
		}

		public virtual bool IsCancelBackButton()
		{
			return false;
		}

		public virtual object GetViewObjectForListMode()
		{
			return null;
		}

		/// <summary>
		/// A mode counts as list mode if it is any channel-list mode, channel searching or the
		/// left-menu EPG list.
		/// </summary>
		public static bool IsListModeDialog(ELeftSideMode mode)
		{
			if(mode.IsChannelList())
				return true;

			switch(mode)
			{
				case ELeftSideMode.ChannelSearching:
				case ELeftSideMode.LeftMenuEpgList:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Fills the parent for every list mode and additionally for VOD.
		/// </summary>
		public static bool IsNeedFillToParent(ELeftSideMode mode)
		{
			if(IsListModeDialog(mode))
				return true;

			switch(mode)
			{
				case ELeftSideMode.VOD:
					return true;
				default:
					return false;
			}
		}

		public static bool IsNeedFocusAfterCreate(AppWindow w)
		{
			if(w.ChannelListState.bEpgMode || w.AppWindowSearchManager.IsSearchModeVisible())
				return false;

			return true;
		}

        /// <summary>
        /// The list-update waiting page hides Back only when the customization flag says so, while
        /// the data-saving page always hides it.
        /// </summary>
        public static bool IsHideBackButton(ELeftSideMode mode)
        {
            switch(mode)
            {
                case ELeftSideMode.WaitingUpdateOfList:
                    return TALSALIA.Customization.Manager.Current.GetDefault_BoolValue(TALSALIA.Customization.BaseCustom.EBool.NoExitFromWaitingOfChannelListUpdatePage);
                case ELeftSideMode.WaitingSavingData:
			    return true;
            }
            return false;
        }

		/// <summary>
		/// Every element is told to cancel, and the page always reports false.
		/// </summary>
		public virtual bool OnCancel()
		{
			foreach(var item in List)
				item.OnCancel();

			return false;
		}

		public virtual bool DoCustomButton()
		{
			return false;
		}

		public virtual bool DoSecondCustomButton()
		{
			return false;
		}

		public enum EResult
		{
			Normal,
			NoClose
		}

		/// <summary>
		/// Applies the options and decides whether the dialog may close. The checks depend on the
		/// ordering of EApplyDialogResult values, so a result at or above NeedRestartApp is handled
		/// before the channel-refresh check.
		/// </summary>
		public virtual EResult DoSelfOK(bool isHardwareKey = false)
		{
			EApplyDialogResult ret = ApplyOptions();

			if(ret >= EApplyDialogResult.NeedRestartApp)
			{
				string retText = Loc.g.GetString("Result_Your_must_restart");
				// Puts the application name in place of that token in the localized text.
				retText = retText.Replace("GarroDor", TALSALIA.Customization.Manager.OrigenalAppName);

				// Restarting happens only from the confirmation callback, and the dialog is kept
				// open meanwhile.
				ShortFunctions.MessageBox_Dlg(Loc.g.GetString("Caption_Confirmation"), retText, () =>
				{
					TALSALIA.PlatformDepended.Application.RestartApp();
				}, OwnerAppWindow);
				return EResult.NoClose;
			}
			{
				if(ret >= EApplyDialogResult.NeedRefreshChannel && TALSALIA.Engines.Main.IsAnyPlayback())
				{
					// The skip flag is set only around the refresh call and is always reset to
					// false afterwards. When multichannel skipping is requested, the result is
					// downgraded to NoChanged.
					if(ProgTVMultiChannelManager.bNeedSkipSwitchMode)
						PlaybackChannelTypeDetector.bSkipSwitchMode = true;
					ShortFunctions.RefreshChannelAfterUpdateSettings();
					PlaybackChannelTypeDetector.bSkipSwitchMode = false;
					if(ProgTVMultiChannelManager.bNeedSkipSwitchMode)
						ret = EApplyDialogResult.NoChanged;
				}
			}

			// An Error result from ApplyOptions lands here and keeps the dialog open.
			if(ret <= EApplyDialogResult.Error)
			{
				return EResult.NoClose;
			}

			return EResult.Normal;
		}

		public virtual bool SendSimpleCommand(EUICSimpleCommands cmd)
		{
			switch(cmd)
			{
				default:
					return false;
			}
		}

		public virtual void OnUpdateOfParameter(DlgPanelInitParams imps)
		{
		}

		public virtual void AfterCreateLeftPanel()
		{
		}

		public virtual void AfterFinishAnimation()
		{
		}

		/// <summary>
		/// Derived overrides must call this, or the localization and skin handlers stay attached to
		/// this panel.
		/// </summary>
		public virtual void BeforeDestroy()
		{
			Loc.OnLocalizationChanged -= OnChangeLocalization;
			OwnerAppWindow.OnSkinChange -= OnSkinChanged;
		}

		public virtual bool OnMenuButton(MenuEventParams menuEventParams, ref MenuListResult result)
		{
			return false;
		}

		public virtual Node GetCurrentNodeIfChannelList()
		{
			return null;
		}

		public virtual void UpdateNodeIfChannelList(Node node)
		{
		}

		public virtual bool IsCustomFocusElement()
		{
			return false;
		}

		public virtual bool IsTextBoxPresent()
		{
			return false;
		}
	}
}
