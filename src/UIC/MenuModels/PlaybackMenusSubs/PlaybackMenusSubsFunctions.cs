/*
 * Builds the menu item lists for playback settings of the current channel: letterbox modes, aspect
 * ratio (for the playing channel or for every channel in a tree), audio tracks, sub-streams,
 * subtitles and the video submenu. Each Create function appends items to a caller-supplied
 * UicMenuItemList, and the ones that take ref current write into it the index of the item matching
 * the channel's present setting. Each item carries its value as the click parameter. Click
 * handlers apply that value through the Switch* classes or Main, then either close the left side
 * or return to the TV/radio menu. The ratio-for-all path writes changed channels back to the
 * channel list, saved per device ID.
 */
using System;
using System.Collections.Generic;
using System.Text;

using UIC.LeftSide;
using UIC.RightSide;
using UIC.AppWindows;
using BaseTypes;

using UIC.Actions.Items;
using BaseEngine;
using ChList;
using TALSALIA.Engines;
using TALSALIA.Engines.Settings;
using UIC.DialogPanels;
using UIC.MenuModels;
using UIC.MenuModels.PopupContextMenus;
using TALSALIA.Customization;
using static TALSALIA.PlatformDepended;
using UIC.Managers;
using UIC.Actions;

namespace UIC.MenuModels.PlaybackMenusSubs
{
    class PlaybackMenusSubsFunctions
    {
        /// <summary>
        /// Appends one item per letterbox mode from LetterBoxFunctions.GetList. current is read
        /// from list.Count before the Add, so it is the index the matching item will get, counting
        /// items already in the list. With no current channel, LBM_NONE is treated as selected; if
        /// no mode matches, current keeps its incoming value.
        /// </summary>
        public static void CreateLetterBox(UicMenuItemList list, ref int current)
        {
            ELetterBox[] letterBoxes = LetterBoxFunctions.GetList();
            ELetterBox curLetterBox = ELetterBox.LBM_NONE;
            Channel ch = CurrentChannelStore.UI_GetCurrent_Channel();
            if (ch != null)
            {
                curLetterBox = ch.m_LetterBox;
            }
            foreach (ELetterBox item in letterBoxes)
            {
                string s = LetterBoxFunctions.ToLocString(item);
                if (item == curLetterBox)
                {
                    current = list.Count;
                }
                list.Add(new UicMenuItem(list.OwnerAppWindow, s, OnLetterBoxClick, item));
            }
        }

        /// <summary>
        /// param is the ELetterBox that CreateLetterBox stored on the item; after applying it, the
        /// left side is closed and the right side is left as is.
        /// </summary>
        private static void OnLetterBoxClick(AppWindow wnd, int index, object param)
        {
            SwitchLetterBox.SetLetterBox((ELetterBox)param);
            wnd.IUIMainApi_SwitchMode(ELeftSideMode.None, ERightSideMode.NoChange, null);
        }

        /// <summary>
        /// With div set, the caption gets a " - " prefix so it can be appended to another label,
        /// e.g. "Ratio" followed by " - " and the localized ratio text.
        /// </summary>
        public static string GetRationCaption(Ratio r, bool div)
        {
            string retStr = r.ToLocSting();

            if (!div)
            {
                return retStr;
            }

            return " - " + retStr;
        }
        private static void OnRatioClick(AppWindow wnd, int index, object param)
        {
            SwitchRatio.SetRatio((Ratio)param);
            wnd.IUIMainApi_SwitchMode(ELeftSideMode.None, ERightSideMode.NoChange, null);
        }

        /// <summary>
        /// Appends one item per ratio in RatioExtension.ListForUI, comparing ratios by Value rather
        /// than by reference. The automatic entry (the value of Ratio.Unknow) also shows, in
        /// brackets, the ratio the current graph detected when that is known; a detected 16:9 would
        /// make it read as the auto caption followed by " [16:9]". Without a current channel the
        /// automatic entry is the one selected.
        /// </summary>
        public static void CreatoratioListOne(UicMenuItemList list, ref int current)
        {
            Ratio AutoRatio = Ratio.Unknow();
            Ratio curRatio = AutoRatio;
            Channel ch = CurrentChannelStore.UI_GetCurrent_Channel();
            if (ch != null)
            {
                curRatio = ch.m_Ratio;
            }

            foreach (Ratio item in RatioExtension.ListForUI)
            {
                string s = RatioExtension.ToLocSting(item);
                if (item.Value == AutoRatio.Value)
                {
                    Ratio r = Main.CurrentGraph_GetAutoRatio();
                    if (r.Value != AutoRatio.Value)
                    {
                        s += string.Format(" [{0}]", r.ToLocSting());
                    }
                }
                list.Add(new UicMenuItem(list.OwnerAppWindow, s, OnRatioClick, item));
                // This check runs after the Add, so list.Count - 1 is this item's index.
                if (curRatio.Value == item.Value)
                {
                    current = list.Count - 1;
                }
            }
        }

