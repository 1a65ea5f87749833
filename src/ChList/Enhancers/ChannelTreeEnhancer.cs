/*
 * Filters and rewrites a device's channel list in place, driven by the EnhancersSettings of the
 * CustomListProvider found for the device ID, then passes the list to
 * UniqNameAndIDIfNeed.DoUniqName. A single pass may drop a channel that is scrambled, has type
 * Other, or has a "###" caption with no later marker in its folder. The same pass strips a shared
 * prefix before '|' from every caption of a folder. A folder here is a run of adjacent channels
 * with equal m_FolderName, and FindEndOfFolder finds where that run ends.
 */
using BaseTypes;
using TALSALIA.Customization;
using ChList.Storage;
using System;
using System.Collections.Generic;
using Providers;

namespace ChList.Enhancers
{
    public static class ChannelTreeEnhancer
    {
        public static void Process(DeviceID devID, List<Channel> list)
        {
            if (list == null || list.Count == 0)
                return;

            // Only the first channel's tuner type is checked, so a list that starts with a
            // LocalFiles channel skips every step, DoUniqName included.
            if (list[0].m_TunerType == ETunerType.LocalFiles)
            {
                return;
            }

            var dev = ProvidersManager._m.FindProviderForDeviceID(devID) as CustomListProvider;
            if (dev == null)
                return;
            
            // Taken from the first channel only: a zero transponder ID there sets clearPIDS for
            // DoUniqName.
            bool clearPIDS = list[0].m_ID.m_TransponderID == 0;
            bool b3HashFolder = dev.EnhancersSettings.b3HashAsFolder;
            bool bSkipCrypted = dev.EnhancersSettings.bSkipCrypted;
            bool bSkipNoTVandNoRadio = dev.EnhancersSettings.bSkipNoTVandNoRadio;
            bool bVertDivCut = dev.EnhancersSettings.bCutVertDiv;

            int RemoveCnt = 0;
            int Div1Cut = 0;
            // Each removal does i-- so that the same index is checked again, now holding the next
            // channel.
            for (int i = 0; i < list.Count; i++)
            {
                var ch = list[i];
                if (bSkipCrypted && ch.IsFlag(EChFlags.Scrambled))
                {
                    list.RemoveAt(i--);
                    continue;
                }
                if (bSkipNoTVandNoRadio &&ch.ChannelType == EChannelType.Other)
                {
                    list.RemoveAt(i--);
                    continue;
                }
                var caption = ch.m_Caption;
                if(b3HashFolder)
                {
                    // A marker is dropped unless a later channel in its folder has a caption under
                    // 3 characters or starting with "###". A marker that ends its folder is always
                    // dropped, since the checked range is then empty.
                    if (caption.Length > 3 && caption.Substring(0, 3) == "###")
                    {
                        var endPos = FindEndOfFolder(list, i); 
                        if (!Is3HashMarkerPresent(list, i + 1, endPos))
                        {
                            RemoveCnt++;
                            list.RemoveAt(i--);
                            continue;
                        }
                    }
                }

                if (bVertDivCut)
                {
                    var div1 = caption.IndexOf('|');
                    // The cut is tried only on the first channel of a folder. Example: "Sky|News"
                    // and "Sky|Sport" give div1 = 3 and the shared prefix "Sky", so they become
                    // "News" and "Sport". Later channels in the folder are rewritten before the
                    // loop reaches their own checks.
                    if (div1>=0 && (i == 0 || list[i - 1].m_FolderName != ch.m_FolderName))
                    {
                        var endPos = FindEndOfFolder(list, i);
                        if (IsSameFirstPartBeforeDiv(list, div1, i, endPos))
                        {
                            Div1Cut++;
                            for (int j = i; j <= endPos; j++)
                            {
                                list[j].m_Caption = list[j].m_Caption.Substring(div1+1).TrimStart();
                            }
                        }
                    }
                }
            }
			
            UniqNameAndIDIfNeed.DoUniqName(devID, list, 
				dev.EnhancersSettings.bMergeChannelsWithSameName,
				clearPIDS);
        }

        /// <summary>
        /// Every channel needs '|' at the same index as in the first caption and the same text
        /// before it. A folder of one channel returns true.
        /// </summary>
        static bool IsSameFirstPartBeforeDiv(List<Channel> list, int div, int firstIndex, int endFolderIndex)
        {
            var val = list[firstIndex].m_Caption.Substring(0,div);
            for (int i = firstIndex+1; i <= endFolderIndex; i++)
            {
                if(list[i].m_Caption.Length<=div || list[i].m_Caption[div] != '|' || list[i].m_Caption.Substring(0,div)!= val)
                    return false;
            }
            return true;
        }

        static bool Is3HashMarkerPresent(List<Channel> list, int firstIndex, int last)
        {
            for (int i = firstIndex; i <= last; i++)
            {
                string caption=list[i].m_Caption;

                if (caption.Length < 3 || caption.Substring(0,3)== "###")
                    return true;
            }
            return false;
        }

        static int FindEndOfFolder(List<Channel> list, int firstIndex)
        {
            var folder = list[firstIndex].m_FolderName;
            int valMax = list.Count - 1;
            for (int i = firstIndex+1; i <= valMax; i++)
            {
                if (list[i].m_FolderName != folder)
                    return i - 1;
            }
            return valMax;
        }

        static string CutBeginEndHash(string caption)
        {
            const int BEGIN_HASH = 3;
            int pos1 = caption.Length;
            int pos0 = BEGIN_HASH;

            for (; pos0 < pos1; pos0++)
            {
                if (caption[pos0] != '#')
                    break;
            }

            int pos2 = pos1 - 1;
            for (; pos2 > pos0; pos2--)
            {
                if (caption[pos2] != '#')
                    break;
            }

            return caption.Substring(pos0, pos2 - pos0);
        }
    }
}
