/*
 * Maps channel-list layout styles to localized captions and builds the list of styles that can be
 * offered.
 */
using System.Collections.Generic;
using TALSALIA;
using TALSALIA.Customization;
using ChList.Tree;

namespace UIC.ChannelList
{
    class ChannelListStyles
    {
        /// <summary>
        /// Any value without a case returns an empty string.
        /// </summary>
        public static string GetCaption(ETreeLayoutStyle v)
        {
            switch (v)
            {
                case ETreeLayoutStyle.Normal: return Loc.g.GetString("StyleNormal");
                case ETreeLayoutStyle.LargeNormal: return Loc.g.GetString("StyleLarge");
                case ETreeLayoutStyle.Grid: return Loc.g.GetString("StyleGrid");
                case ETreeLayoutStyle.Compact: return Loc.g.GetString("StyleCompact");
                case ETreeLayoutStyle.NotUseChannelLogos: return Loc.g.GetString("No logos");
                default: return "";
            }
        }
        /// <summary>
        /// Order: Normal, LargeNormal, Grid only when the grid list is possible, then
        /// NotUseChannelLogos. Compact has a caption but is never offered here.
        /// </summary>
        public static List<ETreeLayoutStyle> GetPossibleStyles()
        {
            List<ETreeLayoutStyle> list = new List<ETreeLayoutStyle> { ETreeLayoutStyle.Normal, ETreeLayoutStyle.LargeNormal };
            if (GlobalUI.IsGridChannelListPossible)
            {
                list.Add(ETreeLayoutStyle.Grid);
            }
            list.Add(ETreeLayoutStyle.NotUseChannelLogos);
            return list;
        }
    }
}
