/*
 * Decides what a tap or long press on the video does for one app window. DoNextMode reads whether
 * the left-side menu is open and the OSD tap state, then closes the menu, toggles the OSD or opens
 * the EPG or channel list. It checks, in order: no OSD, mobile portrait, movies mode, then the
 * ShortClickAction setting. The two action settings are static, so every instance shares them.
 * Their setters write to the "Controls" section of the common ini, and LoadSettings reads them
 * back, falling back to customization defaults.
 */
using TALSALIA.Customization;
using TALSALIA.Engines.ProgEngine;
using UIC.Actions;
using UIC.AppWindows;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.MenuModels;
using UIC.RightSide;
using TALSALIA.Engines.Settings;
using UIC.PopupDialogs;
using static UIC.PlatformDepended.API;
using UIC.UIElementModels.SearchPanel;
using TALSALIA.Engines;

namespace UIC.Managers
{
	public class VideoTapMode
	{
		
		private AppWindow OwnerAppWindow;

		public static EAction LongPressAction
		{
			get{ return _LongPressAction;}
			set
			{
				_LongPressAction = value;
				// The value is written to the ini on every assignment, so a change survives a
				// restart without a separate save.
				Options.CommonIni.WriteInt("Controls", "LongPressAction", (int)_LongPressAction);
			}
		}

		public static EAction ShortClickAction
		{
			get{ return _ShortClickAction;}
			set
			{
				_ShortClickAction = value;
				Options.CommonIni.WriteInt("Controls", "ShortClick", (int)_ShortClickAction);
			}
		}

		public VideoTapMode(AppWindow wnd)
		{
			OwnerAppWindow=wnd;
		}

		/// <summary>
		/// These defaults apply only until LoadSettings runs and replaces both fields from the ini.
		/// </summary>
		private static EAction _LongPressAction=EAction.ContextMenu;
		private static EAction _ShortClickAction=EAction.ChannelInfo;

		public bool bOpenChannelListBySecondTap{get{return !OwnerAppWindow.LeftSideManager.MoviesMode.bMoviesMode;}}

		public static void LoadSettings()
		{
			// The short-click default comes from the ChannelListOnFirstTap customization flag. The
			// long-press default is taken from the customization manager.
			EAction defaultAction = TALSALIA.Customization.Manager.Current.GetDefault_BoolValue(BaseCustom.EBool.ChannelListOnFirstTap) ? EAction.ChannelList : EAction.ChannelInfo;
			_ShortClickAction = (EAction) Options.CommonIni.ReadInt("Controls", "ShortClick",(int)defaultAction );
			_LongPressAction = (EAction) Options.CommonIni.ReadInt("Controls", "LongPressAction",(int)Manager.Current.GetDefault_LongPressOnTVAction() );
		}

		public enum EVideoTapMode
		{
			None=0,
			OnlyOSD=1,
			OnlyMenu=2,
			MenuAndOSD=3,
		}
		
		public enum EVideoTapModeOSD
		{
			None,
			OSD,
			OsdError,
		}
		
