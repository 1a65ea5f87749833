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
    /// Closes the application (asks first when the exit question is on).
    /// </summary>
    public class Exit : BaseItemAction
    {
        public Exit() : base(EAction.Exit, EActionType.System, "exit", "Action_Exit", MyKeycode.Unknown) { }

        public override void Execute(ExecuteParam p)
        {
            PopupDialogs.MessageBox.CloseApplicationDialog();
        }
    }
}
