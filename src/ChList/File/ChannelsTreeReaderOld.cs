/*
 * Reads and writes the older fixed-layout tree format, which holds only one level of folders. Save
 * flattens the tree into TreeNode records: each top-level folder becomes a record of its direct
 * children's IDs, each run of top-level channels becomes an "@root@" record, and the deleted
 * channels become a final "@deleted@" record. SaveTree writes a header and the records, then
 * patches two offsets near the start. LoadTree checks the header ID and calls ReaderHelper, which
 * ChannelsTreeReader.Load also calls directly. FindChannelsForNodes then turns the records back
 * into nodes by resolving each ID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using NoPCL;
using ChList.Tree;
using BaseTypes;

namespace ChList.File
{
    class ChannelsTreeReaderOld
    {
        /// <summary>
        /// One flat group as it is stored: a caption plus channel IDs in their order.
        /// </summary>
        struct TreeNode
        {
            public string m_Caption;
            public BaseTypes.ChannelID[] m_IDs;
        }

        public static void Save(ChList.ChannelTree tree, NoPCL.PclFile file)
        {
            List<TreeNode> list = new List<TreeNode>();

            ChList.NodesCollection nodes = tree.NodesForFriends;
            // With no top-level nodes the list stays empty, so not even the "@deleted@" record is
            // written.
            if (nodes.Count > 0)
            {
                TreeNode node;
                for (int i = 0; i < nodes.Count; i++)
                {
                    node = new TreeNode();
                    if (nodes[i].Type == Node.EType.Folder)
                    {
                        int len = nodes[i].Nodes.Count;

                        node.m_Caption = nodes[i].Text;
                        // An empty folder stores null, which SaveTree writes as a zero count. Only
                        // direct channel children are copied, so a nested folder leaves a default
                        // ChannelID in its slot.
                        node.m_IDs = len == 0 ? null : new BaseTypes.ChannelID[len];

                        for (int j = 0; j < len; j++)
                        {
                            if (nodes[i].Nodes[j].Type == Node.EType.Channel)
                            {
                                node.m_IDs[j] = nodes[i].Nodes[j].Channel.m_ID;
                            }
                        }
                        list.Add(node);
                    }
                    else
                    {
                        int j;
                        // Counts the run of adjacent top-level channels starting at i. Example:
                        // [ch, ch, folder] gives j = 2, so both channels share one "@root@"
                        // record, and i += 1 lets the loop's i++ reach the folder.
                        for (j = 1; (i + j < nodes.Count) && (nodes[i + j].Type == Node.EType.Channel); j++) ;

                        node.m_Caption = "@root@";
                        node.m_IDs = new BaseTypes.ChannelID[j];
                        list.Add(node);

                        for (int k = 0; k < j; k++)
                        {
                            if (nodes[i + k].Type == Node.EType.Channel)
                            {
                                node.m_IDs[k] = nodes[i + k].Channel.m_ID;
                            }
                        }
                        i += j - 1;
                    }

                }
                TreeNode deletedNode=new TreeNode();
                deletedNode.m_Caption="@deleted@";
                deletedNode.m_IDs = tree.DeletedChannels.ToArray();
                list.Add(deletedNode);
            }
            SaveTree(file, tree.Parameters, list);
        }

        const int TREE_HDR_SIZE = 120;

        static void SaveTree(PclFile file, ChList.Tree.ChListTreeParameters p, List<TreeNode> list)
        {
            System.IO.Stream stream = null;
            System.IO.BinaryWriter bw = null;
            System.IO.BufferedStream bs = null;

            try
            {
                stream = file.CreateStreamForWrite();
                if (stream != null)
                {
                    bs = new System.IO.BufferedStream(stream, 100000);
                    bw = new System.IO.BinaryWriter(bs);

                    long groupSize = 0;
                    long finSize = 0;

                    bw.Write(0x42DFBC3Au);

                    bw.Write((uint)TREE_HDR_SIZE);// hdr size
                    // Marks the two zero placeholders written next. At the end they are
                    // overwritten with the offset where the group records start and the offset
                    // where they end.
                    long letPos = bs.Position;
                    bw.Write((uint)0);            // rez
                    bw.Write((uint)0);            // groups

                    bw.Write((uint)list.Count);   // els
                    ChannelsFileTools.UnicodeMyStringWriter(bw, p.m_Caption, 100);

                    bw.Write(false);            // m_FirstUpdateText
                    bw.Write(false);            // m_ShowCWField
                    bw.Write(false);            // m_ShowChAccessField
                    bw.Write((int)p.m_SortType);
                    bw.Write((int)p.m_GroupType);
                    bw.Write((int)p.m_ChannelNumberMode);
                    // Only the CompactStyle bit of m_TreeFlags is kept in this format.
                    bw.Write((p.m_TreeFlags & ChList.Tree.ETreeFlags.CompactStyle)!=0);

                    bw.Write(false);	        // !tree.bRealPositions
                    bw.Write(false);            // tree.SmartMode
                    bw.Write((int)0);           // m_Options
                    bw.Write((int)0);           // m_SortDirection

                    int cnt = p.m_ShortProviderIDs == null ? 0 : p.m_ShortProviderIDs.Length;
                    bw.Write((short)cnt);
                    for (int i = 0; i < cnt; i++)
                    {
                        bw.Write((short)p.m_ShortProviderIDs[i].m_Position);
                        bw.Write(p.m_ShortProviderIDs[i].m_Lnb);
                        bw.Write(p.m_ShortProviderIDs[i].m_DeviceID.All);
                        bw.Write((byte)p.m_ShortProviderIDs[i].m_TunerType);
                    }

                    groupSize = bs.Position;
                    for (int p2 = 0; p2 < list.Count; p2++)
                    {
                        int len = list[p2].m_IDs == null ? 0 : list[p2].m_IDs.Length;

                        // ReaderHelper starts the next record at this record's start plus this
                        // value.
                        bw.Write((uint)(TREE_HDR_SIZE + 16 + len * 14));

                        ChannelsFileTools.UnicodeMyStringWriter(bw, list[p2].m_Caption, 64);

                        bw.Write((uint)len);
                        for (int i = 0; i < len; i++)
                        {
                            BaseTypes.ChannelID id = list[p2].m_IDs[i];
                            // The ID fields go in SID, transponder, device order, and ReaderHelper
                            // reads them in that same order.
                            bw.Write(id.m_SID);
                            bw.Write(id.m_TransponderID);
                            bw.Write(id.m_DevID.All);
                        }
                    }

                    finSize = bs.Position;

                    // The first placeholder receives groupSize, which ReaderHelper reads as fin
                    // and seeks to.
                    bs.Position = letPos;
                    bw.Write((uint)groupSize);
                    bw.Write((uint)finSize);
                }
            }
            catch (Exception e)
            {
                // Errors are only logged, because the method returns nothing.
                ChannelList.g_Log.WriteLine("SaveTree Error " + e.ToString());
            }
            finally
            {
                try
                {
                    if (bw != null)
                        bw.Close();
                    if (bs != null)
                        bs.Dispose();
                    if (stream != null)
                    {
                        stream.Dispose();
                        file.AfterCloseLastStream();
                    }
                }
                catch
                {
                }
            }
        }

        public static bool LoadTree(PclFile file, ChannelTree tree)
        {
            bool ret = false;
            
            Stream stream=null;
            BinaryReader br = null;
            BufferedStream bs = null;

            // Parameters are replaced before reading, so a failed or rejected load still leaves
            // fresh defaults carrying the file name.
            tree.Parameters = new ChList.Tree.ChListTreeParameters();
            tree.Parameters.m_FileName = file.GetShortFileName2();
            try
            {
                if (file.IsExists())
                {
                    stream = file.OpenExistsStreamForRead();
                    if (stream != null)
                    {
                        bs = new System.IO.BufferedStream(stream, 100000);
                        br = new BinaryReader(bs);
                        // ret stays false for a file of 20 bytes or less, or one with a different
                        // header ID.
                        if (stream.Length > 20 && br.ReadUInt32() == 0x42DFBC3Au)
                        {
                            ret = ReaderHelper(br, tree);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ChannelList.g_Log.WriteLine("LoadTree Error " + e.ToString());
            }
            finally
            {
                try
                {
                    if (br != null)
                        br.Close();
                    if (bs != null)
                        bs.Dispose();
                    if (stream != null)
                    {
                        stream.Dispose();
                        file.AfterCloseLastStream();
                    }
                }
                catch
                {
                }
            }
            return ret;

        }

        public static bool ReaderHelper(BinaryReader br, ChannelTree tree)
        {
            List<TreeNode> nodes = new List<TreeNode>();

            ChList.Tree.ChListTreeParameters p = tree.Parameters;
            Stream stream = br.BaseStream;

            // len is the header-size field and fin is the first patched offset, where group
            // records begin. The second patched offset is read and discarded.
            uint len = br.ReadUInt32();
            uint fin = br.ReadUInt32();
            br.ReadUInt32();                      // groups
            int count = br.ReadInt32();

            // Header sizes below TREE_HDR_SIZE are rejected before any parameter is set.
            if (len < TREE_HDR_SIZE)
                return false;

            p.m_Caption = ChannelsFileTools.UnicodeMyReaderToString(br, 100); 
            // The three flags the writer stores as false are read and discarded.
            br.ReadBoolean();
            br.ReadBoolean();
            br.ReadBoolean();

            p.m_SortType = (ESortType)br.ReadInt32();
            p.m_GroupType = (EGroupType)br.ReadInt32();
            p.m_ChannelNumberMode = (EChannelNumberMode)br.ReadInt32();
            if (br.ReadBoolean())
                p.m_TreeFlags |= ETreeFlags.CompactStyle;

            br.ReadBoolean();
            br.ReadBoolean();
            br.ReadInt32();
            br.ReadInt32();

            p.m_ShortProviderIDs = new ShortProviderID[br.ReadUInt16()];
            for (int i = 0; i < p.m_ShortProviderIDs.Length; i++)
            {
                p.m_ShortProviderIDs[i] = new ShortProviderID(new DeviceID(), ETunerType.UNKNOW);

                p.m_ShortProviderIDs[i].m_Position = br.ReadUInt16();
                p.m_ShortProviderIDs[i].m_Lnb = br.ReadByte();
                p.m_ShortProviderIDs[i].m_DeviceID.All = br.ReadUInt32();
                // The stored tuner-type byte goes through TunerTypes.FromOldIfNeed instead of a
                // plain cast.
                p.m_ShortProviderIDs[i].m_TunerType = TunerTypes.FromOldIfNeed( br.ReadByte());
            }

            // Jumps to where the group records begin, skipping any header bytes beyond the fields
            // read above.
            stream.Position = fin;
            for (int j = 0; j < count; j++)                
            {
                long offset = stream.Position;
                int ln = br.ReadInt32();
                TreeNode node = new TreeNode();
                    
                node.m_Caption = ChannelsFileTools.UnicodeMyReaderToString(br, 64);

                int count1 = br.ReadInt32();
                node.m_IDs = new BaseTypes.ChannelID[count1];


                for (int i = 0; i < count1; i++)
                {
                    BaseTypes.ChannelID ID = default(BaseTypes.ChannelID);

                    ID.m_SID = br.ReadUInt16();
                    ID.m_TransponderID = br.ReadUInt64();
                    ID.m_DevID.All = br.ReadUInt32();

                    node.m_IDs[i] = ID;
                }
                nodes.Add(node);

                // Each record is skipped by its own length field, so any bytes after its IDs are
                // ignored.
                stream.Position = offset + ln;
            }
            return FindChannelsForNodes(nodes, tree);
        }

        static bool FindChannelsForNodes(List<TreeNode> readedNodes, ChannelTree tree)
        {
            BaseTypes.Channel channel;
            ChList.Storage.DevChannelsGroup devChannelsGroup = null;
            ChList.NodesCollection nodes;
            
            tree.NodesForFriends.Clear();
            for (int i = 0; i < readedNodes.Count; i++)
            {
                // The record caption decides placement: "@root@" channels go straight to the top
                // level, "@deleted@" fills DeletedChannels, and any other caption becomes a
                // folder. Records are handled in file order, so folders and root channel runs keep
                // their relative order.
                if (readedNodes[i].m_Caption == "@root@")
                {
                    nodes = tree.NodesForFriends;
                }
                else
                {
                    if (readedNodes[i].m_Caption == "@deleted@")
                    {
                        tree.DeletedChannels.FromArray(readedNodes[i].m_IDs);
                        nodes = null;
                        continue;
                    }
                    else
                    {
                        nodes = new ChList.NodesCollection();
                        tree.NodesForFriends.Add(new ChList.Node(readedNodes[i].m_Caption, nodes));
                    }
                }

                for (int j = 0; j < readedNodes[i].m_IDs.Length; j++)
                {
                    channel = ChannelList._m.FindChannel2(readedNodes[i].m_IDs[j], ref devChannelsGroup);
                    // IDs that FindChannel2 cannot resolve are dropped without logging, and the
                    // method returns true regardless.
                    if(channel!=null)
                    {
                        nodes.Add(new ChList.Node(channel));
                    }
                }
            }
            return true;
        }
    }
}
