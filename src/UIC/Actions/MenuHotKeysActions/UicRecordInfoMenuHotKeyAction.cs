using System;
using System.Collections.Generic;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.RightSide;

namespace UIC.Actions.MenuHotKeysActions
{
    /// <summary>
    /// Shows the running record (else the record parameters of the current graph).
    /// </summary>
    public class UicRecordInfoMenuHotKeyAction : BaseMenuHotKeyAction
    {
        public UicRecordInfoMenuHotKeyAction() : base(Loc.g.GetString("Options_Record"), Shortcuts.RecordInfo) { }

        public override bool Execute()
        {
            var list = TALSALIA.Engines.MultiChannel.RecordIdCollection._m.GetStatusAll();
            if (list.Count == 0)
            {
                var g = TALSALIA.Engines.Main.GetCurrentGraph();
                if (g == null || Window == null)
                    return false;
                Window.RaisePopupDlgPanel(ELeftSideMode.RecordingInfoDlg, new DlgPanelInitParams { ObjectParam = g });
                return true;
            }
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
