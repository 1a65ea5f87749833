/*
 * Shows a short text prompt in a popup over the main window and closes it three seconds later, but
 * only when the popup reports that it was shown.
 */
using System.Threading.Tasks;
using static TALSALIA.PlatformDepended;
using UIC.AppWindows;

namespace PriroRel.PlatformDependedCode
{
    class FtvCPCDialogs : UIC.PD.UicImplementOfCpcDialogs
    {
        public override void ShowPromptDialog(string text)
        {
            var popup = new PriroRel.PopupDialogs.PopupToolTipTextMessage(AppWindowsManager.MainWindow);
            if(popup.Show(text))
            {
                // The wait runs on a worker thread so the UI stays responsive, and the close is
                // sent back to the UI thread.
                Task.Run(() =>
                {
                    System.Threading.Thread.Sleep(3000);
                    Sync.UIRunAsync(() =>
                    {
                        popup.Close();
                    }
                    );

                });
            }
        }
    }
}
