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
    /// Video zoom one step out.
    /// </summary>
    public class ZoomOut : BaseItemAction
    {
        public ZoomOut() : base(EAction.ZoomOut, EActionType.Video, "zoomout", "Action_ZoomOut", MyKeycode.Unknown) { }

        public override void Execute(ExecuteParam p)
        {
            ZoomIn.SetZoom(ZoomIn.GetZoom() - ZoomIn.ZoomStep);
        }
    }
}
