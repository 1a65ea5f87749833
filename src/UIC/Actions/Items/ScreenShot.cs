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
    /// Saves a screenshot of the video (param: file name).
    /// </summary>
    public class ScreenShot : BaseItemAction
    {
        public ScreenShot() : base(EAction.Screenshot, EActionType.Record, "screenshot", "Action_Screenshot", MyKeycode.Unknown) { }

        public override void Execute(ExecuteParam p)
        {
            if (TALSALIA.PlatformDepended.Application == null)
            {
                PlayError(p);
                return;
            }
            TALSALIA.PlatformDepended.Application.ScreenShot(string.IsNullOrEmpty(p.String) ? null : p.String);
            ShowInfoText(Loc.g.GetString("Action_Screenshot"), OSD.OSDManager.ETextInfoType.ScreenShot);
        }
    }
}
