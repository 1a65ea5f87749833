/*
 * Waiting page with no OK button and the Cancel button hidden, so it offers no way out by buttons.
 */
using TALSALIA.Customization;
using UIC.AppWindows;
using UIC.MenuModels;
using UIC.UIElementModels.List;
using UIC.UIElementModels;
using UIC.UIElementModels.Scanner;

namespace UIC.DialogPanels.Other
{
    // wait while save data
    class WaitingSavingDataPage : BaseDlgPanel
    {
        public WaitingSavingDataPage(BaseDlgPanel.ContextParams cp) : base(cp)
        {
            // Hidden right in the constructor, so Cancel is never shown on this page.
            Creator.ButtonsControl.SetButtonVisible(UIC.AppWindows.ELeftSideDialogButton.Cancel, false);
        }

        public override string GetOKButtonCaptionOrNull()
        {
            return NO_OK_BUTTON; 
        }
      
        public override string GetCaption()
        {
            return TALSALIA.Loc.g.GetString("This process can take time");
        }
    }
}
