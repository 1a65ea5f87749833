namespace UIC.Actions.MenuHotKeysActions
{
    /// <summary>
    /// Takes back the last change of the channel list the Edit menu works on (the tree of the
    /// current node, else the current list).
    /// </summary>
    public class UndoMenuHotKeyAction : BaseMenuHotKeyAction
    {
        public UndoMenuHotKeyAction() : base(Loc.g.GetString("Undo"), Shortcuts.Undo) { }

        public override bool Execute()
        {
            var tree = EditTree();
            if (tree == null || !tree.m_History.IsPossibleUndo())
                return false;
            tree.m_History.Undo();
            Window?.IUIMainApi_SendSimpleCommand(AppWindows.EUICSimpleCommands.RefreshChannelList);
            return true;
        }
        /// <summary>the tree of the Edit menu (RootTopMainMenu.CreateEdit)</summary>
        internal static global::ChList.ChannelTree EditTree()
        {
            return Window?.ChannelListState?.CurrentNode?.ParentChannelTree ?? global::ChList.ChannelList._m.GetCurrentTree();
        }
    }
}
