using PriroRel.MyViews.CLOLV;
using ProgSharedRes;
using TALSALIA;
#if WINDOWS
using Microsoft.UI.Xaml.Controls;
#endif
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using PriroRel.MyViews.Helpers;
using static PriroRel.MyViews.MyListView;


namespace PriroRel.MyViews.CLOLV
{
    internal class ChannelCellView : ListItemViewCellBase
    {
        MyChannelLayout _MyChannelLayout;

        /// <summary>
        /// Uses the layout variant without touch handling, since the list view handles item clicks.
        /// </summary>
        public ChannelCellView()
        {
            _MyChannelLayout = new MyChannelLayoutForListView();

            // Shares the caption label with the base cell.
            this._Caption = _MyChannelLayout._Caption;

            this.View = _MyChannelLayout;
        }
    }
}
