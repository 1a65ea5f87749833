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
        /// <summary>passes a key press (down and up) to the current window as a platform does: the window,
        /// then the focused view, then the window's last step (Back → IUIMainApi_Back)</summary>
        internal static void SendKey(MyKeycode k)
        {
            var w = ActionsWindow;
            if (w == null)
                return;
            foreach (bool down in new[] { true, false })
            {
                var a = new Helpers.UICKeyEventArgs(k, down);
                if (!w.DispatchKeyEvent(a, out bool _) && !w.DispatchKeyEventBack.MyKeyProcessor2(a))
                    w.FinalDispatchNotProcessedKeyEvent(a);
            }
        }
    }
}
