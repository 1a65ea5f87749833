/*
 * Makes channel captions unique within each folder and, on request, builds IDs for channels and
 * separates IDs that still clash. DoUniqName sorts a copy of the list by folder and caption so
 * duplicates sit side by side. It then either merges each duplicate into the first channel of its
 * group as an extra link or numbers its caption. Afterwards it derives an ID from caption and
 * folder for each remaining channel and passes the list to UpdateOnlyUniqChannelID, which rebuilds
 * colliding neighbours' IDs from their URLs.
 */
using System;
using System.Collections.Generic;

using BaseTypes;

namespace ChList.Enhancers
{
    class UniqNameAndIDIfNeed
    {
        internal static void DoUniqName(
            DeviceID devID,
            List<Channel> list2,
            bool bMergeChannelsWithSameName,
            bool bNeedGenID)
        {

            DateTime start_generation_time = DateTime.UtcNow;

            List<Channel> lst_sorted = new List<Channel>(list2.Count);
            lst_sorted.AddRange(list2);

            lst_sorted.Sort(SortByFolderCaption);

            // Reads index 0 unconditionally, so list2 must not be empty.
            Channel prev = lst_sorted[0];
            ushort incr = 0;
            for (int t = 1; t < lst_sorted.Count; t++)
            {
                Channel ch = lst_sorted[t];
                // Each channel is compared with the first channel of its group, not the one before
                // it, so renamed captions do not end the group.
                if (prev.m_Caption == ch.m_Caption && prev.m_FolderName == ch.m_FolderName)
                {
                    if (bMergeChannelsWithSameName)
                    {//mergin
                        AdditionLink link = new AdditionLink();
                        link.m_Url = ch.m_Url;
                        link.m_ID = ++incr;
                        if (prev.SubStreams == null)
                            prev.SubStreams = new Channel.SubStreamsBlock();
                        prev.SubStreams.m_AdditionLinks.Add(link);
                        // The duplicate leaves both the sorted copy and the caller's list; t is
                        // stepped back so the entry that moved into its place is checked.
                        lst_sorted.RemoveAt(t--);
                        list2.Remove(ch);
                    }
                    else
                    {
                        // Three "News" entries in one folder become "News", "News #1" and "News
                        // #2".
                        ch.m_Caption += " #" + (++incr).ToString();
                    }
                }
                else
                {
                    // A new caption or folder restarts numbering and link IDs at 1.
                    incr = 0;
                    prev = ch;
                }

            }


            if (ChannelList.g_Log.IsLogEnabled)
            {
                DateTime merged_generation_time = DateTime.UtcNow;
                ChannelList.g_Log.WriteLine("DoUniqName: (ms)" + ((int)(merged_generation_time - start_generation_time).TotalMilliseconds));
            }

            //generate ID
            if (bNeedGenID == false)
                return;

            foreach (Channel ch in lst_sorted)
            {
                // The third argument is passed as a fixed constant.
                ch.m_ID.SetIptvID(ch.m_Caption, ch.m_FolderName, 0xABCD);
            }

            UpdateOnlyUniqChannelID(devID, lst_sorted);
        }


        private static int SortByFolderCaption(Channel x, Channel y)
        {
            int i = x.m_FolderName.CompareTo(y.m_FolderName);

            if (i == 0)
                return x.m_Caption.CompareTo(y.m_Caption);

            return i;
        }

        private static int SortByID(Channel x, Channel y)
        {
            return x.m_ID.CompareIDstrict(y.m_ID);
        }

        /// <summary>
        /// Walks adjacent pairs from the end; where two neighbours have strictly equal IDs but
        /// different URLs, both get an ID rebuilt from their own URL. Only neighbours in the given
        /// order are compared. Returns true when at least one pair was changed.
        /// </summary>
        private static bool UpdateOnlyUniqChannelID(DeviceID devID, List<Channel> listSoertedByName)
        {
            int count = 0;
            DateTime mi = DateTime.UtcNow;
            List<Channel> listSoertedByID = listSoertedByName;
            DateTime mi1 = DateTime.UtcNow;
            for (int j = listSoertedByID.Count - 1; j > 0; j--)
            {
                int i = j - 1;
                if (listSoertedByID[j].m_ID.CompareIDstrict(listSoertedByID[i].m_ID) == 0)
                {
                    if (listSoertedByID[j].m_Url != listSoertedByID[i].m_Url)
                    {
                        listSoertedByID[j].m_ID.SetDvbOverIPID(listSoertedByID[j].m_Url, 0xABCD);
                        listSoertedByID[i].m_ID.SetDvbOverIPID(listSoertedByID[i].m_Url, 0xABCD);
                        count++;
                    }
                }
            }

            if (ChannelList.g_Log.IsLogEnabled)
            {
                TimeSpan T3 = DateTime.UtcNow - mi;
                TimeSpan T2 = mi1 - mi;
                ChannelList.g_Log.WriteLine("UpdateOnlyUniqChannelID: (ms)" + ((int)T3.TotalMilliseconds));
            }

            return count > 0;

        }
    }
}
