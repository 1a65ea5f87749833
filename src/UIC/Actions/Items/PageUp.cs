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
    /// Works like the PageUp key in the current window.
    /// </summary>
    public class PageUp : BaseItemAction
    {
        public PageUp() : base(EAction.PageUp, EActionType.Cursor, "pageup", "Action_PageUp", MyKeycode.PageUp) { }

        public override void Execute(ExecuteParam p)
        {
            SendKey(MyKeycode.PageUp);
        }
        /// <summary>passes a key press (down and up) to the current window</summary>
        internal static void SendKey(MyKeycode k)
        {
            var w = ActionsWindow;
            if (w == null)
                return;
            w.DispatchKeyEvent(new Helpers.UICKeyEventArgs(k, true), out bool _);
            w.DispatchKeyEvent(new Helpers.UICKeyEventArgs(k, false), out bool _);
        }
    }
}
