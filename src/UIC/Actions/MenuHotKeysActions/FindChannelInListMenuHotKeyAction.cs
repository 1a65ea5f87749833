using System;
using System.Collections.Generic;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.RightSide;

namespace UIC.Actions.MenuHotKeysActions
{
    /// <summary>
    /// Starts the channel search of the list.
    /// </summary>
    public class FindChannelInListMenuHotKeyAction : BaseMenuHotKeyAction
    {
        public FindChannelInListMenuHotKeyAction() : base(Loc.g.GetString("Channel search"), Shortcuts.Find) { }

        public override bool Execute()
        {
            if (Window == null)
                return false;
            Window.IUIMainApi_DoSearch();
            return true;
        }
    }
}
