/*
 * Builds the channel list top menu: a channel search submenu built only when it opens, one entry
 * per channel list tree with the current one marked, and a list properties entry. The search
 * submenu mirrors the provider menu tree recursively, and its leaves start provider scans. Members
 * are protected or virtual so subclasses can reuse or extend the sections.
 */
using ChList;
using Providers;
using System;
using System.Collections.Generic;
using System.Text;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.RightSide;
using UIC.PlatformDepended;
using UIC.Managers;
using UIC.Actions;
using UIC.Actions.Items;
using static UIC.MenuModels.UicMenuItemList;
using TALSALIA;
using TALSALIA.Customization;

namespace UIC.MenuModels.TopMenus
{
    public class UicChannelListMenu
    {
        public virtual UicMenuItemList CreateUicTopMenu(UIC.AppWindows.AppWindow wnd)
        {
            UicMenuItemList uicMenu = new UicMenuItemList(wnd);

            AddSearch(uicMenu);

            uicMenu.AddSeparatorMark();

            AddListOfLists(uicMenu);

            uicMenu.AddSeparatorMark();

            AddChannelListProperties(uicMenu);

            return uicMenu;
        }


        /// <summary>
        /// The OS multi-file dialog passes the selected names to OpenFilesManager with a dialog
        /// owner built from null.
        /// </summary>
        private void OpenFiles()
        {
            API.PlatformDialogs.OsOpenMultiFiles("", fnames =>
            {
                OpenFilesManager.Do(new TALSALIA.PEWrapper.DialogOwner(null), fnames);
            });
        }

        protected void AddSearch(UicMenuItemList list)
        {
            // The item has no click handler; its submenu comes from OpeningEventProc when it
            // opens, so the provider tree is read then, not when the top menu is built.
            var ssss = new UicMenuItem(list.OwnerAppWindow, TALSALIA.Loc.g.GetString("Channel search"), (UicMenuItem.EventHandler)null, null);
            ssss.OpeningEventProc += SearchChannelsOpeningEventProc;
            list.Add(ssss);
        }


        protected void AddListOfLists(UicMenuItemList list)
        {
            List<ChannelTree> treesList = ChList.ChannelList._m.GetTreesList();
            ChannelTree currtree = ChList.ChannelList._m.GetCurrentTree();

            foreach (var tree in treesList)
            {
                var it = list.AddProcItem(tree.GetTreeCaption(), delegate ()
                {
                    SelectTree(list.OwnerAppWindow, tree);
                });
                // Matches by reference against the tree that was current when the menu was built.
                if (tree == currtree)
                {
                    it.MenuLogos = UicMenuItem.EMenuLogos.SelectInd;
                }
            }
        }


        private UicMenuItemList SearchChannelsOpeningEventProc(UicMenuItem parent)
        {
            return SearchChannelsOpeningHelperc(parent.OwnerAppWindow, Providers.TvSourcesManager._m.GetMenuTree(Providers.MenuTree.EMode.Menu, true));
        }

        /// <summary>
        /// Nodes that have children become sublists built by recursion, and leaves become scan
        /// items. A node flagged IsAll gets a separator before it. Each lambda captures its own i
        /// from the foreach.
        /// </summary>
        private UicMenuItemList SearchChannelsOpeningHelperc(UIC.AppWindows.AppWindow wnd, Providers.MenuTree.Item item)
        {
            var lm = new UicMenuItemList(wnd);

            foreach (var i in item.Nodes)
            {
                if (i.IsAll)
                {
                    lm.AddSeparatorMark();
                }

                if (i.Nodes.Count > 0)
                {
                    lm.AddSubList(i.GetText(), SearchChannelsOpeningHelperc(wnd, i));
                }
                else
                {
                    lm.AddProcItem(i.GetText(), delegate() { ScanProvider(i.Tag); });
                }

            }
            return lm;

        }

        /// <summary>
        /// A single provider or a group tag of providers fills the list. Any other tag still calls
        /// DoScanProviders, with an empty list.
        /// </summary>
        static private void ScanProvider(Object tag)
        {
            List<Providers.Provider> provs = new List<Providers.Provider>();
            if (tag is Providers.Provider)
            {
                var qq = (tag as Providers.Provider);
                provs.Add(qq);
            }
            else if (tag is Providers.MenuTree.GroupProvidersItemTag)
            {
                provs.AddRange((Providers.MenuTree.GroupProvidersItemTag)tag);
            }
            TALSALIA.CpcApi2.Owner.DoScanProviders(provs);

        }

        /// <summary>
        /// Selects the list by its file name, then switches the window to the TV channel list.
        /// </summary>
        private void SelectTree(UIC.AppWindows.AppWindow wnd, ChannelTree tree)
        {
            ChList.ChannelList._m.SelectList(tree.Parameters.m_FileName, false);
            MenuPanelFunctions.ShowTvChannelList(wnd);
        }

        public static void AddChannelListProperties(UicMenuItemList list)
        {
            var currenttree = ChList.ChannelList._m.GetCurrentTree();

            var aa = list.AddProcItem(TALSALIA.Loc.g.GetString("List properties"), delegate ()
            {
                ShowListProperties(list.OwnerAppWindow, currenttree);
            });

            ChList.Tree.EGroupType[] listOf;
            // Without a current tree the caps are N, so the item is disabled; otherwise the
            // ListPropertesDlg bit decides. The click delegate uses the tree captured here at
            // build time.
            EListCaps caps = currenttree == null ? EListCaps.N : currenttree.Info_GetCaps(null, false, out listOf);
            aa.bEnabled = (caps & EListCaps.ListPropertesDlg) != 0;

        }

        /// <summary>
        /// Opens the properties panel on the left with the tree as its object parameter and leaves
        /// the right side unchanged.
        /// </summary>
        static internal void ShowListProperties(UIC.AppWindows.AppWindow wnd, ChannelTree tree)
        {
            
            DlgPanelInitParams ob = new DlgPanelInitParams();
            ob.ObjectParam = tree;
            wnd.IUIMainApi_SwitchMode(ELeftSideMode.ChannelList_Properties, ERightSideMode.NoChange, ob);
        }

        /// <summary>
        /// Empty hook for subclasses to override.
        /// </summary>
        protected virtual void AddEditorItem(UicMenuItemList list)
        {
        }
    }
}
