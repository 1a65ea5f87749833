/*
 * Menu hooks whose context-menu methods do nothing by default. UicMenuItemListResult, returned by
 * a ContextMenuOpeningHandler, pairs a menu list with a channel-list node.
 */
using UIC.AppWindows;
using UIC.MenuModels;

namespace UIC.PlatformDepended
{
    public class IMenus
    {
        public delegate UicMenuItemListResult ContextMenuOpeningHandler();
        public virtual void InitContextMenu(object v, ContextMenuOpeningHandler onOpening)
        {
        }
        public virtual void ShowContextMenu(UicMenuItemList uicMenuList, AppWindow wnd, BaseEngine.GraphID id, object view, UIC.ChannelList.ChannelListModel modelOrNull = null, double x = 0, double y = 0)
        {
        }
        public class UicMenuItemListResult
        {
            public UicMenuItemList List;
            public ChList.Node CurrentNode;
            /// <summary>
            /// Captured through GraphID.Current() when the result object is constructed.
            /// </summary>
            public BaseEngine.GraphID GraphID = BaseEngine.GraphID.Current();
            /// <summary>
            /// Reads the current node from the list's owning window, so l.OwnerAppWindow and its
            /// ChannelListState must be non-null.
            /// </summary>
            public UicMenuItemListResult(UicMenuItemList l)
            {
                List = l;
                CurrentNode = l.OwnerAppWindow.ChannelListState.CurrentNode;
            }
            public UicMenuItemListResult(UicMenuItemList l, ChList.Node n)
            {
                List = l;
                CurrentNode = n;
            }
        }
        public virtual void OnMainFormInit()
        {
        }
    }
}