		/// <summary>
		/// Выполняет следующий режим отображения меню "какая кнопка сейчас на экранe если нажать на видео"
		/// </summary>
		public void DoNextMode()
		{
			// Runs before any branch, so it happens on every tap, even when the rest of the method
			// changes nothing, such as for a ShortClickAction other than ChannelList or
			// ChannelInfo.
			OwnerAppWindow.TopMainMenuApi.ClickInMiddlePanel();

			AppWindow wnd=OwnerAppWindow;

			// Starts from the menu state alone. The branches below raise it to OnlyOSD or
			// MenuAndOSD when the OSD is showing.
			EVideoTapMode menuMode=UIC.LeftSide.LeftSideMode.IsNone(wnd.IUIMainApi_GetMenuMode()) ? EVideoTapMode.None : EVideoTapMode.OnlyMenu;
			// Without an OSD, a tap only closes an open menu, or otherwise shows the EPG or
			// channel list.
			if(OwnerAppWindow.OSD==null)
			{
				if(menuMode==EVideoTapMode.OnlyMenu)
				{
					OwnerAppWindow.IUIMainApi_SwitchMode(UIC.LeftSide.ELeftSideMode.None,
					                                             UIC.RightSide.ERightSideMode.NoChange, 
					                                             new DlgPanelInitParams());
				}
				else
				{
					MenuPanelFunctions.ShowEpgOrTvChannelList(OwnerAppWindow);
				}
				return;
			}

			EVideoTapModeOSD menuModeOSD=OwnerAppWindow.OSD.GetCurrentTapMode();

			// In mobile portrait mode a tap only toggles the OSD, closing the left side when it is
			// not in None mode.
			if(OwnerAppWindow.DisplayState.IsMobilePortraitMode)
			{
				if(OwnerAppWindow.LeftSideManager.LeftSideMode != UIC.LeftSide.ELeftSideMode.None)
				{
					OwnerAppWindow.IUIMainApi_SwitchMode(UIC.LeftSide.ELeftSideMode.None,
					                                             UIC.RightSide.ERightSideMode.NoChange, 
					                                             new DlgPanelInitParams());
				}
				if(menuModeOSD==EVideoTapModeOSD.None)
				{
					OwnerAppWindow.OSD.SwitchTapMode(EVideoTapModeOSD.OSD);
				}
				else
				{
					OwnerAppWindow.OSD.SwitchTapMode(EVideoTapModeOSD.None);
				}
				return;
			}
			//Movies
			if(OwnerAppWindow.LeftSideManager.MoviesMode.bMoviesMode)
			{
				if(menuModeOSD!=EVideoTapModeOSD.None)
				{
					if(menuMode == EVideoTapMode.OnlyMenu)
					{
						menuMode=EVideoTapMode.MenuAndOSD;
					}
					else
					{
						menuMode=EVideoTapMode.OnlyOSD;
					}
				}
				// In movies mode a hidden OSD forces None even when the menu is open. For example,
				// with the menu open and the OSD None, the tap shows the OSD. After this line
				// menuMode can only be None, OnlyOSD or MenuAndOSD.
				menuMode=(menuModeOSD==EVideoTapModeOSD.None)? EVideoTapMode.None : menuMode;
				
				switch(menuMode)
				{
					case EVideoTapMode.None:
						OwnerAppWindow.OSD.SwitchTapMode(EVideoTapModeOSD.OSD);
						break;
					default:
					case EVideoTapMode.OnlyMenu:
						break;

					case EVideoTapMode.OnlyOSD:
						if(bOpenChannelListBySecondTap)
						{
							wnd.IUIMainApi_SwitchMode(UIC.LeftSide.ELeftSideMode.VOD,
							                         UIC.RightSide.ERightSideMode.NoneNone, 
							                         new DlgPanelInitParams());
						}
						else
						{
							OwnerAppWindow.IUIMainApi_SwitchMode(UIC.LeftSide.ELeftSideMode.None,
							                                             UIC.RightSide.ERightSideMode.NoChange, 
							                                             new DlgPanelInitParams());
							OwnerAppWindow.OSD.SwitchTapMode(EVideoTapModeOSD.None);
						}
						break;
						
					case EVideoTapMode.MenuAndOSD:
						OwnerAppWindow.IUIMainApi_SwitchMode(UIC.LeftSide.ELeftSideMode.None,
						                                             UIC.RightSide.ERightSideMode.NoChange, 
						                                             new DlgPanelInitParams());
						OwnerAppWindow.OSD.SwitchTapMode(EVideoTapModeOSD.None);
						break;
				}
				return;
			}
			
			// Only the OSD state counts here, not OsdError. For example, with the menu closed and
			// the OSD hidden, the tap opens the channel list. With the menu open, it closes the
			// menu and shows the OSD. With the OSD showing, it closes the menu and hides the OSD.
			if(ShortClickAction==EAction.ChannelList)
			{
				if(menuModeOSD==EVideoTapModeOSD.OSD)
				{
					if(menuMode == EVideoTapMode.OnlyMenu)
					{
						menuMode=EVideoTapMode.MenuAndOSD;
					}
					else
					{
						menuMode=EVideoTapMode.OnlyOSD;
					}
				}
				switch(menuMode)
				{
					case EVideoTapMode.None: 
						MenuPanelFunctions.ShowEpgOrTvChannelList(OwnerAppWindow);
						break;
					case EVideoTapMode.OnlyMenu:
						OwnerAppWindow.IUIMainApi_SwitchMode(UIC.LeftSide.ELeftSideMode.None,
						                                             UIC.RightSide.ERightSideMode.NoChange, 
						                                             new DlgPanelInitParams());
						OwnerAppWindow.OSD.SwitchTapMode(EVideoTapModeOSD.OSD);
						break;
					default:
					case EVideoTapMode.OnlyOSD:
						OwnerAppWindow.IUIMainApi_SwitchMode(UIC.LeftSide.ELeftSideMode.None,
						                                             UIC.RightSide.ERightSideMode.NoChange, 
						                                             new DlgPanelInitParams());
						OwnerAppWindow.OSD.SwitchTapMode(EVideoTapModeOSD.None);
						break;
				}
			}
			else 
			if(ShortClickAction==EAction.ChannelInfo)
			{
				// Any non-None OSD state, including OsdError, counts as showing. Outside movies
				// mode the taps cycle: the first shows the OSD and the second opens the EPG or
				// channel list.
				if(menuModeOSD!=EVideoTapModeOSD.None)
				{
					if(menuMode == EVideoTapMode.OnlyMenu)
					{
						menuMode=EVideoTapMode.MenuAndOSD;
					}
					else
					{
						menuMode=EVideoTapMode.OnlyOSD;
					}
				}
				switch(menuMode)
				{
					case EVideoTapMode.None:
						OwnerAppWindow.OSD.SwitchTapMode(EVideoTapModeOSD.OSD);
						break;
						
					case EVideoTapMode.OnlyOSD:
						if(bOpenChannelListBySecondTap)
						{
							MenuPanelFunctions.ShowEpgOrTvChannelList(OwnerAppWindow);
						}
						else
						{
							OwnerAppWindow.IUIMainApi_SwitchMode(UIC.LeftSide.ELeftSideMode.None,
							                                             UIC.RightSide.ERightSideMode.NoChange, 
							                                             new DlgPanelInitParams());
							OwnerAppWindow.OSD.SwitchTapMode(EVideoTapModeOSD.None);
						}
						break;
						
					default:
					case EVideoTapMode.OnlyMenu:
						// For an external player only the menu is closed, and the OSD tap state is
						// left as it is.
						if(TALSALIA.Engines.Main.IsExternalPlayer)
						{
							OwnerAppWindow.IUIMainApi_SwitchMode(UIC.LeftSide.ELeftSideMode.None,
							                                             UIC.RightSide.ERightSideMode.NoChange, 
							                                             new DlgPanelInitParams());
						}
						else
						{
							OwnerAppWindow.IUIMainApi_SwitchMode(UIC.LeftSide.ELeftSideMode.None,
							                                             UIC.RightSide.ERightSideMode.NoChange, 
							                                             new DlgPanelInitParams());
							OwnerAppWindow.OSD.SwitchTapMode(EVideoTapModeOSD.None);
						}
						break;
				}
			}
		}
		
		public void DoLongPressAction()
		{
			// During VOD playback the context menu always runs, whatever the setting, and
			// LongPressManager2.OnLongPressProcess is not called.
			if(TALSALIA.Engines.CurrentChannelStore.IsVodPlaybackMode)
			{
				ActionsManager._m.Execute(EAction.ContextMenu);
				return;
			}

			LongPressManager2.OnLongPressProcess();
			ActionsManager._m.Execute(_LongPressAction);
		}


	}


}
