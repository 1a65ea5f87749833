namespace UIC.Actions.MenuHotKeysActions
{
    /// <summary>
    /// Makes again the last change that Undo took back.
    /// </summary>
    public class RedoMenuHotKeyAction : BaseMenuHotKeyAction
    {
        public RedoMenuHotKeyAction() : base(Loc.g.GetString("Redo"), Shortcuts.Redo) { }

        public override bool Execute()
        {
            var tree = UndoMenuHotKeyAction.EditTree();
            if (tree == null || !tree.m_History.IsPossibleRedo())
                return false;
            tree.m_History.Redo();
            Window?.IUIMainApi_SendSimpleCommand(AppWindows.EUICSimpleCommands.RefreshChannelList);
            return true;
        }
    }
}
