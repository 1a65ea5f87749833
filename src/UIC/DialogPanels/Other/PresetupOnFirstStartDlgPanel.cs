/*
 * First-start setup panel with a multi-window option, a skin selector and, on Win32-type
 * platforms, an editor for the data folder. That editor has a Default button and, on WPF and
 * WinUI3, a button that searches for an existing folder. The caller passes an Action in
 * ObjectParam; closing the panel (its cancel button is captioned OK) schedules that Action on the
 * UI thread.
 */
using System;
using System.Threading.Tasks;
using UIC.UIElementModels;
using UIC.UIElementModels.Folder;
using UIC.UIElementModels.CheckBox;
using TALSALIA.Customization;
using static UIC.PlatformDepended.API;
using UIC.AppWindows;
using UIC.UIElementModels.ComboBox;

namespace UIC.DialogPanels.Other
{
    class PresetupOnFirstStartDlgPanel: BaseDlgPanel
    {
        SimplePath _AppDataPath;
        DlgPanelInitParams _DialogParams;

        public PresetupOnFirstStartDlgPanel(ContextParams cp, DlgPanelInitParams p) : base(cp)
        {
            _DialogParams = p;
            UIElementModelsViewCreator fact = cp.Creator;
            MultiWindow multiWindow=new MultiWindow(this);

            // When the main window forces full screen on small screens, the multi-window option is
            // shown but disabled.
            if (AppWindowsManager.MainWindow.DisplayState.bForceAllScreenOnSmallScreen)
            {
                multiWindow.SetEnabled(false);
            }
            new SkinComboBox(this);
            if (TALSALIA.Customization.GlobalCPC.IsWin32WindowsCpcPlatform)
            {
                UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
                // Extra text for the folder editor, filled only on WPF and WinUI3 and empty on
                // other platforms.
                string prepare = "";
                if(GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_WPF ||
                       GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_WinUI3
                    )
                    prepare = "ProgTV.exe /data c:\\ProgTVinstance2";
                // The editor starts with the current data path; _AppDataPath exists only on
                // Win32-type platforms, and so do the buttons that write to it.
                _AppDataPath = new SimplePath(this, "Folder", Tools.MyFolders.GetDataPath().GetPath(), "data", prepare);
                new ButtonModel(this, fact.RootGroup, TALSALIA.Loc.g.GetString("Default"), "", (o, ev) => ToDefaultFolder(), false, false);

                if (GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_WPF ||
                       GlobalCPC.CpcPlatform == TALSALIA.Customization.ECpcPlatform.Windows_WinUI3
                    )
                    new ButtonModel(this, fact.RootGroup, TALSALIA.Loc.g.GetString("Try to find the MeldaTra folder"), "", (o, ev) => TryToFindMeldaTra(), false, false);
            }
        }

        public override bool OnCancel()
        {
            // The callback runs after this method has returned: about 20 ms later on a thread-pool
            // thread, then posted to the UI thread. ObjectParam must hold an Action, or the cast
            // fails there.
            Task.Run(() =>
            {
                System.Threading.Thread.Sleep(20);
                TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
                {
                    ((Action)_DialogParams.ObjectParam)();
                });
            });

            return true;
        }
        public override string GetCancelCaption()
        {
            return TALSALIA.Loc.g.GetString("Button_OK");
        }
        public override string GetCaption()
        {
            return TALSALIA.Customization.Manager.OrigenalAppName;
        }
        /// <summary>
        /// If the search returns null or empty, an error sound plays and the folder field is left
        /// unchanged.
        /// </summary>
        void TryToFindMeldaTra()
        {
            string path = TALSALIA.PlatformDepended.FileSystem.TryFindProgDVBFolder();
            if (String.IsNullOrEmpty(path))
            {
                UiSounds.PlayError();
                return;
            }
            _AppDataPath.SetUIValue(path);
        }
        void ToDefaultFolder()
        {
            _AppDataPath.SetUIValue(TALSALIA.PlatformDepended.FileSystem.GetDefaultAppDataFolder().GetPath());
        }
    }
}
