/*
 * Pops up a browsable channel tree so the user can pick one channel, whose ID goes back through a
 * callback. Show opens the tree at the level holding the current channel. Each click then moves up
 * through the '...' row, descends into a folder, or picks a channel and closes. UpdateList
 * rebuilds the rows and the path caption whenever the level changes. _SelectedNode, shared by
 * Show, the click handler and UpdateList, is a node inside the shown level rather than the folder
 * itself.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using static TALSALIA.PlatformDepended;
using PriroRel.FtvAppWindows;
using PriroRel.MyViews;
using ProgSharedRes;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using UIC;
using UIC.AppWindows;
using UIC.PlatformDepended;
using UIC.UIElementModels.List;

namespace PriroRel.PopupDialogs
{
    internal class PopupChannelSelectionDlg : PopupBaseDialog
    {
        IPlatformDialogs.SelectChannelEventHandler _SelectChannelEvent;
        /// <summary>
        /// A node within the level currently listed; UpdateList takes it as currentnode, and its
        /// parent chain drives the caption.
        /// </summary>
        ChList.Node _SelectedNode;
        /// <summary>
        /// Node of the channel the dialog opened with; it stays null when that channel is not found
        /// and is passed unchanged to every UpdateList call.
        /// </summary>
        ChList.Node _OrigenalSelectedNode;
        private string _CaptionText;


        public PopupChannelSelectionDlg(AppWindow w) : base(w, false, 0)
        {

        }

        public bool Show(BaseTypes.ChannelID chID, IPlatformDialogs.SelectChannelEventHandler SelectChannelEvent)
        {
            _SelectChannelEvent = SelectChannelEvent;
            // With no channel trees there is nothing to browse, so the popup is closed and false
            // is returned.
            if (ChList.ChannelList._m.GetTreesList().Count < 1)
            {
                Close();
                return false;
            }

            _ListView = new MyListView(OwnerAppWindow);

            if (!CreateLayout2(null, _ListView, "selCH"))
            {
                Close();
                return false;
            }

            _SelectedNode = null;

            // If the ID matches no channel, _SelectedNode stays null and the list opens at
            // whatever level GetCurrentForChannelItems gives for null.
            BaseTypes.Channel chSel = ChList.ChannelList._m.FindChannel(chID);
            if (chSel != null)
            {
                _SelectedNode = ChList.TreesManager.FindChannelNodeByChannel(chSel);
                _OrigenalSelectedNode = _SelectedNode;
            }
            UpdateList(_SelectedNode, _OrigenalSelectedNode);

            _ListView.HasUnevenRows = true;
            _ListView.RowHeight = -1; // unset the fixed row height
            _ListView.OnItemClick += OnSelectChannelClick;

            AfterAllControlsAdded(false);

            Show();
            return true;
            
        }

        private void OnSelectChannelClick(UIC.UIElementModels.List.ListItemBaseModel item)
        {
            ListItemModel mitem = (ListItemModel)item;
            if (mitem.IsBackFolder())
            {
                // Moving up makes the parent the current node, so the next UpdateList shows the
                // level that contains it; from a null node it stays null.
                _SelectedNode = _SelectedNode?.Parent;
                UpdateList(_SelectedNode, _OrigenalSelectedNode);
                return;
            }

            var node = mitem._Node;
            if (node.Type == ChList.Node.EType.Channel)
            {
                if (_SelectChannelEvent != null)
                {
                    _SelectChannelEvent(node.Channel.m_ID);
                }
                Close();
                return;
            }

            // Descending uses the folder's first child as the current node; a folder with no
            // children ignores the click.
            if (node.Nodes.Count > 0) // inside folders
            {
                _SelectedNode = node.Nodes[0];
                UpdateList(_SelectedNode, _OrigenalSelectedNode);
            }
        }

        private class ListItemModel : PriroRel.MyViews.FTVListItemModelBase
        {
            public ChList.Node _Node;

            public string ItemTypeLogo
            {
                get
                {
                    if (_Node.Type == ChList.Node.EType.Folder || _Node.Type == ChList.Node.EType.Root)
                    {
                        return ProgSharedRes.UIImagesManager.UIImagesID2ImageSourceFromFile("list_folder");
                    }
                    if (_Node.Type == ChList.Node.EType.Channel)
                    {
                        switch (_Node.Channel.ChannelType)
                        {
                            case BaseTypes.EChannelType.Radio:
                                return ProgSharedRes.UIImagesManager.UIImagesID2ImageSourceFromFile("list_radio");
                            case BaseTypes.EChannelType.Tv:
                                return ProgSharedRes.UIImagesManager.UIImagesID2ImageSourceFromFile("list_tv");
                        }
                    }
                    return "";
                }
            }

            public string Caption
            {
                get { return _Node.Text; }
            }
            public string Text
            {
                get { return _Node.Text; }
            }

            public Color TextColor
            {
                get { return MyColors.MainColor; }
            }

            public override string GetTextForWidth()
            {
                return Caption;
            }

            internal ListItemModel(MyListView lv, ChList.Node n) : base(lv.ListStateAndBackground, lv)
            {
                _Node = n;
            }

            /// <summary>
            /// A folder node whose text is '...' counts as the back row.
            /// </summary>
            public bool IsBackFolder()
            {
                return _Node.Type == ChList.Node.EType.Folder
                 && _Node.Text == "...";
            }

            public override bool IsSame(ListItemBaseModel p)
            {
                return _Node == (p as ListItemModel)._Node;
            }
        }

        public class ListItemCell : PopupFolderSelectionDlg.ListItemCell
        {
        }

        private void UpdateList(ChList.Node currentnode, ChList.Node selNode)
        {

            List<ChList.Node> items = OwnerAppWindow.ChannelListState.GetCurrentForChannelItems(currentnode, out ChList.Node sel);

            // Below the root level a '...' back row is put first, so it takes index 0 and the real
            // items shift down by one.
            if (currentnode != null && currentnode.Type != ChList.Node.EType.Root)
            {
                items.Insert(0, new ChList.Node("...", new ChList.NodesCollection()));
            }

            StringBuilder cpb = new StringBuilder();
            // Walks up from the current node, prepending each parent's text with '/' between them.
            // For a channel C in folder F under root R this gives R's text, '/', then F's text. It
            // stays empty only for a null or root current node, and then the caption is hidden.
            ChList.Node fin = currentnode;
            while (fin != null && fin.Type != ChList.Node.EType.Root)
            {
                if (cpb.Length > 0)
                {
                    cpb.Insert(0, "/");
                }
                cpb.Insert(0, (fin.Parent != null) ? fin.Parent.Text : "");

                fin = fin.Parent;
            }

            _CaptionText = cpb.ToString();

            if (_Caption != null)
            {
                _Caption.Text = _CaptionText;
                _Caption.IsVisible = cpb.Length > 0;
            }


            List<object> itemModels = new List<object>();
            foreach (ChList.Node n in items)
            {
                itemModels.Add(new ListItemModel(_ListView, n));
            }
           _ListView.ItemTemplate = new DataTemplate(typeof(ListItemCell));

            // The index to select is taken after the '...' insert, so it already counts the back
            // row; it is -1 when sel is not among the items.
            int scri = items.IndexOf(sel);
            _ListView.SetItems(itemModels, scri, false, true);

            UpdateListViewSize();
       }

         protected override void OnAppearing()
         {
			base.OnAppearing();
			UpdateListViewSize();

            // After a 100 ms delay off the UI thread, focus moves to the list and its first row is
            // centred, unless the dialog is already disappearing.
            Task.Run(() =>
            {
                Thread.Sleep(100);
                Sync.UIRunAsync(() =>
                {
                    if (!this.bDisappearing)
                    {
                        ((AppWindowForms)OwnerAppWindow).FocusManager.DoRequestFocus(_ListView);
                        _ListView.SelectAndEnsureVisible(0, UIC.Helpers.EEnsureVisibleMode.Center);
                    }
                });
            });
        }
    }
}
