/*
 * Exposes the channel lists as a VOD source: each channel tree's root and folders become browsable
 * VodChListFolder nodes, and each channel becomes a VodChListFilm item. The owner calls
 * IVodSource_RequestInitData first to register itself, then IVodSource_RequestFilms. That call
 * lists the trees' roots for an empty path, or the children of the deepest folder, and reports
 * them back synchronously. Static helpers let VodRequestParams.Load turn saved folder IDs back
 * into a path. The constructor subscribes to an event that stays attached until
 * IVodSource_BeforeDestroy removes it.
 */
using ChList;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using static TALSALIA.Loc;
using BaseTypes;

namespace VOD.VodSources
{
    /// <summary>
    /// Path folder wrapping a channel-tree node; it keeps only the All part of the device ID it is
    /// given.
    /// </summary>
    public class VodChListFolder : VodFolderBase
    {
        uint _DevID;
        public uint DevID => _DevID;
        internal Node _Node;
        public string m_LogoFileNameCache;

        public VodChListFolder(Node n, DeviceID devID)
        {
            _Node = n;
            _DevID = devID.All;
        }

        public override string GetCaption()
        {
            return _Node.Text;
        }

        /// <summary>
        /// The F tag makes VodRequestParams.Load pass this folder's saved ID to DoRawPathIfNeed.
        /// </summary>
        public override string IRequestPathItem_GetItemID()
        {
            return VodRequestParams.PathItemID.ChListFolder;
        }

        /// <summary>
        /// Any path containing such a folder makes VodRequestParams.IsPreventCaching return true.
        /// </summary>
        public override bool IsPreventCaching()
        {
            return true;
        }
    }

    /// <summary>
    /// Playable item wrapping a channel-tree node, marked fully present as soon as it is created.
    /// </summary>
    public class VodChListFilm : VodBaseItem
    {
        public Node _Node;
        private string ImageFileName;

        public VodChListFilm(Node n)
        {
            PresentFlags = EPresentFlags.AllREADY;
            _Node = n;
            // For channel nodes, one marker string, chosen by whether the channel is TV, is
            // written both to ImageFileName and to the channel's own m_LogoFileNameCache.
            if (_Node.Type == Node.EType.Channel)
            {
                ImageFileName = _Node.Channel.m_LogoFileNameCache = _Node.Channel.ChannelType == BaseTypes.EChannelType.Tv ? ":v" : ":r";
            }
        }

        public override string GetCaption()
        {
            return _Node.Text;
        }

        /// <summary>
        /// Only channel nodes have a logo URL; folders and other nodes give an empty string.
        /// </summary>
        public override string GetSmallCoverUrl()
        {
            if (_Node.Type != Node.EType.Channel)
            {
                return "";
            }
            return _Node.Channel.m_LogoUrl;
        }
    }

    public class ChListVodSource : IVodSource
    {
        IVodSourceOwner _Owner;
        string _LastListFileName;

        public ChListVodSource()
        {
            // The handler stays attached to the shared ChannelList until IVodSource_BeforeDestroy
            // detaches it.
            ChannelList._m.OnAsyncImportChannel += _m_OnAsyncImportChannel;
        }

        private void _m_OnAsyncImportChannel(ImportChannelsParams _params)
        {
            if (_params == null)
            {
                return;
            }
            var id = IVodSource_GetDeviceID2();
            // A refresh is posted to the UI thread when the import targets this source's device,
            // or when this source's device ID has All equal to 1.
            if (_params.m_DevID == id.All || id.All == 1)
            {
                TALSALIA.PlatformDepended.Sync.UIRunAsync(() => RefreshHelper());
            }
        }

        void RefreshHelper()
        {
        }

        public void IVodSource_BeforeDestroy()
        {
            // The handler is detached before downloads are stopped, so no import event reaches a
            // source that is being torn down.
            ChannelList._m.OnAsyncImportChannel -= _m_OnAsyncImportChannel;
            IVodSource_StopCurrentDownloadProcess();
        }

        public void IVodSource_StopCurrentDownloadProcess()
        {
        }

        public bool IVodSource_RequestInitData(IVodSourceOwner owner, VodRequestParams req)
        {
            // This must run before IVodSource_RequestFilms, which reports through _Owner. Init
            // data is reported at once with null, and the call always returns true.
            _Owner = owner;
            _Owner.IVodSourceOwner_InitDataReceived(null);
            return true;
        }

