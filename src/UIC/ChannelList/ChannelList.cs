/*
 * Declares the contracts between a channel list model and its platform view. They include an enum
 * of attribute images shown on rows and a source that supplies the current nodes. They also
 * include an owner that provides key handling and receives item clicks. The model drives the view
 * through notify, scroll, focus and edit-mode calls. A pre-creation hook exposes the platform root
 * view and the list view before they are used.
 */
using System.Collections.Generic;

using ExchangeHub;

using UIC.AppWindows;
using UIC.Helpers;
using UIC.UIElementModels.List;

using ProvidersEngine;
using UIC.UIElementModels;

using ChList;
using BaseTypes;
using Providers.Satellite;

namespace UIC.ChannelList
{
    public enum EAttrImage
    {
        None,
        ParentControl,
        Favorites,
        Crypted,
        Archive,
        Dislike,
        Selected,
        Unselected,
    }

    public interface IChNodesSource
    {
        /// <summary>
        /// Returns the items to show, and through out parameters the current node and the tree that
        /// holds it.
        /// </summary>
        List<Node> GetCurrentItems(out Node current, out ChannelTree currentTree);
    }

    public interface IChannelListModelOwner
    {
        BaseListKeyImp GetBaseListKeyImp();
        void OnClick(ListItemBaseModel item, EClickSource eClickSource);
    }    

    public interface IChannelListView
    {
        void AfterCreate();
        bool IsNeedAdditionRefreshAfterCreateList();
        int GetSpanCountOrOne();
        int GetPageUpDownCount();
        void RefreshGuideTimer();
        void RequestFocus();
        void EnableEditMode(bool en);
        void EnableFocusable(bool v);
        void MyNotifyItemChanged(int index );
        bool MyNotifyDataSetChanged2(int newFocused);
        void MyNotifyItemMoved(int fromPosition, int toPosition);
        void MyNotifyItemRemoved(int index);

        /// <summary>
        /// evm sets how the target row is placed: made visible, centered, or at the top.
        /// </summary>
        void ScrollToPosition2(int index, bool smooth, EEnsureVisibleMode evm);
        int GetFocusedIndex();
        void MarkFocusedIndexValue(int index);

        void SetSpecialItemMark(int index);
        void OnDestroy();
        void UpdateChannelLogo(ChannelID id);
        void UpdateChannelAttrs(Node node);
        void SetNodes2(ChannelListViewSetNodesParams setNodesParams);
        void UpdateListEditMode();
    }

    /// <summary>
    /// Exposes the root view as a plain object, so the contract does not depend on the UI
    /// framework's view type.
    /// </summary>
    public interface IChannelListViewBeforeCreate
    {
        object GetRootMauiView();       
        IChannelListView GetChannelListView();
    }
}