        /// <summary>
        /// Click parameter for the ratio-for-all menu, pairing the chosen ratio with the tree it
        /// applies to.
        /// </summary>
        private class RatioTag
        {
            public Ratio Ratio;
            public ChannelTree Tree;
            public RatioTag(Ratio r, ChannelTree t)
            {
                Ratio = r;
                Tree = t;
            }
        }

        /// <summary>
        /// Sets ratio r on every channel of the tree whose ratio differs. It reports the playing
        /// channel through channelIfCurrent if that channel is in the tree (matched by reference),
        /// whether or not its ratio changed. Only channels that changed add their device ID for
        /// saving, and IndexOf keeps the IDs unique, so ten changed channels on two devices give a
        /// save with a two-entry DevIDList. Nothing is saved when no ratio changed or the tree is
        /// null.
        /// </summary>
        private static void SetRatioForNodes(ChannelTree tree, Ratio r, out Channel channelIfCurrent)
        {
            channelIfCurrent = null;
            if (tree == null)
            {
                return;
            }

            List<uint> listDevIDs = new List<uint>();
            Channel chCurrent = CurrentChannelStore.UI_GetCurrent_Channel(); 
            foreach (Channel ch in tree.Enums_GetNotUniqueAllChannels())
            {
                if (object.ReferenceEquals(chCurrent,ch))
                {
                    channelIfCurrent = ch;
                }

                if (ch.m_Ratio.Value != r.Value)
                {
                    ch.m_Ratio = r;
                    
                    uint devId = ch.m_ID.m_DevID.All;
                    if (listDevIDs.IndexOf(devId) < 0)
                    {
                        listDevIDs.Add(devId);
                    }
                }
            }

            // The save leaves out extended data and trees and covers just the listed devices.
            if (listDevIDs.Count > 0)
            {
                SaveParameters sp = new SaveParameters();
                sp.bIncludeExt = false;
                sp.bIncludeTrees = false;
                sp.DevIDList = listDevIDs;
                ChList.ChannelList._m.Save(sp);
            }
        }

        /// <summary>
        /// Determines whether all channels of the tree share one ratio. The first channel seeds
        /// currentRatio and sets inited; each later channel is compared by Value, and the first
        /// mismatch sets notSame and stops the loop. An empty tree leaves inited false and
        /// currentRatio untouched. The return value equals notSame, which the caller also receives
        /// through the ref.
        /// </summary>
        private static bool CollectRatioFromNodeList(ChannelTree tree, ref Ratio currentRatio, ref bool notSame, ref bool inited)
        {
            foreach (Channel ch in tree.Enums_GetNotUniqueAllChannels())
            {
                if (inited)
                {
                    if (ch.m_Ratio.Value != currentRatio.Value)
                    {
                        notSame = true;
                        break;
                    }
                }
                else
                {
                    inited = true;
                    currentRatio = ch.m_Ratio;
                }
            }

            return notSame;
        }

        /// <summary>
        /// Applies the tag's ratio to the whole tree and then shows the TV channel list. The
        /// video's ratio is switched too, but only when the playing channel belongs to that tree.
        /// </summary>
        private static void OnRatioClick_All(AppWindow wnd, int index, object o)
        {
            RatioTag t = o as RatioTag;
            Channel chCurrent;
            SetRatioForNodes(t.Tree, t.Ratio, out chCurrent);
            if (chCurrent != null)
            {
                SwitchRatio.SetRatio(t.Ratio);
            }

            MenuPanelFunctions.ShowTvChannelList(wnd);
        }

        /// <summary>
        /// Builds the ratio menu for a whole channel tree; a ratio is marked current only when no
        /// two channels differ. With no tree, notSame stays false and the entry whose value matches
        /// Ratio.Unknow is the one matched. Every item carries the same tree, so a null tree
        /// reaches SetRatioForNodes, which then does nothing.
        /// </summary>
        public static void Channelist_RatioForAlll(DlgPanelInitParams imps, UicMenuItemList list, ref int current)
        {
            Ratio AutoRatio = Ratio.Unknow();
            bool notSame = false, inited = false;

            if (imps.ChannelTree != null)
            {
                CollectRatioFromNodeList(imps.ChannelTree, ref AutoRatio, ref notSame, ref inited);
            }

            foreach (Ratio item in RatioExtension.ListForUI)
            {
                string s = item.ToLocSting();
                UicMenuItem mi = new UicMenuItem(list.OwnerAppWindow, s, OnRatioClick_All, new RatioTag(item, imps.ChannelTree));
                list.Add(mi);
                if (!notSame && AutoRatio.Value == item.Value)
                {
                    current = list.Count - 1;
                }
            }
        }

