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
    /// Works like the Back key in the current window.
    /// </summary>
    public class CancelAction : BaseItemAction
    {
        public CancelAction() : base(EAction.Back, EActionType.Cursor, "cancel", "Action_Back", MyKeycode.Unknown) { }

        public override void Execute(ExecuteParam p)
        {
            PageUp.SendKey(MyKeycode.Back);
        }
    }
}
