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
    /// Pause on/off of the graph (timeshift pause).
    /// </summary>
    public class TogglePause : BaseItemAction
    {
        public TogglePause() : base(EAction.TogglePause, EActionType.Video, "pause", "Action_Pause", MyKeycode.MediaPlayPause) { }

        public override void Execute(ExecuteParam p)
        {
            var g = GetGraph(p);
            if (g == null || !HybridTimeShift._m.IsPausePossible)
            {
                PlayError(p);
                return;
            }
            g.Pause();
            CurrentOSD?.OnPauseButton();
        }
    }
}