        /// <summary>
        /// Non-folders come before folders (folder against channel gives 1 - 0 = 1), and roots
        /// compare by text. Otherwise nodes compare by position: m_IndexInSourceList for channels,
        /// Index for the rest. Example: channels at positions 3 and 7 give 3 - 7 = -4, so position
        /// 3 comes first.
        /// </summary>
        int NodeCompare(Node a, Node b)
        {
            int result = (a.Type == Node.EType.Folder ? 1 : 0) - (b.Type == Node.EType.Folder ? 1 : 0);
            if (result != 0)
            {
                return result;
            }
            if (a.Type == Node.EType.Root)
            {
                return a.Text.CompareTo(b.Text);
            }
            int aIndex = a.Type == Node.EType.Channel ? a.Channel.m_IndexInSourceList : a.Index;
            int bIndex = b.Type == Node.EType.Channel ? b.Channel.m_IndexInSourceList : b.Index;
            return aIndex - bIndex;
        }

        /// <summary>
        /// Exact, case-sensitive text match within the given list only; children are not searched.
        /// </summary>
        static Node FindRawNode(List<Node> nodes, string text)
        {
            foreach (var n in nodes)
            {
                if (n.Text == text)
                {
                    return n;
                }
            }
            return null;
        }

        /// <summary>
        /// Climbs parents to the tree root and returns its parameters' file name. It returns an
        /// empty string when no root is reached or the root has no parameters.
        /// </summary>
        static string GetListFilesName(Node n)
        {
            while (n != null)
            {
                if (n.Type == Node.EType.Root)
                {
                    var p = (n as ChannelTreeRootNode).Tree.Parameters;
                    if (p != null)
                    {
                        return p.m_FileName;
                    }
                    break;
                }
                n = n.Parent;
            }
            return "";
        }

        /// <summary>
        /// Depth-first search for a device. A tree root uses its first scan point; folders and
        /// roots otherwise take the first non-empty result among their children; a channel gives
        /// its own device. Anything else, or a null node, gives DeviceID.Empty.
        /// </summary>
        static DeviceID GetDeviceIDForNode(Node n)
        {
            if (n == null)
            {
                return DeviceID.Empty;
            }
            if (n.Type == Node.EType.Folder || n.Type == Node.EType.Root)
            {
                var root = n as ChannelTreeRootNode;
                if (root != null)
                {
                    var scanPoints = root.Tree.Parameters.GetScanPoints();
                    if (scanPoints.Count > 0)
                    {
                        return scanPoints[0].m_DeviceID;
                    }
                }
                foreach (var item in n.Nodes)
                {
                    var result = GetDeviceIDForNode(item);
                    if (result.IsEmpty() == false)
                    {
                        return result;
                    }
                }
            }
            if (n.Type == Node.EType.Channel)
            {
                return n.Channel.m_ID.m_DevID;
            }
            return DeviceID.Empty;
        }


        /// <summary>
        /// Returns an empty path, which IVodSource_RequestFilms treats as the root listing.
        /// </summary>
        public static VodRequestParams PrepareRequestForChannelList(ChannelTree tree)
        {
            var result = new VodRequestParams();
            return result;
        }

        public static void UpdatePathBeforeAddFolder(VodRequestParams req, VodChListFolder folder)
        {
            var next = folder;
            // Opening a tree root starts a new path.
            if (next._Node.Type == Node.EType.Root)
            {
                req.Path2.Clear();
            }
            if (next._Node.Type == Node.EType.Folder && req.Path2.Count == 0)
            {
                var tree = next._Node.ParentChannelTree;
                var devID = GetDeviceIDForNode(tree == null ? null : tree.RootNode);
            }
        }

        /// <summary>
        /// Rebuilds the path from saved channel-list IDs. Only the first ID is used, matched
        /// against the text of every current tree's root node, because saved folder IDs are the
        /// node text set in IVodSource_RequestFilms.
        /// </summary>
        public static void DoRawPathIfNeed(VodRequestParams req, List<string> rawPath)
        {
            if (rawPath.Count == 0)
            {
                return;
            }
            if (ChannelList._m == null)
            {
                return;
            }
            // The path is cleared before the lookup, so genre nodes added by Load are gone even
            // when no tree matches, and the root list is shown.
            req.Path2.Clear();
            List<Node> root = new List<Node>();
            {
                var trees = ChannelList._m.GetTreesList();
                if (trees != null)
                {
                    foreach (var t in trees)
                    {
                        root.Add(t.RootNode);
                    }
                }

            }
            Node node = FindRawNode(root, rawPath[0]);
            if (node != null)
            {
                DeviceID devID = GetDeviceIDForNode(node);
                req.Path2.Add(new VodNode(rawPath[0], new VodChListFolder(node, devID), null));
            }
        }

