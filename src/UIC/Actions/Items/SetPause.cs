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
    /// Pauses; does nothing when already paused.
    /// </summary>
    public class SetPause : BaseItemAction
    {
        public SetPause() : base(EAction.SetPause, EActionType.Video, "setpause", "Action_SetPause", MyKeycode.MediaPause) { }

        public override void Execute(ExecuteParam p)
        {
            var g = GetGraph(p);
            if (g == null || !HybridTimeShift._m.IsPausePossible)
            {
                PlayError(p);
                return;
            }
            if (!g.IsPaused())
                g.Pause();
            CurrentOSD?.OnPauseButton();
        }
    }
}
