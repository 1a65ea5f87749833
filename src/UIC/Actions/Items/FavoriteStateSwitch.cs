using System;
using System.Collections.Generic;
using BaseEngine;
using TALSALIA.Engines;
using UIC.LeftSide;
using UIC.RightSide;
using UIC.DialogPanels;

namespace UIC.Actions.Items
{
    /// <summary>
    /// Current channel in/out of the current favorites group.
    /// </summary>
    public class FavoriteStateSwitch : BaseItemAction
    {
        public FavoriteStateSwitch() : base(EAction.FavoriteStateSwitch, EActionType.ChangeChannel, "favorite", "Action_FavoriteStateSwitch", MyKeycode.Unknown) { }

        public override void Execute(ExecuteParam p)
        {
            if (!SwitchFavoriteStateAndSave(null, global::ChList.ChListOptions._m.m_CurrentFavoriteBitIndex))
                PlayError(p);
        }
        static global::ChList.Node NodeOrCurrent(global::ChList.Node node)
        {
            if (node != null)
                return node;
            var ch = CurrentChannelStore.UI_GetCurrent_Channel();
            if (ch == null)
                return null;
            var tree = global::ChList.ChannelList._m.GetCurrentTree();
            return (tree != null ? tree.FindChannel(ch) : null) ?? new global::ChList.Node(ch);
        }
        /// <summary>
        /// Adds the channel of node (null: the current channel) to the favorites group bitIndex or
        /// removes it, updates the favorites lists and saves the channel.
        /// </summary>
        public static bool SwitchFavoriteState(bool showInfo, int bitIndex, global::ChList.Node node)
        {
            node = NodeOrCurrent(node);
            if (node == null || node.Type != global::ChList.Node.EType.Channel || node.Channel == null)
                return false;
            var ch = node.Channel;
            bool now = ((ch.Favorites >> bitIndex) & 1) == 0;
            ch.SetFavorites(bitIndex, now);
            global::ChList.FavoritesTree.stAfterChangeAttr(new List<global::ChList.Node> { node }, bitIndex);
            if (showInfo)
                ShowInfoText(global::ChList.Helpers.PredefindedTreeCaptions._m.GetFavoritesCaption(bitIndex), OSD.OSDManager.ETextInfoType.Other);
            return true;
        }
        public static bool SwitchFavoriteStateAndSave(global::ChList.Node node, int bitIndex)
        {
            return SwitchFavoriteState(node == null, bitIndex, node);
        }
    }
}
