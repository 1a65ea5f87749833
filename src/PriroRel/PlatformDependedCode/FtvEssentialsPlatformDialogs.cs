using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Maui.Storage;
using PriroRel.PopupDialogs;
using UIC.AppWindows;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.PlatformDepended;

namespace PriroRel.PlatformDependedCode
{
    /// <summary>
    /// The dialogs the program draws itself: dialog panels in a popup, pick lists and the channel
    /// picker. Files are opened through MAUI Essentials' file picker; a file to create and a folder,
    /// which it has no picker for, are asked for as a path in the program's own text popup. A
    /// cancelled choice calls nothing back.
    /// </summary>
    class FtvEssentialsPlatformDialogs : IPlatformDialogs
    {
        public override void PopupBaseUIElementsDlg(ELeftSideMode id, DlgPanelInitParams pip)
        {
            new PopupBaseUIElementsDlg(pip.OwnerAppWindowForPpopup ?? AppWindowsManager.CurrentWindow).Show(id, pip);
        }

        public override void ShowCustomListDlg(List<string> list, int current, string caption, SelectItemEventHandler onSelect, bool notReturnFocusAfterSelect = false)
        {
            new PopupCustomListMenu(AppWindowsManager.CurrentWindow).Show(list, current, caption, null, onSelect, notReturnFocusAfterSelect);
        }

        public override void ShowChannelSelectionDlg(BaseTypes.ChannelID chID, SelectChannelEventHandler SelectChannelEvent)
        {
            new PopupChannelSelectionDlg(AppWindowsManager.CurrentWindow).Show(chID, SelectChannelEvent);
        }

        public override void OpenFileDialog(string folder, string extMask, string extMaskList, SelectFileEventHandler SelectFileEvent, bool notReturnFocusAfterSelect = false)
        {
            Pick(() => FilePicker.Default.PickAsync(), r => SelectFileEvent(r.FullPath, null, r.FileName));
        }

        public override bool IsOsOpenMultiFilesPossible()
        {
            return true;
        }

        public override void OsOpenMultiFiles(string extMaskList, SelectMultiFileEventHandler ev)
        {
            Pick(async () => (await FilePicker.Default.PickMultipleAsync())?.Select(r => r.FullPath).ToList(), l => { if (l.Count > 0) ev(l); });
        }

        public override void CreateFileDlg(string folder, string defFileName, SelectFileEventHandler SelectFileEvent)
        {
            AskPath(Path.Combine(folder ?? "", defFileName ?? ""), s => SelectFileEvent(s, null, Path.GetFileName(s)));
        }

        public override void SelectFolderDialogAsync(string inFolder, SelectFolderEventHandler SelectFileEvent)
        {
            AskPath(inFolder ?? "", s => SelectFileEvent(s));
        }

        /// <summary>
        /// The platform's picker answers on its own time; the choice is handed on in the UI thread,
        /// and a cancelled one (null) or a failed picker is not.
        /// </summary>
        static async void Pick<T>(Func<System.Threading.Tasks.Task<T>> pick, Action<T> done) where T : class
        {
            try
            {
                var r = await pick();
                if (r != null)
                    TALSALIA.PlatformDepended.Sync.UIRunAsync(() => done(r));
            }
            catch (Exception e)
            {
                TALSALIA.UILog.Log("Error! file picker " + e.Message);
            }
        }

        /// <summary>
        /// The text popup, prefilled with the path; an empty answer is taken as no choice.
        /// </summary>
        static void AskPath(string path, Action<string> done)
        {
            var pip = new DlgPanelInitParams { Caption = path };
            pip.RenameEvent = (s, tag) =>
            {
                if (!string.IsNullOrWhiteSpace(s))
                    done(s.Trim());
            };
            AppWindowsManager.CurrentWindow.RaisePopupDlgPanel(ELeftSideMode.Rename, pip);
        }
    }
}
