/*
 * Builds the right-click menu for the video area as a UicMenuItemList. Create picks the full menu
 * for the current graph and a short record/stop menu for any other graph. The full menu is built
 * top to bottom from platform-specific window-style items, channel items that depend on channel
 * type and on whether the graph reports an error, always-on-top and window-size entries, playback
 * commands and Exit. The visualization and stream submenus are filled lazily by OpeningEventProc
 * handlers when they open.
 */
using System.Collections.Generic;
using System.Text;

using BaseEngine;
using TALSALIA.Customization;
using TALSALIA.Engines;
using static TALSALIA.Loc;
using ChList;
using BaseTypes;
using ChList.Storage;
using TALSALIA.Engines.ProgEngine;
using UIC.AppWindows;
using UIC.PlatformDepended;
using UIC.UIElementModels;
using UIC.UIElementModels.TextBox;
using UIC.Actions;
using UIC.Managers;
using UIC.OptionsElements;
using UIC.LeftSide;
using UIC.MenuModels.TopMenus;
using UIC.MenuModels.PlaybackMenusSubs;
using UIC.MenuModels.PageMenus;

namespace UIC.MenuModels.PopupContextMenus
{
	public class ProgDvbVideoContextMenu
	{
		public static UicMenuItemList CreateMain(AppWindow wnd, GraphID graphID)
		{
			UicMenuItemList list = new UicMenuItemList(wnd);
			// Read once, so checkmarks and the window-style entries below reflect the mode at the
			// moment the menu is built.
			EAppMainWindowFullScreenMode mode = wnd.PlatformDependedWindowApi.IAppMainWindow_GetFullscreenMode();

			if (GlobalCPC.CpcPlatform == ECpcPlatform.Windows_ProgDVB)
			{
				list.AddProcItem(g.GetString("StyleNormal"), () => DoNormalWindow(wnd)).SetChecked(mode == EAppMainWindowFullScreenMode.Normal);
				list.AddActionItem(EAction.AppWindowFullScreen).SetChecked(mode == EAppMainWindowFullScreenMode.Fullscreen);
				list.AddActionItem(EAction.TvModeWindow).SetChecked(mode == EAppMainWindowFullScreenMode.TvWindow);
				list.AddSeparatorMark();
			}

			Channel currentChannel = CurrentChannelStore.UI_GetCurrent_Channel();
			if (currentChannel != null)
			{
				GraphStatus st = GraphStatus.g_CurrentStatus;
				// A missing status counts as no error, so channel playback items are still
				// offered.
				bool error = (st != null && st.IsError);

				if (currentChannel.ChannelType == EChannelType.Tv)
				{
					if (error)
					{
						// On a playback error only network channels get a user-agent choice, as a
						// way to retry with a different agent.
						if (currentChannel.m_ID.m_DevID.IsNetDevice)
						{
							AddUserAgentValuesList(list, currentChannel);
							list.AddSeparatorMark();
						}
					}
					else // play
					{
						bool isProgDvb = GlobalCPC.CpcPlatform == ECpcPlatform.Windows_ProgDVB;
						// Tall screens (above 500 DIP) and the ProgDVB platform get the video
						// functions inline; smaller screens get a single Video2 submenu instead.
						if (list.OwnerAppWindow.DisplayState.ScreenHeightDip > 500 || isProgDvb)
						{
							PlaybackMenusSubsFunctions.CreateVideoFunctions(list);  
							list.AddSeparatorMark();
						}
						else
						{
							list.AddSubMenu(EMenuMode.Video2);
						}
					}
				}

				if (!error)
				{
					AddStreams(currentChannel, list);

					if (GlobalCPC.CpcPlatform == ECpcPlatform.Windows_ProgDVB
						|| GlobalCPC.CpcPlatform == ECpcPlatform.Windows_WinUI3
						|| GlobalCPC.CpcPlatform == ECpcPlatform.Android
						|| GlobalCPC.CpcPlatform == ECpcPlatform.iOSmobile
						|| GlobalCPC.CpcPlatform == ECpcPlatform.iOS_Mac
						)
					{
						if (currentChannel.ChannelType == EChannelType.Radio)
						{
							AddVisualisations(list, currentChannel);
						}
					}
				}

				list.AddSeparatorMark();
			}

			// Other Win32 platforms list only the window modes that differ from the current one,
			// with no checkmarks.
			if (GlobalCPC.CpcPlatform != ECpcPlatform.Windows_ProgDVB && GlobalCPC.IsWin32WindowsCpcPlatform)
			{
				switch (mode)
				{
					case EAppMainWindowFullScreenMode.Normal:
						{
							list.AddActionItem(EAction.AppWindowFullScreen);
							list.AddActionItem(EAction.TvModeWindow);
						}
						break;
					case EAppMainWindowFullScreenMode.Fullscreen:
						{
							list.AddProcItem(g.GetString("StyleNormal"), () => DoNormalWindow(list.OwnerAppWindow));
							list.AddActionItem(EAction.TvModeWindow);
						}
						break;
					case EAppMainWindowFullScreenMode.TvWindow:
						{
							list.AddProcItem(g.GetString("StyleNormal"), () => DoNormalWindow(list.OwnerAppWindow));
							list.AddActionItem(EAction.AppWindowFullScreen);
						}
						break;
				}
			}

			AddTopMostItem(list);

			// Fitting the window to the video only applies to windowed modes, not to fullscreen.
			if (mode == EAppMainWindowFullScreenMode.TvWindow || mode == EAppMainWindowFullScreenMode.Normal)
			{
				AddAppWindowSize(list);
			}

			list.AddSeparatorMark();

			if (Main.IsAnyPlayback())
			{
				if (mode == EAppMainWindowFullScreenMode.Normal)
				{
					// Time-shift is offered only in normal window mode, while record and stop
					// appear in every mode while playback runs.
					GenChannelContextMenu.AddTimeShiftIfNeed(list, true);
				}
				GenChannelContextMenu.AddStartStopRecord(list, graphID);
				list.AddActionItem(EAction.Stop);
			}
			
			list.AddSeparatorMark();

			list.AddActionItem(EAction.Exit);

			return list;
		}

