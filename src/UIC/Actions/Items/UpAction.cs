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
    /// Works like the DpadUp key in the current window.
    /// </summary>
    public class UpAction : BaseItemAction
    {
        public UpAction() : base(EAction.Up, EActionType.Cursor, "up", "Action_Up", MyKeycode.Unknown) { }

        public override void Execute(ExecuteParam p)
        {
            PageUp.SendKey(MyKeycode.DpadUp);
        }
    }
}
