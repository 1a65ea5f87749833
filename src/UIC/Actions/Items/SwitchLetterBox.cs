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
    /// Next letterbox mode; SetLetterBox sets a chosen one.
    /// </summary>
    public class SwitchLetterBox : BaseItemAction
    {
        public SwitchLetterBox() : base(EAction.SwitchLetterBox, EActionType.Video, "letterbox", "Action_SwitchLetterBox", MyKeycode.Unknown) { }

        public override void Execute(ExecuteParam p)
        {
            var ch = CurrentChannelStore.UI_GetCurrent_Channel();
            int cur = ch != null ? (int)ch.m_LetterBox : 0;
            SetLetterBox((BaseTypes.ELetterBox)((cur + 1) % ((int)BaseTypes.ELetterBox.LBM_Zoom + 1)));
        }
        /// <summary>
        /// Sets the letterbox mode of the video and keeps it for the current channel.
        /// </summary>
        public static void SetLetterBox(BaseTypes.ELetterBox lb)
        {
            var g = Main.GetCurrentGraph();
            if (g == null)
                return;
            g.VideoWindow_SetLetterBox(lb);
            var ch = CurrentChannelStore.UI_GetCurrent_Channel();
            if (ch != null)
            {
                ch.m_LetterBox = lb;
                SwitchRatio.SaveChannel(ch);
            }
            CurrentOSD?.ShowMsgInfoTextIfPossible(lb.ToString(), OSD.OSDManager.ETextInfoType.LetterBox, true, true);
        }
    }
}