		/// <summary>
		/// Adds a submenu of user agents for a channel. Picking one stores it on the channel's
		/// network block, restarts the channel and saves the channel.
		/// </summary>
		public static void AddUserAgentValuesList(UicMenuItemList list, Channel ch)
		{
			UicMenuItemList userAgents = new UicMenuItemList(list.OwnerAppWindow);

			List<string> urlsList = new List<string>();
			UserAgent.GetUserAgentList(urlsList);
			// A channel with no network block or no stored agent counts as an empty selection.
			string sel = ch.Network == null ? "" : ch.Network.m_IptvUserAgent;
			if (sel == null)
				sel = "";

			foreach (string onValue in urlsList)
			{
				UicMenuItem mi = new UicMenuItem(list.OwnerAppWindow, onValue, (wnd, index, param)
					=>
					{
						if (ch.Network == null)
						{
							// Default
							ch.Network = new Channel.NetworkChannelBlock();
						}

						// The first entry always stands for the default agent and is stored as an
						// empty string.
						if (index == 0)
						{
							ch.Network.m_IptvUserAgent = "";
						}
						else
						{
							ch.Network.m_IptvUserAgent = param as string;
						}

						Main.SetCurrentChannel( new SetChannelParams(ch, false));

						ChList.ChannelList._m.TrySaveSingleChannelFromBase(ch, ch.m_ID, ChannelsStorage.EQickSaveFields.All);
					}, 
				onValue);
				mi.IsCheckable = true;
				// When no agent is stored, the first entry is checked, because userAgents is still
				// empty while it is being added.
				mi.Checked = (sel == onValue) || 
					(string.IsNullOrEmpty(sel) && (userAgents.Count == 0));

				userAgents.Add(mi);
			}

			list.AddSubList(UserAgent.USER_AGENT_CAPTION, userAgents);
		}

