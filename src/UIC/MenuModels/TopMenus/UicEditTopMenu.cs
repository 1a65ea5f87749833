/*
 * Builds the channel list edit menu from the list caps lc, the groups, the tree and the focused
 * node. It adds favorites, the adult flag, rename, either copy/paste/select-all or dislike/delete
 * depending on platform, grouping and sorting, renumbering, undo/redo, undelete, find and
 * properties. Most entries are gated by EListCaps bits, and several are enabled only when a node
 * exists. A nested hotkey action carries out the rename shortcut through a popup rename panel.
 */
using ChList;
using TALSALIA;
using TALSALIA.Customization;
using Tools;
using System;
using System.Collections.Generic;
using System.Text;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.RightSide;
using UIC.MenuModels.ChListMenuSubs;
using UIC.MenuModels.PopupContextMenus;
using UIC.PlatformDepended;
using BaseTypes;

namespace UIC.MenuModels.TopMenus
{
    public class UicEditTopMenu
    {
        public virtual UicMenuItemList Create(UIC.AppWindows.AppWindow wnd, EListCaps lc, ChList.Tree.EGroupType[] groups, ChList.ChannelTree tree, bool isMarkMode, ChList.Node node)
        {
            UicMenuItemList list = new UicMenuItemList(wnd);

            // chan is non-null only for a channel node; folders and a null node leave it null.
            Channel chan = node != null && node.Type == Node.EType.Channel ? node.Channel : null;

            var nodes = new List<Node>();
            if (node != null)
            {
                nodes.Add(node); 
            }

            new ChMenuFavorites() .Create(list, tree, nodes, lc, false);
            


            // The adult entry is for non-local-file channels only; its check mark shows the
            // channel's current AdultChannel flag.
            if (chan != null && chan.m_TunerType != ETunerType.LocalFiles)
            {
                var it = list.AddProcItem(TALSALIA.Loc.g.GetString("Adult channel"), () =>
                {
                    ChMenuAdult.OnAdultChannelClick(list.OwnerAppWindow, node);
                });

                it.SetChecked(chan.IsFlag(EChFlags.AdultChannel));
            }

            if ((lc & EListCaps.Rename) != 0)
            {
                var it = list.AddMenuHotkeyAction(Actions.MenuHotKeysActions.Shortcuts.Rename);
                if (it != null)
                {
                    // Rename needs both the caps bit and a focused node.
                    it.bEnabled = node != null;
                }
            }


            list.AddSeparatorMark();
            // Set only on the non-Windows-ProgDVB branch, where it later hides Find while keeping
            // Find next.
            bool deadoptn = false;
            if (TALSALIA.Customization.GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_ProgDVB)
            {
                ChListMenuSubsFunctions.AddCopyPasteSelectAll(list, node, lc);

                list.AddSeparatorMark();

                if ((lc & EListCaps.NewFolderChannel) != 0)
                {
                    AddNew(list);
                }
            }
            else
            {
                ChListMenuSubsDislike.AddDislikeItem(list, node);
                ChMenuDelete.AddDeleteItem(list, node);
                deadoptn = true;
            }
            list.AddSeparatorMark();

            var cpcm = new ChannelListContextMenu(false);
            cpcm.AddGroupAndSort(list, tree, lc, groups);

            if ((lc & EListCaps.Renumber) != 0)
            {
                list.Add(new UicMenuItem(list.OwnerAppWindow, LeftSide.EMenuMode.ChannelList_Numbers, (object)null));
            }

            if (tree != null)
            {

                if ((lc & EListCaps.RedoUndo) != 0)
                {
                    list.AddSeparatorMark();

                    // Redo is added only when an Undo item was created; each is enabled from the
                    // tree history.
                    var it = list.AddMenuHotkeyAction(Actions.MenuHotKeysActions.Shortcuts.Undo);
                    if (it != null)
                    {
                        it.bEnabled = tree.m_History.IsPossibleUndo();
                        var it2 = list.AddMenuHotkeyAction(Actions.MenuHotKeysActions.Shortcuts.Redo);
                        it2.bEnabled = tree.m_History.IsPossibleRedo();
                    }
                }

                // Undelete needs deleted channels to exist and the Undelete caps bit; its click
                // opens the undelete panel.
                List<Channel> deleted = tree.DeletedChannels.GetDeletedChannels();
                if (deleted != null && deleted.Count > 0 && (lc & EListCaps.Undelete) != 0)
                {
                    list.AddProcItem(TALSALIA.Loc.g.GetString("Undelete"), delegate()
                    {
                        list.OwnerAppWindow.IUIMainApi_SwitchMode(ELeftSideMode.ChannelList_Undelete, ERightSideMode.NoChange, new DlgPanelInitParams());
                    });
                }

                list.AddSeparatorMark();

                if (deadoptn == false)
                {
                    list.AddMenuHotkeyAction(Actions.MenuHotKeysActions.Shortcuts.Find);
                }
                list.AddMenuHotkeyAction(Actions.MenuHotKeysActions.Shortcuts.FindNext);

            }
            

            list.AddSeparatorMark();
            

            // Enabled only when the caps allow the channel properties dialog and a node is
            // focused.
            list.AddProcItemEnable(TALSALIA.Loc.g.GetString("Properties"), delegate ()
            {
                ChListMenuSubsFunctions.ShowChannelPropertiesDialog(list.OwnerAppWindow, node);
            }
         , (lc & EListCaps.ChannelPropertesDlg) != 0 && node != null);

            
            // In the channel list's EPG mode, the edit-list and list-properties entries are left
            // out. This list-properties entry reads the current tree at click time.
            if (!list.OwnerAppWindow.ChannelListState.bEpgMode)
            {
                ChListMenuSubsFunctions.AddEditListItem(list);

                list.AddProcItemEnable(TALSALIA.Loc.g.GetString("List properties"), delegate ()
                {
                    UicChannelListMenu.ShowListProperties(list.OwnerAppWindow, ChList.ChannelList._m.GetCurrentTree());
                }
                , (lc & EListCaps.ListPropertesDlg) != 0);
            }

            return list;
        }

