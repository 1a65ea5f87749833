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
    /// Next subtitles track, after the last one: off.
    /// </summary>
    public class SubtitlesAction : BaseItemAction
    {
        public SubtitlesAction() : base(EAction.Subtitles, EActionType.Video, "subtitles", "Action_Subtitles", MyKeycode.Unknown) { }

        public override void Execute(ExecuteParam p)
        {
            var list = Main.CurrentGraph_GetSubtitles(out int cur);
            if (list == null || list.Count == 0)
            {
                PlayError(p);
                return;
            }
            int next = cur + 1;
            SwitchAudioTrack.SetSubtitlesTrack(next < list.Count ? list[next] : null);
        }
    }
}