		/// <summary>
		/// Offered only on the three listed Windows platforms; the item toggles from the state read
		/// when the menu was built.
		/// </summary>
		public static void AddTopMostItem(UicMenuItemList list)
		{
			if (GlobalCPC.CpcPlatform == ECpcPlatform.Windows_WPF 
				|| 
				GlobalCPC.CpcPlatform == ECpcPlatform.Windows_WinUI3 
				|| 
				GlobalCPC.CpcPlatform == ECpcPlatform.Windows_ProgDVB)
			{
				bool ch = list.OwnerAppWindow.PlatformDependedWindowApi.IAppMainWindow_GetTopmost();

				list.AddProcItem(g.GetString("Topmost"), () => list.OwnerAppWindow.PlatformDependedWindowApi.IAppMainWindow_SetTopmost(!ch)).SetChecked(ch);
			}
		}

		/// <summary>
		/// Hotkey actions that yield no item are skipped, so missing shortcuts leave no gap in the
		/// submenu.
		/// </summary>
		private static void AddAutoFitZoomValue(UicMenuItemList list, MyKeycode key, bool ch)
		{
			UicMenuItem mi = list.AddMenuHotkeyAction(key);
			if (mi == null)
				return;

			mi.IsCheckable = true;
			mi.Checked = (ch);
		}

		/// <summary>
		/// Adds the "fit app window" submenu only when the auto-fit instance exists and something
		/// is playing.
		/// </summary>
		internal static void AddAppWindowSize(UicMenuItemList list)
		{
			if (AutoFitAppWindow._m != null)
			{
				if (!Main.IsAnyPlayback())
				{
					return;
				}

				int cur = AutoFitAppWindow._m.ZoomValue;

				UicMenuItemList sub = new UicMenuItemList(list.OwnerAppWindow);
				AddAutoFitZoomValue(sub, Actions.MenuHotKeysActions.Shortcuts.AppWndZoom50, cur == 50);
				AddAutoFitZoomValue(sub, Actions.MenuHotKeysActions.Shortcuts.AppWndZoom100, cur == 100);
				AddAutoFitZoomValue(sub, Actions.MenuHotKeysActions.Shortcuts.AppWndZoom150, cur == 150);
				AddAutoFitZoomValue(sub, Actions.MenuHotKeysActions.Shortcuts.AppWndZoom200, cur == 200);
				// Besides percentages, ZoomValue uses -2 for fit-to-width and -1 for
				// fit-to-height.
				AddAutoFitZoomValue(sub, Actions.MenuHotKeysActions.Shortcuts.AppWndZoom2Width, cur == -2);
				AddAutoFitZoomValue(sub, Actions.MenuHotKeysActions.Shortcuts.AppWndZoom2Height, cur == -1);
				sub.AddSeparatorMark();

				UicMenuItem miZoom = sub.AddMenuHotkeyAction(Actions.MenuHotKeysActions.Shortcuts.AppWndAutoZoom);
				if (miZoom != null)
				{
					miZoom.SetChecked(AutoFitAppWindow._m.bAutoSizeAppWindow);
				}

				list.Add(new UicMenuItem(g.GetString("Fit app window to video size"), sub));
			}
		}

		/// <summary>
		/// The submenu stays empty until opened; the item is greyed out when the channel can't be
		/// visualized.
		/// </summary>
		public static void AddVisualisations(UicMenuItemList list, Channel ch)
		{
			UicMenuItem micVisual = new UicMenuItem(list.OwnerAppWindow, g.GetString("Visualization"), null, null );
			micVisual.OpeningEventProc += Visualization_OpeningEventProc;

			micVisual.bEnabled = AudioVisualizationOptions.IsPossibleVisualisation(ch);
			list.Add(micVisual);
		}

