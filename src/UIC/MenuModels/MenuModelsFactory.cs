using UIC.AppWindows;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.MenuModels.ChListMenuSubs;
using UIC.MenuModels.PageMenus;
using UIC.MenuModels.PlaybackMenusSubs;
using UIC.MenuModels.PopupContextMenus;
using UIC.MenuModels.TopMenus;

namespace UIC.MenuModels
{
	/// <summary>
	/// Builds the entries of a menu mode, for the menu panel (isGuiMenu false) or a popup menu
	/// (isGuiMenu true). selected gets the index of the current choice, or stays -1.
	/// </summary>
	public static class MenuModelsFactory
	{
		/// <summary>
		/// The options pages of the options root, each with its page's caption; Codecs only in
		/// Windows codecs mode, the only mode that loads the codecs it lists.
		/// </summary>
		static readonly (ELeftSideMode, string)[] OptionsPages =
		{
			(ELeftSideMode.Options_UI, "Options_UserInterface"), (ELeftSideMode.Options_ChannelList, "Options_ChannelList"),
			(ELeftSideMode.Options_Controls, "Options_Controls"), (ELeftSideMode.Options_AudioParams, "Options_Audio"),
			(ELeftSideMode.Options_Subtitles, "Subtitles"), (ELeftSideMode.Options_VideoGeo, "Options_Video"),
			(ELeftSideMode.Options_VideoColor, "Color"), (ELeftSideMode.Options_VideoCodecs, "Codecs"),
			(ELeftSideMode.Options_Player, "Options_Playback"), (ELeftSideMode.Options_Timeshift, "Timeshift"),
			(ELeftSideMode.Options_Record, "Options_Record"), (ELeftSideMode.Options_Scheduler, "Scheduler"),
			(ELeftSideMode.Options_ProgDvbGuide, "Guide"), (ELeftSideMode.Options_Network, "Network"),
			(ELeftSideMode.Options_ParentControl, "Parent control"), (ELeftSideMode.Options_AppData, "App data"),
			(ELeftSideMode.Options_Debug, "Debug and repair"),
		};

		public static UicMenuItemList CreateMenus3(AppWindow wnd, EMenuMode mode, DlgPanelInitParams imps, out int selected, bool isGuiMenu)
		{
			var list = new UicMenuItemList(wnd);
			selected = -1;
			CreateMenus2(mode, imps, list, ref selected, isGuiMenu);
			return list;
		}