        /// <summary>
        /// Virtual; the default opens the OpenURL popup panel.
        /// </summary>
        protected virtual void AddNew(UicMenuItemList list)
        {
            list.AddProcItem(UicHelpMenu.PLoc.GetString("MF_MM_Edit_New"), delegate()
            {
                list.OwnerAppWindow.RaisePopupDlgPanel(ELeftSideMode.OpenURL, new DlgPanelInitParams());
            });
        }

        /// <summary>Renames the current node of the channel list through the rename panel.</summary>
        public class RenameMenuHotKeyAction : Actions.MenuHotKeysActions.BaseMenuHotKeyAction
        {
            public RenameMenuHotKeyAction() : base(TALSALIA.Loc.g.GetString("Rename"), Actions.MenuHotKeysActions.Shortcuts.Rename) { }

            /// <summary>
            /// Reads the current node from the window's channel list state; the null-conditional
            /// chain returns false when the window, node or parent tree is missing. The rename
            /// panel is raised with the node text as caption. Its callback refreshes the channel
            /// list only when tree.OnRename accepts the new name, and true is returned as soon as
            /// the panel is raised.
            /// </summary>
            public override bool Execute()
            {
                var wnd = Window;
                Node node = wnd?.ChannelListState?.CurrentNode;
                ChannelTree tree = node?.ParentChannelTree;
                if (tree == null)
                    return false;
                var imps = new DlgPanelInitParams { Caption = node.Text, ObjectParam = node };
                imps.RenameEvent = (newName, tag) =>
                {
                    if (tree.OnRename(node, newName))
                        wnd.IUIMainApi_SendSimpleCommand(AppWindows.EUICSimpleCommands.RefreshChannelList);
                };
                wnd.RaisePopupDlgPanel(ELeftSideMode.Rename, imps);
                return true;
            }
        }

    }
}
