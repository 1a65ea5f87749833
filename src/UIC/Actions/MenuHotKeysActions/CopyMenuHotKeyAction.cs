using System.Collections.Generic;

namespace UIC.Actions.MenuHotKeysActions
{
    /// <summary>
    /// Keeps the focused node (in edit mode the selected ones) for Paste, as its tree's clipboard
    /// text (ChannelTree.CopyToText).
    /// </summary>
    public class CopyMenuHotKeyAction : BaseMenuHotKeyAction
    {
        /// <summary>what Copy or Cut kept; for Cut also the nodes and the tree that Paste moves them from</summary>
        internal static string _ClipText;
        internal static List<global::ChList.Node> _CutNodes;
        internal static global::ChList.ChannelTree _CutTree;

        public CopyMenuHotKeyAction() : base(Loc.g.GetString("Copy"), Shortcuts.Copy) { }

        public override bool Execute()
        {
            return Keep(global::ChList.EListCaps.Copy, false);
        }

        internal static bool Keep(global::ChList.EListCaps cap, bool cut)
        {
            var node = Window?.ChannelListState?.CurrentNode;
            var tree = node?.ParentChannelTree;
            if (tree == null || (tree.Info_GetCaps(node, false, out _) & cap) == 0)
                return false;
            string text = tree.CopyToText();
            if (text.Length == 0)
                return false;
            _ClipText = text;
            _CutNodes = cut ? MenuModels.PopupContextMenus.ChannelListContextMenu.MainGetSelectedNodes(node) : null;
            _CutTree = cut ? tree : null;
            return true;
        }
    }
}