        /// <summary>
        /// Without lnglist, the tracks and the selected index come from the current graph; a
        /// supplied list uses the caller's selectedIndex, where -1 marks none. Only the selected
        /// track is made checkable and checked. The click handler looks up the track in lnglist by
        /// the index it receives, then returns to the TV/radio menu.
        /// </summary>
        public static void CreateAudioStreamsList(UicMenuItemList list, ref int current, List<StreamItem> lnglist = null, int selectedIndex = -1)
        {
            if (lnglist == null)
            {
                lnglist = Main.CurrentGraph_GetAudioStreams(out selectedIndex);
            }

            int index = 0;
            foreach (StreamItem item in lnglist)
            {
                UicMenuItem mi = new UicMenuItem(
                    list.OwnerAppWindow,
                    item.Text,
                    delegate(AppWindow wnd, int ind, object p)
                    {
                        SwitchAudioTrack.SetAudioTrack(lnglist[ind]);
                        MenuPanelFunctions.LeftMenuItemTvRadioBack(wnd);
                    },
                     item);
                mi.IsCheckable = index == selectedIndex;
                mi.Checked = index == selectedIndex;
                list.Add(mi);
                index++;
            }
            // If the list is still empty, a "..." item is added whose click just goes back without
            // exiting.
            if (list.Count == 0)
            {
                list.Add(new UicMenuItem(list.OwnerAppWindow, "...",
                    () =>
                    {
                        list.OwnerAppWindow.IUIMainApi_Back(EBackType.NotExit, ELeftSideDialogButton.Unknow, false);
                    }));

            }
        }

        /// <summary>
        /// Does nothing unless the current channel is a TV channel. It adds the Ratio and LetterBox
        /// submenu entries. When the window has an OSD it also adds a Zoom item whose caption shows
        /// the zoom percent unless that is 0 or 100 (e.g. "Zoom 150%"), the auto-size submenu on
        /// Windows_ProgDVB, and a Color or Brightness item when brightness control is possible.
        /// </summary>
        public static void CreateVideoFunctions(UicMenuItemList list)
        {
            Channel chCurrent = CurrentChannelStore.UI_GetCurrent_Channel(); 
            if (chCurrent != null && chCurrent.ChannelType == EChannelType.Tv)
            {
                string s = TALSALIA.Loc.g.GetString("Ratio");
                if (chCurrent.m_Ratio.Value != Ratio.Unknow().Value && chCurrent.m_Ratio.Value != new Ratio(4, 3).Value)
                {
                    s += " " + GetRationCaption(chCurrent.m_Ratio, true);
                }
                list.Add(new UicMenuItem(list.OwnerAppWindow, EMenuMode.Ratio, null));

                s = TALSALIA.Loc.g.GetString("LetterBox");
                if (chCurrent.m_LetterBox != ELetterBox.LBM_NONE)
                {
                    s += " " + LetterBoxFunctions.ToLocString(chCurrent.m_LetterBox);
                }
                list.Add(new UicMenuItem(list.OwnerAppWindow, EMenuMode.LetterBox, null));

                s = TALSALIA.Loc.g.GetString("Zoom");
                if (chCurrent.m_Zoom != 0 && chCurrent.m_Zoom != 100)
                {
                    s += string.Format(" {0}%", chCurrent.m_Zoom);
                }
                if (list.OwnerAppWindow.OSD != null)
                {
                    list.Add(new UicMenuItem(list.OwnerAppWindow, s,
                        () => {
                            list.OwnerAppWindow.OSD.ShowZoomInfoPanel(true);
                        }));
                    if (GlobalCPC.CpcPlatform == ECpcPlatform.Windows_ProgDVB)
                    {
                        AddAutoSizeWindowMenu(list);
                    }

                    if (GlobalUI.bIsBrightnessPossible)
                    {
                        // "Color" is shown when more than one colour parameter exists, except on
                        // Windows_ProgDVB, which always shows "Brightness".
                        bool color = VideoColorsController.GetAllColorParameters().Count > 1 && GlobalCPC.CpcPlatform != ECpcPlatform.Windows_ProgDVB;
                        list.Add(new UicMenuItem(list.OwnerAppWindow, color ? TALSALIA.Loc.g.GetString("Color") : TALSALIA.Loc.g.GetString("Brightness"), 
                            () => {
                                // The click does not open the brightness panel directly; it queues
                                // it through Sync.UIRunAsync.
                                Sync.UIRunAsync(list.OwnerAppWindow.OSD.ShowBrightnessPanel);
                            }));
                    }

                }
            }
        }

