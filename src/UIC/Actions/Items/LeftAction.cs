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
    /// Works like the DpadLeft key in the current window.
    /// </summary>
    public class LeftAction : BaseItemAction
    {
        public LeftAction() : base(EAction.Left, EActionType.Cursor, "left", "Action_Left", MyKeycode.Unknown) { }

        public override void Execute(ExecuteParam p)
        {
            PageUp.SendKey(MyKeycode.DpadLeft);
        }
    }
}
