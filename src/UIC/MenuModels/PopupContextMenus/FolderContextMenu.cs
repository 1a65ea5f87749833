/*
 * Builds the context menu for a folder in the channel list. The DlgPanelInitParams overload falls
 * back to the window's current node when the params carry none. The node overload then climbs from
 * a non-folder node to its folder parent, or adds nothing when there is no such parent.
 * AddFolderOperations is also called directly by the channel context menu for folder nodes.
 */
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.MenuModels.ChListMenuSubs;
using UIC.MenuModels.PageMenus;
using UIC.RightSide;

namespace UIC.MenuModels.PopupContextMenus
{
    internal class FolderContextMenu
    {
        bool _bPageMenu;

        public FolderContextMenu(bool pageMenu)
        {
            _bPageMenu = pageMenu;
        }

        public void Create(DlgPanelInitParams item, UicMenuItemList list)
        {
            ChList.Node n = item.Node;

            if (n == null)
                n = list.OwnerAppWindow.ChannelListState.CurrentNode;

            Create(n, list);
        }

        public void Create(ChList.Node folder_node, UicMenuItemList list)
        {
            ERightSideMode rm = list.OwnerAppWindow.IUIMainApi_VideoPanel_GetMode();

            #region Обработка случая, когда выделена не папка, а объект в папке
            if (folder_node == null)
                return;
            // A channel inside a folder resolves to that folder. A node whose parent is missing or
            // is not a folder gets no items at all.
            if (folder_node.Type != ChList.Node.EType.Folder)
            {
                if (folder_node.Parent == null)
                    return;
                if (folder_node.Parent.Type == ChList.Node.EType.Folder)
                    folder_node = folder_node.Parent;
                else return;
            }
            #endregion

            // создаем меню из подпункта операций с папками
            AddFolderOperations(list, folder_node);

            list.AddSeparatorMark();
            // Links to the whole-list context menu from within the folder menu.
            list.Add(new UicMenuItem(list.OwnerAppWindow, TALSALIA.Loc.g.GetString("Action_ChannelList"), EMenuMode.ChannelListContext));

            if (_bPageMenu)
                PagesRootMenu.CreateResizeMenuItem2(list, false);
        }

        public void AddFolderOperations(UicMenuItemList list, ChList.Node folder_node)
        {
            // Select is offered only while edit mode is off, so the toggle here always turns it
            // on.
            if (!list.OwnerAppWindow.EditModeManager.Enabled && TALSALIA.Customization.GlobalUI.bPossibleChListSelectMode)
            {
                list.Add(new UicMenuItem(list.OwnerAppWindow, TALSALIA.Loc.g.GetString("Select"),
                    () => list.OwnerAppWindow.EditModeManager.Enable(!list.OwnerAppWindow.EditModeManager.Enabled, folder_node)));
            }
            // The selection is empty unless the folder's tree is the current UI tree, and the
            // delete and adult builders receive that list.
            List<ChList.Node> lSelectedNodes = ChannelListContextMenu.MainGetSelectedNodes(folder_node);

            ChMenuDelete.AddItemIfNeed(list, lSelectedNodes, _bPageMenu);
            ChMenuAdult.AddItemIfNeed(list, lSelectedNodes);
        }
    }
}
