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
    /// Next aspect ratio; SetRatio sets a chosen one.
    /// </summary>
    public class SwitchRatio : BaseItemAction
    {
        public SwitchRatio() : base(EAction.SwitchRatio, EActionType.Video, "ratio", "Action_SwitchRatio", MyKeycode.Unknown) { }

        public override void Execute(ExecuteParam p)
        {
            var ch = CurrentChannelStore.UI_GetCurrent_Channel();
            BaseTypes.Ratio cur = ch != null ? ch.m_Ratio : BaseTypes.Ratio.Unknow();
            int i = Array.FindIndex(Ratios, r => r.Value == cur.Value);
            SetRatio(Ratios[(i + 1) % Ratios.Length]);
        }
        static readonly BaseTypes.Ratio[] Ratios = { BaseTypes.Ratio.Unknow(), new BaseTypes.Ratio(4, 3), new BaseTypes.Ratio(16, 9), new BaseTypes.Ratio(14, 9), BaseTypes.Ratio.FreeRatio() };
        /// <summary>
        /// Sets the aspect ratio of the video and keeps it for the current channel.
        /// </summary>
        public static void SetRatio(BaseTypes.Ratio r)
        {
            var g = Main.GetCurrentGraph();
            if (g == null)
                return;
            g.VideoWindow_SetRatio(r);
            var ch = CurrentChannelStore.UI_GetCurrent_Channel();
            if (ch != null)
            {
                ch.m_Ratio = r;
                SaveChannel(ch);
            }
            ShowInfoText(r.Value == BaseTypes.Ratio.Unknow().Value ? Loc.g.GetString("Ratio_Auto") : r.X + ":" + r.Y, OSD.OSDManager.ETextInfoType.Ratio);
        }
        internal static void SaveChannel(BaseTypes.Channel ch)
        {
            if (global::ChList.ChannelList._m is global::ChList.Storage.ChannelsStorage st)
                st.TrySaveSingleChannelFromBase(ch, global::ChList.Storage.ChannelsStorage.EQickSaveFields.All, true);
        }
    }
}
