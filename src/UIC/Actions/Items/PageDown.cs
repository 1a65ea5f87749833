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
    /// Works like the PageDown key in the current window.
    /// </summary>
    public class PageDown : BaseItemAction
    {
        public PageDown() : base(EAction.PageDown, EActionType.Cursor, "pagedown", "Action_PageDown", MyKeycode.PageDown) { }

        public override void Execute(ExecuteParam p)
        {
            PageUp.SendKey(MyKeycode.PageDown);
        }
    }
}