		public static void CreateMenus2(EMenuMode mode, DlgPanelInitParams imps, UicMenuItemList list, ref int selected, bool isGuiMenu)
		{
			AppWindow wnd = list.OwnerAppWindow;
			if (imps == null)
				imps = new DlgPanelInitParams(mode);
			ChList.Node node = imps.Node;
			if (node == null && wnd.ChannelListState != null)
				node = wnd.ChannelListState.CurrentNode;
			bool isBindKey = imps.BoolParam || (imps.ObjectParam is bool && (bool)imps.ObjectParam);
			switch (mode)
			{
				case EMenuMode.MainMenu:
					PagesRootMenu.Create(list, isGuiMenu);
					break;
				case EMenuMode.TopMainMenu:
				case EMenuMode.DirectionUp:
				case EMenuMode.DirectionDown:
					RootTopMainMenu.Create(list, RootTopMainMenu.ECase.Normal, wnd != AppWindowsManager.MainWindow, wnd.ChannelListState != null);
					break;
				case EMenuMode.OptionsRoot:
					if (!TALSALIA.Customization.Manager.Current.GetOptionsRoot(list, isGuiMenu))
						foreach (var (page, caption) in OptionsPages)
							if (page != ELeftSideMode.Options_VideoCodecs || TALSALIA.Customization.GlobalCPC.IsWinCodecsMode)
								list.AddProcItem(TALSALIA.Loc.g.GetString(caption), () => wnd.IUIMainApi_SwitchMode(page, RightSide.ERightSideMode.NoChange, new DlgPanelInitParams()));
					break;
				case EMenuMode.ChannelContext:
					GenChannelContextMenu.CreateContextMenu(list, imps.GraphID, isBindKey, isGuiMenu);
					break;
				case EMenuMode.ChannelContext_Edit:
					GenChannelContextMenu.CreateChannelContextEditFunctions(list, isGuiMenu, node, isBindKey);
					break;
				case EMenuMode.ChannelContext_Playback:
					GenChannelContextMenu.CreateChannelContextPlaybackFunctions(list, isGuiMenu);
					break;
				case EMenuMode.ChannelLongPressMenu:
					GenChannelContextMenu.CreateChannelLongPressMenu(list, imps.Node, isGuiMenu);
					break;
				case EMenuMode.ChannelListContext:
				case EMenuMode.HistoryContext:
					list.AddList(new ChannelListContextMenu(!isGuiMenu).Create(wnd, imps.ChannelTree ?? ChList.ChannelList._m.GetCurrentTree()));
					break;
				case EMenuMode.ListOfChannelList:
					ChannelListContextMenu.CreateListOfListsContext(list);
					break;
				case EMenuMode.ChannelFolderContext:
					new FolderContextMenu(!isGuiMenu).Create(imps, list);
					break;
				case EMenuMode.Fake_TvSources:
					list.AddList(new UicChannelListMenu().CreateUicTopMenu(wnd));
					break;
				case EMenuMode.ChannelSubStreams:
					PlaybackMenusSubsFunctions.CreateChannelStreams(list, ref selected);
					break;
				case EMenuMode.ChannelSubtitles:
					PlaybackMenusSubsFunctions.CreateChannelSubtitles(list, ref selected);
					break;
				case EMenuMode.EpgLanguage:
					GenEpgContextMenus.CreateEpgLanguages(list, ref selected);
					break;
				case EMenuMode.Video2:
					PlaybackMenusSubsFunctions.CreateVideoFunctions(list);
					break;
				case EMenuMode.Audio:
					GenChannelContextMenu.CreateAudioFunctions(list, ref selected, isGuiMenu);
					break;
				case EMenuMode.AudioStreams:
					PlaybackMenusSubsFunctions.CreateAudioStreamsList(list, ref selected);
					break;
				case EMenuMode.Ratio:
					PlaybackMenusSubsFunctions.CreatoratioListOne(list, ref selected);
					break;
				case EMenuMode.LetterBox:
					PlaybackMenusSubsFunctions.CreateLetterBox(list, ref selected);
					break;
				case EMenuMode.ChannelList_RatioForAll:
					PlaybackMenusSubsFunctions.Channelist_RatioForAlll(imps, list, ref selected);
					break;
				case EMenuMode.ChannelList_SortBy:
					ChListMenuSubsSort.ChannelList_CreateSortByMenu(imps, list, ref selected);
					break;
				case EMenuMode.ChannelList_GroupBy2:
					ChListMenuSubsGroup.CreateGroupByMenu(imps, list, ref selected, isGuiMenu, imps.ObjectParam);
					break;
				case EMenuMode.ChannelList_Numbers:
					ChListMenuSubsNumbers.CreateNumbersMenu(imps, list, isGuiMenu);
					break;
				case EMenuMode.ChannelList_LogoStyle:
					ChListMenuSubsFunctions.CreateLogoStyleMenu(list, ref selected, isGuiMenu);
					break;
				case EMenuMode.ChannelList_DislikedFunctions:
					ChListMenuSubsDislike.DislikedMenu(imps, list, isGuiMenu, imps.ObjectParam);
					break;
				case EMenuMode.EpgToolsMenu_List:
					GenEpgContextMenus.CreateEpgListMenu(imps, list, isGuiMenu);
					break;
				case EMenuMode.EpgToolsMenu_ShortList_OnlyForEvent:
					GenEpgContextMenus.CreateEpgShortListMenu(imps, list, isGuiMenu);
					break;
				case EMenuMode.EpgToolsMenu_Grid:
					GenEpgContextMenus.CreateEpgGridMenu(imps, list, isGuiMenu);
					break;
				case EMenuMode.EpgGridZoom:
					GenEpgContextMenus.CreateEpgToolsMenu_Grid_Zoom(list, isGuiMenu);
					break;
				case EMenuMode.EpgGridStyle:
					GenEpgContextMenus.CreateEpgToolsMenu_Style(list, isGuiMenu);
					break;
				case EMenuMode.MultiFavoritesList:
					GenChannelContextMenu.CreateMultiFavoritesList(list, node);
					break;
				case EMenuMode.MultiFavoritesRenameList:
					ChMenuFavorites.AddRenameFavoritesList(list, isGuiMenu);
					break;
				case EMenuMode.WinGraphCodecList:
					GenChannelContextMenu.CreateChannelContextWinGraphCodecs(list);
					break;
				case EMenuMode.PluginsListMenu:
					list.AddList(PluginsMenu.Create(wnd));
					break;
				case EMenuMode.TeletextLanguages:
					Teletext.TeletextMenu.CreateTeletextLanguagesMenu(list);
					break;
				case EMenuMode.VodMenu:
					{
						var owner = imps.ObjectParam as RightSide.UicVOD.VodMenu.IVodContextMenuOwner;
						// by keys: the film of the channel parameters (the focused or the playing one)
						RightSide.UicVOD.VodMenu.Create(list, !isGuiMenu, owner, isGuiMenu ? RightSide.UicVOD.VodMenu.EMenuType.Other : RightSide.UicVOD.VodMenu.EMenuType.OpenByRCKey,
							owner != null ? owner.IVodContextMenuOwner_GetCurrentItem() : (imps.ObjectParam as TALSALIA.Engines.SetChannelParams)?.VodNode);
					}
					break;
				case EMenuMode.RESERVED_FOR_SUBLIST_IN_PARAM2:
					if (imps.ParentItem != null)
					{
						var sub = imps.ParentItem.GetSubMenuList(imps.GraphID, isGuiMenu);
						if (sub != null)
							list.AddList(sub);
					}
					break;
			}
		}

