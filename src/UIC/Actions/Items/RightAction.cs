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
    /// Works like the DpadRight key in the current window.
    /// </summary>
    public class RightAction : BaseItemAction
    {
        public RightAction() : base(EAction.Right, EActionType.Cursor, "right", "Action_Right", MyKeycode.Unknown) { }

        public override void Execute(ExecuteParam p)
        {
            PageUp.SendKey(MyKeycode.DpadRight);
        }
    }
}