        /// <summary>
        /// Adds a Zoom item with a nested list holding the ZoomIn and ZoomOut actions and a "100%"
        /// entry that resets zoom through ZoomIn.SetZoom(100).
        /// </summary>
        public static void AddAutoSizeWindowMenu(UicMenuItemList list)
        {
            UicMenuItemList bigse = new UicMenuItemList(list.OwnerAppWindow);
            bigse.AddActionItem(EAction.ZoomIn);
            bigse.AddActionItem(EAction.ZoomOut);

            bigse.Add(new UicMenuItem(list.OwnerAppWindow, "100%", (temp, i, o)=>
                {
                    UIC.Actions.Items.ZoomIn.SetZoom(100);
                }, 0));

            list.Add(new UicMenuItem(TALSALIA.Loc.g.GetString("Zoom"), bigse));
        }

        /// <summary>
        /// A UInt16 param is a sub-channel ID, switched within the current graph; a Channel param
        /// switches to that channel by its ID. Any other param changes nothing, but the menu still
        /// goes back.
        /// </summary>
        private static void OnStreamClick(AppWindow wnd, int index, object param)
        {
            if (param is UInt16)
            {
                Main.SwitchSubChannel(GraphID.Current(), (UInt16)param, true);
            }
            else
            {
                Channel ch = param as Channel;
                if (ch != null)
                {
                    Main.SetCurrentChannel(SetChannelParams.ParamsForChannelID(ch.m_ID, true));
                }
            }
            MenuPanelFunctions.LeftMenuItemTvRadioBack(wnd);
        }

        /// <summary>
        /// Items come from MultiLink.GetListForMenu, whose keys are either sub-channel IDs (UInt16)
        /// or Channel objects, and only ID keys can be marked current. A streamID of 0 makes the
        /// item at index 0 current if its key is an ID; otherwise the key must equal streamID. A
        /// null dictionary leaves the list unchanged.
        /// </summary>
        public static void CreateChannelStreams(UicMenuItemList list, ref int current)
        {
            UInt16 streamID;
            Dictionary<object, string> dict = MultiLink.GetListForMenu(out streamID);
            if (dict != null)
            {
                foreach (KeyValuePair<object, string> pair in dict)
                {
                    list.Add(new UicMenuItem(list.OwnerAppWindow, pair.Value, OnStreamClick, pair.Key));
                    int index = list.Count - 1;
                    bool isCurrent = false;
                    if (pair.Key is UInt16)
                    {
                        isCurrent = streamID == 0 ? index == 0 : streamID == (UInt16)pair.Key;
                    }
                    if (isCurrent)
                    {
                        current = index;
                        list[index].SetChecked(true);
                    }
                }
            }
        }

        private static void OnSubtitlesClick(AppWindow wnd, int index, object param)
        {
            SwitchAudioTrack.SetSubtitlesTrack((BaseEngine.StreamItem)param);

            MenuPanelFunctions.LeftMenuItemTvRadioBack(wnd);
        }

        /// <summary>
        /// Item 0 is always "Subtitles_Disabled" with a null parameter, so track i sits at index i
        /// + 1.
        /// </summary>
        public static void CreateChannelSubtitles(UicMenuItemList list, ref int current)
        {
            list.Add(new UicMenuItem(list.OwnerAppWindow, TALSALIA.Loc.g.GetString("Subtitles_Disabled"), OnSubtitlesClick, null));
            int index;
            List<BaseEngine.StreamItem> lst  = Main.CurrentGraph_GetSubtitles(out index);
            foreach (BaseEngine.StreamItem item in lst)
            {
                list.Add(new UicMenuItem(list.OwnerAppWindow, item.Text, OnSubtitlesClick, item));
            }

            // With tracks present and subtitles off, item 0 is selected; with subtitles on, the
            // graph's index is shifted by one, and a negative index still lands on item 1 via
            // Math.Max. With three tracks (Count 4), index 2 gives 3, but index 3 gives 4, which
            // is out of range, so current becomes -1. With no tracks only the Disabled item
            // exists, and it is checked when subtitles are off.
            if (list.Count > 1)
            {
                if (!EnginesSettings.bEnableSubtitles)
                {
                    current = 0;
                }
                else
                {
                    current = Math.Max(1, index + 1);
                    if (current >= list.Count)
                    {
                        current = -1;
                    }
                }
            }
            else
            {
                list[0].SetChecked(!EnginesSettings.bEnableSubtitles);
            }
        }

	}
}
