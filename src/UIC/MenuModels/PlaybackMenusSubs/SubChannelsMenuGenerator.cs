/*
 * Builds the menu of alternative streams (sub-channels) for the current channel and handles their
 * clicks. InitSubChannelsMenuItem fetches an AdditionStreamUrlCollection for the chosen filter,
 * clears the menu and hands the tree to InitSubChannelsMenuItemHelper. The helper recurses into
 * child lists to build nested submenus and reports through isPossible whether any item is enabled.
 * Every item's click calls SubChannelsClick with its stream or channel. The helper stores the
 * filter in each stream's m_GuiTag, and SubChannelsClick later reads it to choose between
 * switching playback and downloading a clip.
 */
using System;

using System.Collections.Generic;
using TALSALIA.Customization;

using TALSALIA.Engines;
using UIC.DialogPanels;
using static TALSALIA.PlatformDepended;
using ChList;
using ChList.Storage;
using BaseEngine;
using BaseTypes;
using Providers;
using Tools;
using UIC.LeftSide;
using UIC.RightSide;
using UIC.Managers;
using UIC.AppWindows;

using UIC.Actions;
using UIC.Actions.Items;
using UIC.MenuModels;
using UIC.Actions.MenuHotKeysActions;

namespace UIC.MenuModels.PlaybackMenusSubs
{
	public class SubChannelsMenuGenerator
	{
        /// <summary>
        /// Never set in this code, so it stays false; while false, single-child levels are
        /// collapsed rather than shown as one-item submenus.
        /// </summary>
        private static bool bMakeAllTree;

        /// <summary>
        /// URLs longer than this are shown as their last 80 characters.
        /// </summary>
        private const int MAX_URL_LEN_IN_MENU = 80;

