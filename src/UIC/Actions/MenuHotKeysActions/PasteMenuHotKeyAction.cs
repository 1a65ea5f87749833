namespace UIC.Actions.MenuHotKeysActions
{
    /// <summary>
    /// Puts what Copy kept after the focused node of the Edit menu's tree (into it when it is a
    /// folder), or moves there what Cut kept; the tree is saved.
    /// </summary>
    public class PasteMenuHotKeyAction : BaseMenuHotKeyAction
    {
        public PasteMenuHotKeyAction() : base(Loc.g.GetString("Paste"), Shortcuts.Paste) { }

        public override bool Execute()
        {
            string text = CopyMenuHotKeyAction._ClipText;
            var cut = CopyMenuHotKeyAction._CutNodes;
            var from = CopyMenuHotKeyAction._CutTree;
            var node = Window?.ChannelListState?.CurrentNode;
            var tree = UndoMenuHotKeyAction.EditTree();
            if (node?.ParentChannelTree != tree)
                node = null;
            if (text == null || tree == null || (tree.Info_GetCaps(node, false, out _) & global::ChList.EListCaps.Paste) == 0)
                return false;
            bool changed;
            if (cut == null)
                changed = tree.InsertFromText(text, node, true);
            else
            {
                // onto itself nothing moves
                if (node != null && cut.Exists(n => n == node || n == node.Parent))
                    return false;
                if (from == tree)
                    changed = tree.DeleteNodesAndInsertFromText(cut, text, node, true);
                else
                {
                    from.DeleteSelectedOrList(cut, global::ChList.ChannelTree.EDeleteChannelsMode.OnlyFromTree);
                    from.Save(null);
                    changed = tree.InsertFromText(text, node, true);
                }
                CopyMenuHotKeyAction._ClipText = null;
                CopyMenuHotKeyAction._CutNodes = null;
                CopyMenuHotKeyAction._CutTree = null;
            }
            if (changed)
            {
                tree.Save(null);
                Window.IUIMainApi_SendSimpleCommand(AppWindows.EUICSimpleCommands.RefreshChannelList);
            }
            return changed;
        }
    }
}
