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
    /// Switches to the desktop engine application.
    /// </summary>
    public class ProgDVBSwitch : BaseItemAction
    {
        public ProgDVBSwitch() : base(EAction.ProgDVBSwitch, EActionType.System, "progdvb", "Action_ProgDVBSwitch", MyKeycode.Unknown) { }

        public override void Execute(ExecuteParam p)
        {
            if (!PlatformDepended.API.MeldaTra.MeldaTra_IsPossibleSwitch())
            {
                PlayError(p);
                return;
            }
            PlatformDepended.API.MeldaTra.MeldaTra_Switch();
        }
    }
}
