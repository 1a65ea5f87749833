using System;
using System.Collections.Generic;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.RightSide;

namespace UIC.Actions.MenuHotKeysActions
{
    /// <summary>
    /// Shows the running record (nothing runs: the error sound, as the record indicator shows only while recording).
    /// </summary>
    public class UicRecordInfoMenuHotKeyAction : BaseMenuHotKeyAction
    {
        public UicRecordInfoMenuHotKeyAction() : base(Loc.g.GetString("Options_Record"), Shortcuts.RecordInfo) { }

        public override bool Execute()
        {
            var list = TALSALIA.Engines.MultiChannel.RecordIdCollection._m.GetStatusAll();
            if (list.Count == 0) // the record info panel needs a running record
                return false;
            ShowRecordParamsDialog(list[0].m_RecordProcessID);
            return true;
        }
        /// <summary>shows the state of one running record</summary>
        public static void ShowRecordParamsDialog(BaseEngine.RecordProcessID id)
        {
            var w = Window ?? AppWindows.AppWindowsManager.DefaultDialogWindow;
            w?.RaisePopupDlgPanel(ELeftSideMode.RecordingInfoDlg, new DlgPanelInitParams { ObjectParam = id });
        }
    }
}
