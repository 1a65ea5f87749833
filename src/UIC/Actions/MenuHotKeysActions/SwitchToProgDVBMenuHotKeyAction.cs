using System;
using System.Collections.Generic;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.RightSide;

namespace UIC.Actions.MenuHotKeysActions
{
    /// <summary>
    /// Switches to the desktop engine application.
    /// </summary>
    public class SwitchToProgDVBMenuHotKeyAction : BaseMenuHotKeyAction
    {
        public SwitchToProgDVBMenuHotKeyAction() : base(Loc.g.GetString("ProgDVB"), Shortcuts.SwitchToProgTV) { }

        public override bool Execute()
        {
            var m = PlatformDepended.API.MeldaTra;
            if (!m.MeldaTra_IsPossibleSwitch())
                return false;
            m.MeldaTra_Switch();
            return true;
        }
    }
}