		private static UicMenuItemList Visualization_OpeningEventProc(UicMenuItem parent)
		{
			UicMenuItemList mi = new UicMenuItemList(parent.OwnerAppWindow);

			List<string> values = new List<string>();
			values.Add(g.GetString("Subtitles_Disabled"));
			int currentIndex;
			// Index 0 is the prepended "disabled" entry, so the factory's index is shifted by one.
			// For example, factory index 2 with visualization visible checks item 3.
			values.AddRange(API.AudioVisualizationFactory.GetNames(out currentIndex));

			if (AudioVisualizationOptions.GetCurrentVisible(mi.OwnerAppWindow) == false)
				currentIndex = 0;
			else
				currentIndex++;  // 0 for disabled

			foreach (string v in values)
			{
				UicMenuItem itemV = new UicMenuItem(mi.OwnerAppWindow, v, 
					(wnd, index, tag) =>
					{
						// Any index other than 0 turns visualization on using the chosen name.
						AudioVisualizationOptions.SetCurrentMode(wnd, index != 0, values[index]);
						API.AudioVisualizationFactory.ApplyOptions(wnd);
					},
					v);

				// mi.Count before Add equals the index of the item being added.
				itemV.SetChecked(mi.Count == currentIndex);

				mi.Add(itemV);
			}

			return mi;
		}

		/// <summary>
		/// A tag that is not a ModuleInfo clears the visualization module with an empty ID.
		/// </summary>
		static void VisualizationClick(AppWindow wnd, int index, object tag)
		{
			ModuleInfo mi = tag as ModuleInfo;
			if (mi == null)
			{
				EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi.OsWrapper.Module_Set(EModuleListType.Visualization, "");
				return;
			}

			EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi.OsWrapper.Module_Set(EModuleListType.Visualization, mi.ID);
		}

		/// <summary>
		/// The audio submenu is always added, subtitles only for TV channels, and the sub-stream
		/// list is built lazily when opened.
		/// </summary>
		internal static void AddStreams(Channel ch, UicMenuItemList list)
		{
			{
				UicMenuItem miAudio = list.AddSubMenu(EMenuMode.Audio, EAction.SwitchAudioTrack);
			}

			if (ch.ChannelType == EChannelType.Tv)
			{
				UicMenuItem miC = list.AddSubMenu(EMenuMode.ChannelSubtitles, EAction.Subtitles);
			}

			{
				UicMenuItem miC = list.AddSubMenu(EMenuMode.ChannelSubStreams);
				miC.OpeningEventProc += Streams_OpeningEventProc;
			}
		}

		static private UicMenuItemList Streams_OpeningEventProc(UicMenuItem parent)
		{
			UicMenuItemList mi = new UicMenuItemList(parent.OwnerAppWindow);

			int currentIndex = 0;

			// The current index filled in by the call is not used here.
			PlaybackMenusSubsFunctions.CreateChannelStreams(mi, ref currentIndex);

			return mi;
		}

		/// <summary>
		/// A graph is treated as main either when flagged current or when its unsafe ID matches the
		/// current graph's ID.
		/// </summary>
		public static UicMenuItemList Create(AppWindow wnd, GraphID graphID)
		{
			if (graphID.IsCurrent || Main.GetCurrentGraph().ID.UnsafeID == graphID.UnsafeID)
			{
				return CreateMain(wnd, graphID);
			}
			else
			{
				return CreatePip(wnd, graphID);
			}
		}

		/// <summary>
		/// The picture-in-picture menu gets only record and stop for that graph, and only while a
		/// current channel exists.
		/// </summary>
		public static UicMenuItemList CreatePip(AppWindow wnd, GraphID graphID)
		{
			UicMenuItemList list = new UicMenuItemList(wnd);

			Channel ch = CurrentChannelStore.UI_GetCurrent_Channel();
			if (ch != null)
			{
				GenChannelContextMenu.AddStartStopRecord(list, graphID);

				list.AddActionItem(EAction.Stop, graphID);
			}

			return list;
		}

		static void DoNormalWindow(AppWindow wnd)
		{
			wnd.PlatformDependedWindowApi.IAppMainWindow_SetFullscreenMode(EAppMainWindowFullScreenMode.Normal);
		}

	}
}