		/// <summary>
		/// The caption of a menu: the parent entry's text when there is one, else the mode's name.
		/// </summary>
		public static string GetMenuCaption(EMenuMode mode, UicMenuItem parent, AppWindow wnd)
		{
			if (parent != null && !string.IsNullOrEmpty(parent.Text))
				return parent.Text;
			switch (mode)
			{
				case EMenuMode.MainMenu:
				case EMenuMode.TopMainMenu:
				case EMenuMode.DirectionUp:
				case EMenuMode.DirectionDown: return TALSALIA.Loc.g.GetString("Main menu");
				case EMenuMode.ChannelListContext: return TALSALIA.Loc.g.GetString("Action_ChannelList");
				case EMenuMode.ChannelContext_Edit: return TALSALIA.Loc.g.GetString("Edit");
				case EMenuMode.ChannelList_SortBy: return TALSALIA.Loc.g.GetString("Sort By");
				case EMenuMode.ChannelList_GroupBy2: return TALSALIA.Loc.g.GetString("GroupBy");
				case EMenuMode.ChannelList_Numbers: return TALSALIA.Loc.g.GetString("Channel_numbers_options");
				case EMenuMode.ChannelList_LogoStyle: return TALSALIA.Loc.g.GetString("StyleOfChannelsWithLogoShort");
				case EMenuMode.Ratio:
				case EMenuMode.ChannelList_RatioForAll: return TALSALIA.Loc.g.GetString("Ratio");
				case EMenuMode.LetterBox: return TALSALIA.Loc.g.GetString("LetterBox");
				case EMenuMode.ChannelSubtitles: return TALSALIA.Loc.g.GetString("Subtitles");
				case EMenuMode.EpgGridZoom: return TALSALIA.Loc.g.GetString("Zoom");
				case EMenuMode.EpgToolsMenu_List: return TALSALIA.Loc.g.GetString("Epg_List");
				case EMenuMode.EpgToolsMenu_Grid: return TALSALIA.Loc.g.GetString("Epg_Grid");
				case EMenuMode.Audio: return Actions.ActionsManager._m.GetActionCaption(Actions.EAction.SwitchAudioTrack);
				case EMenuMode.ChannelList_DislikedFunctions: return Actions.ActionsManager._m.GetActionCaption(Actions.EAction.ToggleDislike);
				case EMenuMode.MultiFavoritesList:
				case EMenuMode.MultiFavoritesRenameList: return TALSALIA.Loc.g.GetString("Favorite");
			}
			return TALSALIA.Loc.g.GetString(mode.ToString());
		}
	}
}
