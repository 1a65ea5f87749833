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
    /// Next channel of the current list.
    /// </summary>
    public class ChannelPlus : BaseItemAction
    {
        public ChannelPlus() : base(EAction.ChannelPlus, EActionType.ChangeChannel, "ch+", "Action_ChannelPlus", MyKeycode.ChannelUp) { }

        public override void Execute(ExecuteParam p)
        {
            Step(true, p);
        }
        /// <summary>
        /// Plays the next (or previous) channel of the current list after the playing one; with
        /// nothing playing, the first channel.
        /// </summary>
        internal static void Step(bool next, ExecuteParam p)
        {
            var tree = global::ChList.ChannelList._m.GetCurrentTree();
            if (tree == null)
            {
                PlayError(p);
                return;
            }
            var ch = CurrentChannelStore.UI_GetCurrent_Channel();
            var cur = ch != null ? tree.FindChannel(ch) : null;
            var n = cur == null ? tree.Enums_GetFirstChannelNode() : (next ? tree.GetGlobalNextNode(cur) : tree.GetGlobalPrevNode(cur));
            if (n == null || n.Type != global::ChList.Node.EType.Channel)
            {
                PlayError(p);
                return;
            }
            Main.SetCurrentChannel(new SetChannelParams(n, Options.bShowChannelInfoAfterSelectFromList));
        }
    }
}