        /// <summary>
        /// Returns true only when it flattened a lone root with children into the same menu,
        /// otherwise false. Items from sameChannels come first, one per channel whose device has a
        /// provider, each labelled with the provider caption. Nested calls pass null for
        /// sameChannels, so those items appear only at the top level.
        /// </summary>
        private static bool InitSubChannelsMenuItemHelper(UicMenuItemList menulist, AdditionStreamUrlManager.EFilter eFilter,
            ref bool isPossible,
            List<AdditionStreamUrl> subs2, AdditionStreamUrl current, bool isCrypted, List<Channel> sameChannels)
        {
            if (sameChannels != null)
            {
                foreach (Channel ch in sameChannels)
                {
                    Provider p = Providers.ProvidersManager._m.FindProviderForDeviceID(ch.m_ID.m_DevID);
                    if (p != null)
                    {
                        menulist.AddProcItem(p.GetCaption(), delegate() { SubChannelsClick(ch); });
                    }
                }
            }
            if (!bMakeAllTree && subs2.Count == 1 && subs2[0].m_Childs != null)
            {
                InitSubChannelsMenuItemHelper(menulist, eFilter, ref isPossible, subs2[0].m_Childs, current, isCrypted, null);
                return true;
            }

            // The index and sort decisions are made on the whole list before any item is skipped.
            bool bNeedIndexs = Tools.SubChannelsManager._m.IsNeedIndexs(subs2, isCrypted);
            if (Tools.SubChannelsManager._m.IsNeedSort(subs2))
            {
                subs2.Sort(Tools.SubChannelsManager._m.SortCompare);
            }

            bool addInfo = false;
            Channel ch2 = CurrentChannelStore.UI_GetCurrent_Channel();
            if (ch2 != null)
            {
                Provider p = Providers.ProvidersManager._m.FindProviderForDeviceID(ch2.m_ID.m_DevID);
                if (p != null)
                {
                    addInfo = (p.GetAvailableFunctions() & AvailableFunctions.VisibleUrl) == AvailableFunctions.VisibleUrl;
                }
            }
            
            for(int iSub2 = 0 ; iSub2 < subs2.Count; iSub2++)
            {
                AdditionStreamUrl sub = subs2[iSub2];

                if (!bMakeAllTree)
                {
                    // For example, a chain A → B → C of single children is shown as one item for
                    // C, and C's children become its submenu.
                    while(sub.m_Childs != null && sub.m_Childs.Count == 1)
                    {
                        sub = sub.m_Childs[0];                        
                    }
                }

                // HLS audio and subtitle renditions are not offered as menu items.
                if (sub.m_LinkType == EAdditionStreamUrlType.HlsStreamAudio ||
                       sub.m_LinkType == EAdditionStreamUrlType.HlsStreamSubtitles)
                {
                    continue;
                }

                string text = Tools.SubChannelsManager.GenSubChannelCaption(sub, isCrypted);

                if (bNeedIndexs)
                {
                    // The number is menulist.Count + 1, so it counts provider items and earlier
                    // items of this list but not skipped HLS entries; with two items already
                    // present, the next caption starts with "#3".
                    text = string.Format("#{0} {1}", menulist.Count + 1, text);
                }

                UicMenuItem item = menulist.AddProcItem(text, delegate() { SubChannelsClick(sub); });

                // Checked compares references, and no item is ever checked in the download menu.
                item.Checked = (object)sub == (object)current && eFilter != AdditionStreamUrlManager.EFilter.ForDownload;

                // The URL is added as a second caption line only for unencrypted streams, and only
                // when the current channel's provider reports VisibleUrl.
                if (!isCrypted && addInfo)
                {
                    string urlltext = sub.m_Url;
                    if (urlltext.Length > MAX_URL_LEN_IN_MENU)
                    {
                        urlltext = string.Format("... {0}",urlltext.Substring(urlltext.Length - MAX_URL_LEN_IN_MENU));
                    }
                    item.Text += "\r\n" + urlltext;
                }
                item.bEnabled =
                    eFilter == AdditionStreamUrlManager.EFilter.ForDownload ? sub.m_IsDownloadPossible : sub.m_IsSupportedForPlayback;

                if (item.bEnabled)
                {
                    isPossible = true;
                }

                // The filter is stored on the stream itself so that SubChannelsClick can tell
                // later which menu the click came from.
                sub.m_GuiTag = (int)eFilter;
                if (eFilter == AdditionStreamUrlManager.EFilter.ForDownload)
                {
                    // In the download menu, a leaf that cannot be played is disabled even if it is
                    // downloadable; isPossible has already been set above from the earlier enabled
                    // state.
                    if (!sub.m_IsSupportedForPlayback && sub.m_Childs == null)
                    {
                        item.bEnabled = false;
                    }
                }

                if (sub.m_Childs != null)
                {
                    UicMenuItemList subList = new UicMenuItemList(menulist.OwnerAppWindow);

                    InitSubChannelsMenuItemHelper(subList, eFilter, ref isPossible, sub.m_Childs, current, isCrypted, null);

                    // A child list that produced no items, e.g. one holding only HLS audio or
                    // subtitle entries, attaches no submenu.
                    if (subList.Count > 0)
                    {
                        item.SubList = subList;
                    }
                }
            }

            return false;
        }


