/*
 * Base set of platform dialogs and their callback delegates. Every method here does nothing or
 * returns false, and no callback passed in is ever invoked. Shared code therefore gets no
 * selection or answer unless a platform subclass overrides the method it calls.
 */
using BaseTypes;
using NoPCL;
using System.Collections.Generic;
using System.IO;
using UIC.LeftSide;

namespace UIC.PlatformDepended
{
    public class IPlatformDialogs
    {
        /// <summary>
        /// Callback type for ShowChannelSelectionDlg.
        /// </summary>
        public delegate void SelectChannelEventHandler(ChannelID ch);
        public virtual void PopupBaseUIElementsDlg(ELeftSideMode id, DialogPanels.DlgPanelInitParams pip)
        {
        }
        public virtual void MessageBox_WithCustom(string caption, string text, SimpleEventHandler evOk, string custom, SimpleEventHandler evCustom)
        {
        }
        public virtual void ShowCustomListDlg(List<string> list, int current, string caption, SelectItemEventHandler onSelect, bool notReturnFocusAfterSelect = false)
        {
        }
        /// <summary>
        /// Receives the chosen index for ShowCustomListDlg.
        /// </summary>
        public delegate void SelectItemEventHandler(int index);
        public virtual void OpenFileDialog(string folder, string extMask, string extMaskList, SelectFileEventHandler SelectFileEvent, bool notReturnFocusAfterSelect = false)
        {
        }
        /// <summary>
        /// Shared by OpenFileDialog, OsCreateFileDialog and CreateFileDlg.
        /// </summary>
        public delegate void SelectFileEventHandler(string FileUriOrNull, Stream streamOrNull, string fileCaption);
        public delegate void SelectFolderEventHandler(string folder);

        /// <summary>
        /// Callback type for OsOpenMultiFiles.
        /// </summary>
        public delegate void SelectMultiFileEventHandler(List<string> fnames);
        /// <summary>
        /// Like ShowPromptDialog, this returns false when not overridden.
        /// </summary>
        public virtual bool OsCreateFileDialog(string folder, string defFileName, SelectFileEventHandler SelectFileEvent)
        {
            return false;
        }
        public virtual void SelectFolderDialogAsync(string inFolder, SelectFolderEventHandler SelectFileEvent)
        {
        }
        public delegate void RenameEventHandler(string newText, object tag);
        public virtual void CreateFileDlg(string folder, string defFileName, SelectFileEventHandler SelectFileEvent)
        {
        }
        public virtual void ShowChannelSelectionDlg(ChannelID chID, SelectChannelEventHandler SelectChannelEvent)
        {
        }
        public virtual bool ShowPromptDialog(string text)
        {
            return false;
        }
        public virtual void OsOpenMultiFiles(string extMaskList, SelectMultiFileEventHandler ev)
        {

        }
        /// <summary>
        /// Pairs with OsOpenMultiFiles; it returns false by default, matching that method's empty
        /// base body.
        /// </summary>
        public virtual bool IsOsOpenMultiFilesPossible()
        {
            return false;
        }
    }
}
