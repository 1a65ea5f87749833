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
    /// Opens the menu of the current context.
    /// </summary>
    public class ContextMenu : BaseItemAction
    {
        public ContextMenu() : base(EAction.ContextMenu, EActionType.Navigation, "menu", "Action_Menu", MyKeycode.Menu)
        {
            // the menu of a page (VOD, lists) is at hand with nothing playing
            bGoodForNotPlayback = true;
        }

        public override void Execute(ExecuteParam p)
        {
            var w = ActionsWindow;
            if (w == null)
                return;
            w.IUIMainApi_DoContextMenu(MenuEventParams.FromBindKey());
        }
    }
}
