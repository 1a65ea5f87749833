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
    /// Opens the zoom panel.
    /// </summary>
    public class Zoom : BaseItemAction
    {
        public Zoom() : base(EAction.Zoom, EActionType.Video, "zoom", "Action_Zoom", MyKeycode.Unknown) { }

        public override void Execute(ExecuteParam p)
        {
            if (CurrentOSD == null)
            {
                PlayError(p);
                return;
            }
            CurrentOSD.ShowZoomInfoPanel(true);
        }
    }
}