        public bool IVodSource_RequestFilms(VodRequestParams req, VodAdditionRequestParams arp)
        {
            List<VodNode> result = new List<VodNode>();
            bool isRootCase = false;
            List<Node> nodes = new List<Node>();
            _LastListFileName = "";
            // An empty path lists the trees' roots. The exception is when the path's last genre is
            // not the All genre and names a tree by file name; then that tree's NodesForRemove are
            // listed.
            if (req.Path2.Count == 0)
            {
                isRootCase = true;
                List<ChannelTree> rootTrees = new List<ChannelTree>();
                if (ChannelList._m != null)
                {
                    ChannelTree selected = null;
                    rootTrees = ChannelList._m.GetTreesList();
                    if (selected != null)
                    {
                        ChannelTree t = selected;
                        _LastListFileName = t.Parameters.m_FileName;
                        nodes.AddRange(t.NodesForRemove);
                        isRootCase = false;
                    }
                    else if (req.LastGenreInPath.IsAll == false)
                    {
                        foreach (var t in rootTrees)
                        {
                            if (t.Parameters.m_FileName == req.LastGenreInPath.ID)
                            {
                                nodes = t.NodesForRemove;
                                _LastListFileName = t.Parameters.m_FileName;
                                isRootCase = false;
                            }
                        }
                    }
                }
                if (isRootCase)
                {
                    foreach (var t in rootTrees)
                    {
                        nodes.Add(t.RootNode);
                    }
                }
            }
            else
            {
                // A non-empty path lists the children of its deepest entry, provided that entry is
                // a channel-list folder; otherwise the result is empty.
                var groupItem = req.LastItemInPathOrNull.Item as VodChListFolder;
                if (groupItem != null && groupItem._Node != null)
                {
                    _LastListFileName = GetListFilesName(groupItem._Node);
                    nodes.AddRange(groupItem._Node.Nodes);
                }
            }
            // Sorting before wrapping puts channels ahead of folders, in source order.
            nodes.Sort(NodeCompare);
            // Channels become items keyed by their channel ID string; folders and roots become
            // folders keyed by their text. Other node types are left out.
            foreach (var n in nodes)
            {
                if (n.Type == Node.EType.Channel)
                    result.Add(new VodNode(n.Channel.m_ID.GetAsString(), new VodChListFilm(n), req.LastItemInPathOrNull));
                else if (n.Type == Node.EType.Folder || n.Type == Node.EType.Root)
                    result.Add(new VodNode(n.Text, new VodChListFolder(n, GetDeviceIDForNode(n)), req.LastItemInPathOrNull));
            }

            // The list is delivered to the owner synchronously, and the method returns false.
            _Owner.IVodSourceOwner_FilesReceived(new FilmsReceiverParams(req.VodPath, result, FilmsReceiverParams.EListStep.LastItemsAppended2));
            return false;
        }

        public bool IVodSource_RequestDetails(VodNode vn, ERequestDetailsTag tag)
        {
            return false;
        }

        public string IVodSource_GetCaption()
        {
            return "Channel list";
        }

        public VodSortType.Types IVodSource_GetDefaultSortType()
        {
            return VodSortType.Types.ByDateInProviderBase;
        }

        public List<VodSortType> IVodSource_GetSortTypes(bool isAfterFinish)
        {
            return new List<VodSortType>() { new VodSortType(VodSortType.Types.ByCaption) };
        }

        public List<VodGenre> IVodSource_GetGenres(VodGenre.ELevel level)
        {
            return new List<VodGenre>();
        }

        public bool IVodSource_IsAnyProcesses()
        {
            return false;
        }

        /// <summary>
        /// With SortByServerSide clear, VodSortType.SortIfNeed may reorder this source's lists
        /// again on the client.
        /// </summary>
        public EVodSourceFlags IVodSource_VodSourceFlags()
        {
            return EVodSourceFlags.None;
        }

        public string IVodSource_GetDefaultExtForDownload()
        {
            return ".ts";
        }

        public DeviceID IVodSource_GetDeviceID2()
        {
            return new DeviceID();
        }

        /// <summary>
        /// Makes VodRequestParams.IsPreventCaching true for every request through this source.
        /// </summary>
        public bool IVodSource_IsPreventCaching()
        {
            return true;
        }

        /// <summary>
        /// No forecasting is done here; begin and end are left unchanged.
        /// </summary>
        public bool IVodSource_ForecastFilmsRequestBounds(int index, ref int begin, ref int end, int count)
        {
            return false;
        }
    }
}
