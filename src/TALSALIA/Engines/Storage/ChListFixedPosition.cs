/*
 * Remembers a place in the channel lists as a list file name plus a channel ID, with a cached node
 * that is looked up again in the loaded channel trees when it no longer matches.
 * RemoteControlPosition keeps one such position in a static field. It replaces that position
 * whenever a Normal or Child channel switch supplies one, writes it to the common ini under the
 * LastChannel section and reads it back through Load. GetNode first trusts the cache, then looks
 * for the tree with the stored file name, and if no tree has that name it searches every tree for
 * the channel ID.
 */
using ChList;
using ChList.Storage;
using TALSALIA.Customization;
using TALSALIA.Engines.Settings;
using Tools;

namespace TALSALIA.Engines.Storage
{
    public class ChListFixedPosition
    {
        /// <summary>
        /// A one-shot override read by Load: when not empty, Load uses it instead of the ini
        /// values, sets the list ID to an empty string and then resets this field to a new empty
        /// ID, so only the next Load is affected.
        /// </summary>
        public static BaseTypes.ChannelID g_ForceChannelID;

        string ListID;
        BaseTypes.ChannelID ChannelID;

        /// <summary>
        /// Whether the position was taken in the all-channels view; saved as AllChannels and handed
        /// back by GetNode through its out parameter.
        /// </summary>
        internal bool _IsAllChannels;

        ChList.Node _CacheValue;

        public ChList.Node CacheValue
        {
            get { return _CacheValue; }
        }

        /// <summary>
        /// Only null counts as empty; an empty string set by Load or the forced path still leads
        /// GetNode into a search.
        /// </summary>
        bool IsEmpty
        {
            get { return ListID == null; }
        }

        /// <summary>
        /// Takes the list from the file name of the node's parent tree, and a node without a tree
        /// leaves the position empty. ChannelID is set only for channel nodes, so a folder node
        /// keeps a list but no channel to find.
        /// </summary>
        public ChListFixedPosition(ChList.Node node, bool allChannels)
        {
            _CacheValue = node;
            _IsAllChannels = allChannels;
            if (node == null)
            {
                ListID = null;
                return;
            }
            ChList.ChannelTree tree = node.ParentChannelTree;
            if (tree == null)
                ListID = null;
            else ListID = tree.Parameters.m_FileName;
            if (node.Type == ChList.Node.EType.Channel)
                ChannelID = node.Channel.m_ID;
        }

        public ChListFixedPosition() { }

        public ChListFixedPosition(VOD.VodFilm film, BaseTypes.ChannelID channelID)
        {
            ChannelID = channelID;
        }

        /// <summary>
        /// Copies the cached node reference too, so both positions share one node until either
        /// resets its cache.
        /// </summary>
        public ChListFixedPosition(ChListFixedPosition p)
        {   
            ListID = p.ListID;
            ChannelID = p.ChannelID;
            _IsAllChannels = p._IsAllChannels;

            _CacheValue = p._CacheValue;
        }

        /// <summary>
        /// Used after the channel lists are rebuilt, so the next GetNode searches the trees instead
        /// of returning a node from the old lists.
        /// </summary>
        public void ResetAfterUpdateOfChannelList()
        {
            _CacheValue = null;
        }

        /// <returns>Узел найден</returns>
        public ChList.Node GetNode(out bool isAllChannel)
        {
            // isAllChannel is false for an empty position; otherwise it mirrors the stored flag,
            // even when no node is found.
            isAllChannel = false;
            if (IsEmpty)
                return null;

            isAllChannel = _IsAllChannels;

            // The cache is returned only while it is still a channel node with the same ID.
            if (_CacheValue != null)
            {
                if (IsSame(_CacheValue))
                    return _CacheValue;
            }

            //поиск по списку
            ChList.ChannelTree ctree = null;
            foreach (ChList.ChannelTree tree in ChList.ChannelList._m.GetTreesList())
            {
                if (tree.Parameters.m_FileName == ListID)
                {
                    ctree = tree;
                    break;
                }
            }
            // When no tree has the stored file name, the first tree containing the channel ID
            // wins, and ListID moves to that tree so later calls find it directly.
            if (ctree == null)
            {
                //поиск по всем спискам если он был удален
                foreach (ChList.ChannelTree tree in ChList.ChannelList._m.GetTreesList())
                {
                    ChList.Node found = tree.FindNodeByID(ChannelID);
                    if (found == null)
                        continue;
                    _CacheValue = found;
                    ListID = tree.Parameters.m_FileName;
                    return _CacheValue;
                }
            }
            if (ctree == null)
                return null;
            // The result replaces the cache, including null when the channel is not in the named
            // tree.
            _CacheValue = ctree.FindNodeByID(ChannelID);
            return _CacheValue;
        }

