namespace UIC.Actions.MenuHotKeysActions
{
    /// <summary>
    /// Selects every channel of the shown list in the edit mode (turned on first, as the list
    /// menu's edit mode item does).
    /// </summary>
    public class SelectAllMenuHotKeyAction : BaseMenuHotKeyAction
    {
        public SelectAllMenuHotKeyAction() : base(Loc.g.GetString("Select All"), Shortcuts.SelectAll) { }

        public override bool Execute()
        {
            var em = Window?.EditModeManager;
            var node = Window?.ChannelListState?.CurrentNode;
            if (em == null || node == null)
                return false;
            em.Enable(true, node);
            em.SelectAll();
            return true;
        }
    }
}
