/*
 * Writes and reads the binary channel tree file. Save emits a header ID, the tree parameters,
 * optional scan-point and deleted-channel records, then the root node list. Load reads the same
 * layout back into a ChannelTree, or hands a file with the older header ID to
 * ChannelsTreeReaderOld.ReaderHelper. Channels are stored only by ID, so ReadNode resolves each ID
 * through ChannelList._m.FindChannel2. Adjacent sibling channels of one device are packed into a
 * single record, and WriteNode and ReadNode must agree on that grouping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

using NoPCL;
using ChList.Tree;
using ChList.Storage;
using BaseTypes;

namespace ChList.File
{
    class ChannelsTreeReader
    {
        /// <summary>
        /// Save writes this as the first uint, and Load compares the first uint against it to pick
        /// the current layout.
        /// </summary>
        internal const uint StorageFileHeaderID = 0x22de343c;

        const byte TAG_NONE = 0x00;

        // format: uint DevId, ushort position, byte lnb, byte tunerType == 8
        const byte TAG_SCAN_POINTS = 0x12;

        // format: devId, transponderid, sid == 14
        const byte TAG_DELETED = 0x24;

        /// <summary>
        /// Next 4 bytes - is count of node elements
        /// </summary>
        const byte TAG_NODE = 0x30;

        /// <summary>
        /// ChID fully filled. 
        /// ushort Count, 
        /// uint Device ID, 
        /// Count * (ulong Transponder, ushort SID)
        /// </summary>
        const byte TAG_CHANNELS_ID = 0x42;

        /// <summary>
        /// ChID fully transponder id filled, without sids. 
        /// ushort Count, 
        /// uint Device ID, 
        /// Count * ulong Transponder
        /// </summary>
        const byte TAG_CHANNELS_ID_NO_SID = 0x52;

        /// <summary>
        /// Simple attach of one channel.
        /// uint Device ID, 
        /// ulong Transponder, 
        /// ushort SID
        /// </summary>
        const byte TAG_ONE_CHANNEL_ID = 0x60;

        const byte TAG_END = 0xFF;

        /// <summary>
        /// Layout is header id, parameters, optional scan points, optional deleted channels, then
        /// the root node list, then TAG_END. This returns false when writing or closing the file
        /// fails, and the error is logged.
        /// </summary>
        public static bool Save(PclFile file, ChannelTree tree)
        {
            // These start as null so that the finally block closes only what was actually opened.
            System.IO.Stream stream=null;
            System.IO.BinaryWriter bw = null;
            System.IO.BufferedStream bs = null;
            bool ok = true;

            try
            {
                stream = file.CreateStreamForWrite();
                // If no stream is returned, nothing is written and ok stays true.
                if (stream != null)
                {
                    bs = new System.IO.BufferedStream(stream, 20000);
                    bw = new System.IO.BinaryWriter(bs);

                    bw.Write(StorageFileHeaderID);

                    WriteParameters(bw, tree);
                    WriteDeletedChannels(bw, tree.DeletedChannels);

                    // The root list gets a TAG_NODE but no caption, unlike the nested folders
                    // WriteNode writes. Load's top-level loop reads it the same way, going
                    // straight to ReadNode's element count.
                    bw.Write(TAG_NODE);
                    WriteNode(bw, tree.RootNode);

                    bw.Write(TAG_END);
                }
            }
            catch (Exception e)
            {
                ok = false;
                ChannelList.g_Log.WriteLine("Save Error " + e.ToString());
            }
            finally
            {
                // Closing flushes the buffered data, so write errors can surface here, and they
                // also set ok to false. AfterCloseLastStream runs only when a stream was opened.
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
                catch (Exception e)
                {
                    ok = false;
                    ChannelList.g_Log.WriteLine("Save Error " + e.ToString());
                }
            }
            return ok;
        }

        static void WriteParameters(BinaryWriter bw, ChannelTree tree)
        {
            Channel2FileTags.MyUtf8_LongStringWriter(bw, tree.Parameters.m_Caption);
                
            // Enum values are stored as uint in this fixed order, and Load reads them back in the
            // same order.
            bw.Write((uint)(int)tree.Parameters.m_SortType);     
            bw.Write((uint)(int)tree.Parameters.m_GroupType);    
            bw.Write((uint)(int)tree.Parameters.m_TreeFlags);          
            bw.Write((uint)(int)tree.Parameters.m_ChannelNumberMode);  

            List<ShortProviderID> list = tree.Parameters.GetScanPoints();
            if (list.Count > 0)
            {
                bw.Write(TAG_SCAN_POINTS);

                // The length prefix is in bytes, 8 per entry: uint device ID, short position, byte
                // LNB and byte tuner type. Example: 3 scan points give 24.
                bw.Write((ushort)(list.Count * 8));
                foreach (var spid in list)
                {
                    bw.Write(spid.m_DeviceID.All);
                    bw.Write((short)spid.m_Position);
                    bw.Write(spid.m_Lnb);
                    bw.Write((byte)spid.m_TunerType);
                }
            }
        }

        /// <summary>
        /// The uint written first counts nodes, not records. A grouped record covers several nodes,
        /// and ReadNode adds the group size to its counter to stay in step.
        /// </summary>
        private static void WriteNode(System.IO.BinaryWriter bw, Node node)
        {
            int len = node.Nodes.Count;
            NodesCollection coll = node.Nodes;

            bw.Write((uint)len);

            for (int i = 0; i < len; i++)
            {
                switch (coll[i].Type)
                {
                    case Node.EType.Folder:
                        {
                            bw.Write(TAG_NODE);
                            Channel2FileTags.MyUtf8_LongStringWriter(bw, coll[i].Text);
                            WriteNode(bw, coll[i]);
                            break;
                        }
                    case Node.EType.Channel:
                        {                            
                            uint iDev = coll[i].Channel.m_ID.m_DevID.All;
                            
                            // True when at least one channel in the run has a SID other than
                            // 0xABCD. In that case SIDs are stored with TAG_CHANNELS_ID. Otherwise
                            // TAG_CHANNELS_ID_NO_SID leaves them out, and ReadNode sets each SID
                            // to 0xABCD.
                            bool bAllSIDsIsDummy = (coll[i].Channel.m_ID.m_SID != 0xABCD);
                            
                            int j = i + 1;
                            // Extends the run over following nodes that are channels of the same
                            // device. The bound is computed once, with j = i + 1, as the smaller
                            // of ushort.MaxValue - j and the node count. Example: for [A dev1, B
                            // dev1, C dev2] at i = 0 the loop stops at j = 2, so A and B form one
                            // record and C is later written alone as TAG_ONE_CHANNEL_ID.
                            for (int count = Math.Min(ushort.MaxValue - j, len); j < count; j++)
                            {
                                Node node2 = coll[j];
                                if (node2.Type != Node.EType.Channel || node2.Channel.m_ID.m_DevID.All != iDev)
                                    break;
                                bAllSIDsIsDummy |= (node2.Channel.m_ID.m_SID != 0xABCD);
                            }

                            int iSameItems = j - i;
                            if (iSameItems == 1)
                            {
                                bw.Write(TAG_ONE_CHANNEL_ID);

                                bw.Write(iDev);
                                bw.Write(coll[i].Channel.m_ID.m_TransponderID);
                                bw.Write(coll[i].Channel.m_ID.m_SID);
                            }  
                            else // more than 1
                            {
                                if (bAllSIDsIsDummy)
                                {
                                    bw.Write(TAG_CHANNELS_ID);

                                    bw.Write((ushort)iSameItems);
                                    bw.Write(iDev);
                                    
                                    int endIndex = i + iSameItems;
                                    for(;i<endIndex;i++)
                                    {
                                        ChannelID id=coll[i].Channel.m_ID;
                                        bw.Write(id.m_TransponderID);
                                        bw.Write(id.m_SID);
                                    }
                                    // The inner loop left i just past the run, so stepping back
                                    // one lets the outer i++ land on the first node after it.
                                    i--;
                                }
                                else
                                {
                                    bw.Write(TAG_CHANNELS_ID_NO_SID);

                                    bw.Write((ushort)iSameItems);
                                    bw.Write(iDev);

                                    int endIndex = i + iSameItems;
                                    for (; i < endIndex; i++) 
                                    {
                                        bw.Write(coll[i].Channel.m_ID.m_TransponderID);
                                    }
                                    i--;
                                }
                            }
                            break;
                        }
                }
            }
        }

        private static void WriteDeletedChannels(BinaryWriter bw, ChListTreeDeletedChannels deletedChannels)
        {
            ChannelID[] ar=deletedChannels.ToArray();
            if (ar.Length > 0)
            {
                bw.Write(TAG_DELETED);
                // The length prefix is in bytes, 14 per ID: uint device, ulong transponder and
                // ushort SID. Load divides it by 14 to get the count.
                bw.Write((uint)(ar.Length * 14));
                foreach(ChannelID ch in ar)
                {
                    bw.Write(ch.m_DevID.All);
                    bw.Write(ch.m_TransponderID);
                    bw.Write(ch.m_SID);
                }
            }
        }

        internal static bool Load(PclFile file, ChannelTree result)
        {
            // Set before the existence check, so the file name is kept even when nothing is read.
            result.Parameters.m_FileName = file.GetShortFileName2();

            Stream stream = null;
            BinaryReader br = null;
            BufferedStream bs = null;

            // Cleared up front, so a missing file, a file of 20 bytes or less, or an unrecognized
            // header ID all return true with an empty node list.
            result.NodesForFriends.Clear();
            try
            {
                if (file.IsExists())
                {
                    stream = file.OpenExistsStreamForRead();
                    if (stream != null)
                    {
                        bs = new System.IO.BufferedStream(stream, 100000);
                        br = new BinaryReader(bs);

                        if (stream.Length> 20)
                        {
                            uint h1 = br.ReadUInt32();
                            if(h1==StorageFileHeaderID)
                            {
                                result.Parameters.m_Caption = Channel2FileTags.UTF8_ReadLongString(br) ;
                                        
                                result.Parameters.m_SortType = (ESortType)br.ReadUInt32();     
                                result.Parameters.m_GroupType = (EGroupType)br.ReadUInt32();    
                                result.Parameters.m_TreeFlags = (ETreeFlags)br.ReadUInt32();          
                                result.Parameters.m_ChannelNumberMode = (EChannelNumberMode)br.ReadUInt32();  

                                // Records may come in any order until TAG_END, and each TAG_NODE
                                // record appends to NodesForFriends.
                                for (byte b = br.ReadByte(); b != TAG_END; b = br.ReadByte())
                                {
                                    // The tag's low nibble decides the length prefix: 4 means a
                                    // 32-bit length, 2 a 16-bit one, anything else none. TAG_NODE
                                    // (0x30) has no prefix and is followed directly by its element
                                    // count. An unknown tag is skipped using the length read here.
                                    int len = (b & 0x0F) switch
                                    {
                                        (TAG_DELETED & 0x0F) => br.ReadInt32(),
                                        (TAG_SCAN_POINTS & 0x0F) => br.ReadInt16(),
                                        _ => 0,
                                    };

                                    switch (b)
                                    {
                                        case TAG_SCAN_POINTS:
                                            // Example: len 24 gives 3 entries.
                                            int siz = len / 8;
                                            List<ShortProviderID> list = new List<ShortProviderID>();

                                            for (int i = 0; i < siz; i++)
                                            {
                                                var devID = br.ReadUInt32();
                                                var position = br.ReadUInt16();
                                                var lnb = br.ReadByte();
                                                var tt = (ETunerType)br.ReadByte();

                                                ShortProviderID spid = new ShortProviderID(new DeviceID(devID), tt);
                                                spid.m_Lnb = lnb;
                                                spid.m_Position = position;
                                                list.Add(spid);
                                            }
                                            result.Parameters.SetScanPoints(list);
                                            break;

                                        case TAG_DELETED:
                                            int lenDel=len/14;
                                            List<ChannelID> deletedChIDList=new List<ChannelID>();
                                            for (int i = 0; i < lenDel; i++)
                                            {
                                                ChannelID id = new ChannelID();
                                                id.m_DevID.All = br.ReadUInt32();
                                                id.m_TransponderID = br.ReadUInt64();
                                                id.m_SID = br.ReadUInt16();
                                                deletedChIDList.Add(id);
                                            }
                                            result.DeletedChannels.FromArray(deletedChIDList.ToArray());
                                            break;

                                        case TAG_NODE: // 48
                                            ReadNode(br, result.NodesForFriends);
                                            break;

                                        default:
                                            // A tag with no length prefix moves the position by
                                            // zero here.
                                            br.BaseStream.Position += len;
                                            break;
                                    }
                                }
                            }
                            else if (h1 == 0x42DFBC3A)
                            {
                                // The reader is positioned just after the header ID, which is
                                // where ReaderHelper expects to start.
                                return ChannelsTreeReaderOld.ReaderHelper(br, result);
                            }
                        }
                    }
                }

            }
            catch
            {
                // Any read error, such as a truncated file, returns false. The finally block still
                // closes the streams, and nodes already read stay in NodesForFriends.
                return false;
            }
            finally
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

            return true;
        }

        private static void ReadNode(System.IO.BinaryReader br, NodesCollection nodes)
        {
            // el_count counts nodes, so each grouped record below adds n - 1 to i. A channel that
            // FindChannel2 cannot resolve is logged and skipped, so the collection can end up
            // shorter than el_count.
            int el_count = br.ReadInt32();
            // Passed by ref to every lookup in this collection. Each nested ReadNode call starts
            // its own variable from null.
            DevChannelsGroup devChannelsGroup = null;

            for (int i = 0; i < el_count; i++)
            {
                byte b = br.ReadByte();
                switch (b)
                {
                    case TAG_ONE_CHANNEL_ID:
                        ChannelID id0 = default(ChannelID);
                        id0.m_DevID.All = br.ReadUInt32();
                        id0.m_TransponderID = br.ReadUInt64();
                        id0.m_SID = br.ReadUInt16();

                        var c = ChannelList._m.FindChannel2(id0, ref devChannelsGroup);
                        if (c != null)
                            nodes.Add(new Node(c));
                        else
                            ChannelList.g_Log.WriteLine("FindChannel2 one no sid error!");
                        break;
                    case TAG_CHANNELS_ID_NO_SID:
                        int n = br.ReadUInt16();
                        var devID = br.ReadUInt32();
                        i += n - 1;

                        while (n > 0)
                        {
                            ChannelID tmpID = default(ChannelID);
                            tmpID.m_DevID.All = devID;
                            tmpID.m_TransponderID = br.ReadUInt64();
                            tmpID.m_SID = 0xABCD;

                            var ch = ChannelList._m.FindChannel2(tmpID, ref devChannelsGroup);
                            if (ch != null)
                            {
                                nodes.Add(new Node(ch));
                            }
                            else
                            {
                                ChannelList.g_Log.WriteLine("FindChannel2 no sid error!");
                            }
                            n--;
                        }
                        break;
                    case TAG_CHANNELS_ID:
                        {
                            n = br.ReadUInt16();
                            devID = br.ReadUInt32();
                            i += n - 1;

                            while (n > 0)
                            {
                                ChannelID tmpID = default(ChannelID);
                                tmpID.m_DevID.All = devID;
                                tmpID.m_TransponderID = br.ReadUInt64();
                                tmpID.m_SID = br.ReadUInt16();

                                var ch = ChannelList._m.FindChannel2(tmpID, ref devChannelsGroup);
                                if (ch != null)
                                {
                                    nodes.Add(new Node(ch));
                                }
                                else
                                {
                                    ChannelList.g_Log.WriteLine("FindChannel2 error!");
                                }
                                n--;
                            }

                            break;
                        }
                    case TAG_NODE:
                        {
                            Node node = new Node(Channel2FileTags.UTF8_ReadLongString(br), new NodesCollection());
                            ReadNode(br, node.Nodes);
                            nodes.Add(node);

                            break;
                        }
                    default:
                        // Unknown tags inside a node list carry a ushort byte length, which is
                        // read and then skipped.
                        br.BaseStream.Position += br.ReadUInt16();
                        break;
                }
            }
        }
    }

}
