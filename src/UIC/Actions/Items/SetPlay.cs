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
    /// Resumes a paused graph.
    /// </summary>
    public class SetPlay : BaseItemAction
    {
        public SetPlay() : base(EAction.SetPlay, EActionType.Video, "setplay", "Action_SetPlay", MyKeycode.MediaPlay) { }

        public override void Execute(ExecuteParam p)
        {
            var g = GetGraph(p);
            if (g == null)
            {
                PlayError(p);
                return;
            }
            if (g.IsPaused())
                g.Pause();
        }
    }
}