        /// <summary>
        /// Without a graph, the current graph ID is used. For OnlyVideoForPlayback the collection
        /// always comes from SubChannelsManager, which receives any supplied subs; for other
        /// filters a supplied collection is used as is, and only a null one is fetched. The menu is
        /// cleared before any return, so a false result leaves it empty. Returns true when at least
        /// one item was added; isPossible can only be set to true here, never reset.
        /// </summary>
        public static bool InitSubChannelsMenuItem(Graph graph, 
                UicMenuItemList menulist, AdditionStreamUrlManager.EFilter eFilter,
                ref bool isPossible, AdditionStreamUrlCollection subs = null)
        {
            Channel ch = CurrentChannelStore.GetLocalCopyOfCurrentChannel(graph);
            List<Channel> sameChannels = new List<Channel>();

            BaseEngine.GraphID gdi = graph == null ? GraphID.Current() : graph.ID;

            if (eFilter == AdditionStreamUrlManager.EFilter.OnlyVideoForPlayback)
            {
                subs = SubChannelsManager.GetSubChannelsAndSameChannelsFromOtherProviders(ch, gdi, subs);
            }
            else
            {
                if (subs == null)
                {
                    subs = AdditionStreamUrlManager.GetAdditionStreamUrlCollecttion(ch, gdi, eFilter);
                }
            }

            menulist.Clear();

            if (subs == null)
            {
                return false;
            }

            if (sameChannels.Count == 0 && subs.m_SubChannels.Count == 0 )
            {
                return false;
            }

            InitSubChannelsMenuItemHelper(menulist, eFilter, ref isPossible, subs.m_SubChannels, subs.m_Current, Channel.IsCrypterUrl(ch.m_Url), sameChannels);
            return menulist.Count > 0;
        }

        
        /// <summary>
        /// A Channel tag switches straight to that channel. An AdditionStreamUrl tag requires a
        /// current channel: a playable stream clicked in the OnlyVideoForPlayback menu is played,
        /// and anything else is downloaded as a clip.
        /// </summary>
        public static void SubChannelsClick(object tag)
        {
            Channel ch2 = tag as Channel;
            if (ch2 != null)
            {
                Main.SetCurrentChannel(new SetChannelParams(ch2, false));
                return;
            }

            Channel chCurrent = CurrentChannelStore.UI_GetCurrent_Channel();

            if (tag != null && tag is AdditionStreamUrl && chCurrent != null)
            {
                AdditionStreamUrl url = (AdditionStreamUrl) tag;
                AdditionStreamUrlManager.EFilter f = (AdditionStreamUrlManager.EFilter) url.m_GuiTag;
                if (url.m_IsSupportedForPlayback && 
                    f == AdditionStreamUrlManager.EFilter.OnlyVideoForPlayback)
                {
                    if (chCurrent != null)
                    {
                        // The stored channel is looked up by the current channel's ID so the
                        // chosen sub-channel ID persists. A SubStreams block is created only for a
                        // non-zero ID, and an existing block is reset to 0 when ID 0 is chosen.
                        Channel forPlay = ChList.ChannelList._m.FindChannel(chCurrent.m_ID);
                        if (forPlay != null)
                        {
                            if (url.m_ID != 0 && forPlay.SubStreams == null)
                            {
                                forPlay.SubStreams = new Channel.SubStreamsBlock();
                            }

                            if (forPlay.SubStreams != null)
                            {
                                forPlay.SubStreams.m_SubChannelID = url.m_ID;
                            }

                            ChList.ChannelList._m.TrySaveSingleChannelFromBase(forPlay, ChannelsStorage.EQickSaveFields.All, true);

                            Main.SetCurrentChannel(new SetChannelParams(forPlay, false));

                        }
                        else
                        {
                            // When the current channel is not in the list, a temporary channel is
                            // built from its URL and caption, and its sub-channel choice is not
                            // saved.
                            Channel temp = Tools.ItvFunctions.GetChannelForCustomUrl(chCurrent.m_Url, chCurrent.m_Caption);
                            if (temp == null)
                            {
                                Dialogs.ErrorMessageBox("GetChannelForCustomUrl Error!");
                                return; 
                            }
                            if (url.m_ID != 0 && temp.SubStreams == null)
                            {
                                temp.SubStreams = new Channel.SubStreamsBlock();
                            }

                            if (temp.SubStreams != null)
                            {
                                temp.SubStreams.m_SubChannelID = url.m_ID;
                            }

                            Main.SetCurrentChannel(new SetChannelParams(temp, false));
                        }                        
                    }
                }
                else
                {
                    // The download stops here when CheckAndShowLimitMessage returns false.
                    if (!TALSALIA.PlatformDepended.AppBilling.CheckAndShowLimitMessage())
                    {
                        return;
                    }

                    ExchangeHub.ClipsDownloadManager.DownloadSubChannelClip(chCurrent, url);
                }
            }
        }
    }
}
