namespace UIC.Actions.MenuHotKeysActions
{
    /// <summary>
    /// The channel menu's Delete on the focused node (in edit mode the selected ones): after the
    /// confirmation they go to the deleted list of their tree.
    /// </summary>
    public class DeleteMenuHotKeyAction : BaseMenuHotKeyAction
    {
        public DeleteMenuHotKeyAction() : base(Loc.g.GetString("Delete"), Shortcuts.Delete) { }

        public override bool Execute()
        {
            var node = Window?.ChannelListState?.CurrentNode;
            var tree = node?.ParentChannelTree;
            if (tree == null || (tree.Info_GetCaps(node, false, out _) & global::ChList.EListCaps.Delete) == 0
                || TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.Menu_DeleteOrProperites))
                return false;
            var nodes = MenuModels.PopupContextMenus.ChannelListContextMenu.MainGetSelectedNodes(node);
            if (nodes.Count == 0)
                return false;
            MenuModels.ChListMenuSubs.ChMenuDelete.DeleteWithConfirmation(Window, nodes[0].ParentChannelTree, nodes);
            return true;
        }
    }
}
