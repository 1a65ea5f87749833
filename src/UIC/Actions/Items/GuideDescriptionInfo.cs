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
    /// Shows or hides the description of the current program.
    /// </summary>
    public class GuideDescriptionInfo : BaseItemAction
    {
        public GuideDescriptionInfo() : base(EAction.GuideDescriptionInfo, EActionType.Navigation, "guideinfo", "Action_GuideDescriptionInfo", MyKeycode.Unknown) { }

        public override void Execute(ExecuteParam p)
        {
            var w = ActionsWindow;
            if (w == null)
                return;
            if (w.ChRightDescriptionPanelManager != null && w.ChRightDescriptionPanelManager.IsPossible())
                w.ChRightDescriptionPanelManager.Switch();
            else if (CurrentOSD == null || !CurrentOSD.OnManualShowInfoPanel(true))
                PlayError(p);
        }
    }
}
