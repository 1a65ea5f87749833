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
    /// Works like the DpadDown key in the current window.
    /// </summary>
    public class DownAction : BaseItemAction
    {
        public DownAction() : base(EAction.Down, EActionType.Cursor, "down", "Action_Down", MyKeycode.Unknown) { }

        public override void Execute(ExecuteParam p)
        {
            PageUp.SendKey(MyKeycode.DpadDown);
        }
    }
}
