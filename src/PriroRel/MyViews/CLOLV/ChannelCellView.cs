using PriroRel.MyViews.CLOLV;
using ProgSharedRes;
using MyListView;
using TALSALIA;
using Microsoft.UI.Xaml.Controls;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using FtvPlugin.Interfaces.Logo;
using PriroRel.MyViews.Helpers;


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
