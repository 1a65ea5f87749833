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
    /// Works like the Enter key in the current window.
    /// </summary>
    public class OkAction : BaseItemAction
    {
        public OkAction() : base(EAction.OK, EActionType.Cursor, "ok", "Action_OK", MyKeycode.Unknown) { }

        public override void Execute(ExecuteParam p)
        {
            PageUp.SendKey(MyKeycode.Enter);
        }
    }
}