        /// <summary>
        /// Returns the node that the first tree to fill n through Info_CountOfChannelsMax2 puts
        /// there; this position's own list and channel play no part.
        /// </summary>
        public ChList.Node GetFistChannelNode()
        {
            ChList.Node n = null;
            foreach (ChList.ChannelTree tree in ChList.ChannelList._m.GetTreesList())
            {
                tree.Info_CountOfChannelsMax2(ref n);
                if (n != null) return n;
            }
            return null;
        }

        private bool IsSame(ChList.Node node)
        {
            return node.Type == ChList.Node.EType.Channel &&
                node.Channel.m_ID.CompareIDes(ChannelID) == 0;
        }

        /// <summary>
        /// The stored ID is replaced only when one is already stored, so an empty position stays
        /// empty.
        /// </summary>
        public void UpdateCurrentChannelAfterPmtParse(BaseTypes.Channel ch)
        {
            if (ch == null || ChannelID.IsEmpty())
                return;

            ChannelID = ch.m_ID;
        }

        public void Save(NetIniFile ini, string key)
        {
            ini.BeginTransaction();
            ini.WriteString(key, "LastChannelID", ChannelID.IsEmpty() ? "" : ChannelID.GetAsString());
            ini.WriteString(key, "LastListID", string.IsNullOrEmpty(ListID) ? "" : ListID);
            ini.WriteBool(key, "AllChannels", _IsAllChannels);
            ini.EndTransaction();
        }

        public void Load(NetIniFile ini, string key)
        {
            if (g_ForceChannelID.IsEmpty())
            {
                string str = ini.ReadString(key, "LastChannelID", "");
                if (!string.IsNullOrEmpty(str))
                    ChannelID.PutFromString(str);
                ListID = ini.ReadString(key, "LastListID", "");
                _IsAllChannels = ini.ReadBool(key, "AllChannels", false);
            }
            else
            {
                ChannelID = g_ForceChannelID;
                ListID = "";
                g_ForceChannelID = new BaseTypes.ChannelID();
            }
        }

    }

    /// <summary>
    /// Позиция в списке каналов, сохраняется после переключения канала
    /// и является стартовой позицией при срабатывании some remote control
    /// </summary>
    public class RemoteControlPosition
    {
        static ChListFixedPosition _Position;

        /// <summary>
        /// StopCurrent stores and saves a fresh empty position. Modes other than Normal and Child
        /// leave the remembered position unchanged.
        /// </summary>
        public static void OnSetChListPosition(SetChannelParams prms)
        {
            if (prms == null) 
                return;
            if (prms.Operation == SetChannelParams.EOperation.StopCurrent)
            {

                _Position = new ChListFixedPosition();
                Save();
                return;
            }
            if (prms.ChListPosition != null)
            {
                switch (prms.SetChildChannelMode)
                {
                    case BaseEngine.ESetChildChannelMode.Normal:
                    case BaseEngine.ESetChildChannelMode.Child:
                        _Position = prms.ChListPosition;
                        Save();
                        break;
                }
            }
        }

        static void Save()
        {
            if (_Position != null)
            {
                _Position.Save(CpcEnginesOptions.CommonIni, "LastChannel");
            }
        }

        /// <summary>
        /// Replaces the position with the first channel node found in any tree and sets the
        /// all-channels flag if the customization default forces it or the previous position had
        /// it. Returns false when nothing is loaded or no channel is found; the new position is not
        /// saved here.
        /// </summary>
        public static bool SetFirstChannelInList()
        {
            if (_Position == null)
                return false;
            ChList.Node n = _Position.GetFistChannelNode();
            if (n != null)
            {
                _Position = new ChListFixedPosition(n, CpcEnginesCustomManager.Current.GetDefault_BoolValue(ECpcBool.ForceAllChannelsForFirstChannelOnStart) || _Position._IsAllChannels);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Always creates a position before reading, so GetNode works after Load even when the ini
        /// has no LastChannel section.
        /// </summary>
        public static void Load()
        {
            _Position = new ChListFixedPosition();
            _Position.Load(CpcEnginesOptions.CommonIni, "LastChannel");
        }

        public static void UpdateCurrentChannelAfterPmtParse(BaseTypes.Channel ch)
        {
            if (_Position != null)
            {
                _Position.UpdateCurrentChannelAfterPmtParse(ch);
            }
        }

        public static void ResetAfterUpdateOfChannelList()
        {
            if (_Position != null)
                _Position.ResetAfterUpdateOfChannelList();
        }

        public static ChList.Node GetNode(out bool isAllChannels)
        {
            isAllChannels = false;
            if (_Position != null)
                return _Position.GetNode(out isAllChannels);
            return null;
        }

        public static void OnStop()
        {
        }
    }
}
