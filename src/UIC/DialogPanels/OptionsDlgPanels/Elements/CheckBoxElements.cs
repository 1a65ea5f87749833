using TALSALIA.Engines.Settings;

namespace UIC.DialogPanels.OptionsDlgPanels
{
    /// <summary>LibVLC hardware decoding (EnginesSettings.LibVlc.bUseHardware, saved on OK)</summary>
    public class LibVlcHardware : UIElementModels.CheckBox.BaseModel
    {
        public LibVlcHardware(BaseDlgPanel context) : base(context) { }
        protected override bool GetValue() { return EnginesSettings.LibVlc.bUseHardware; }
        protected override string GetValueName() { return "Options_LibVlcHardware"; }
        protected override string GetCaption() { return TALSALIA.Loc.g.GetString("Hardware acceleration"); }
        public override EApplyDialogResult OnOK()
        {
            bool v = GetValueFromUI();
            if (v == EnginesSettings.LibVlc.bUseHardware)
                return EApplyDialogResult.NoChanged;
            EnginesSettings.LibVlc.bUseHardware = v;
            EnginesSettings.LibVlc.Save();
            return EApplyDialogResult.ChangedNeedRefreshChannel;
        }
    }

    /// <summary>reopen a network channel whose signal is lost (EnginesSettings.DVBEngine, saved on OK)</summary>
    public class RefreshSignalIfLost : UIElementModels.CheckBox.BaseModel
    {
        public RefreshSignalIfLost(BaseDlgPanel context) : base(context) { }
        protected override bool GetValue() { return EnginesSettings.DVBEngine.m_bRefreshChannelForNetworkChannel; }
        protected override string GetValueName() { return "Options_RefreshSignalIfLost"; }
        protected override string GetCaption() { return TALSALIA.Loc.g.GetString("Refresh signal if lost"); }
        public override EApplyDialogResult OnOK()
        {
            bool v = GetValueFromUI();
            if (v == EnginesSettings.DVBEngine.m_bRefreshChannelForNetworkChannel)
                return EApplyDialogResult.NoChanged;
            EnginesSettings.DVBEngine.m_bRefreshChannelForNetworkChannel = v;
            EnginesSettings.DVBEngine.Save();
            return EApplyDialogResult.ChangedNeedRefreshChannel;
        }
    }

    /// <summary>one engine module, on or off; the page hands the changed Info list to the engine</summary>
    public class ModuleCheckBox : UIElementModels.CheckBox.BaseModel
    {
        public readonly BaseEngine.ModuleInfo Info;

        public ModuleCheckBox(BaseDlgPanel context, BaseEngine.ModuleInfo info) : base(context)
        {
            Info = info;
            UpdateCaption();
            UpdateValue();
        }
        protected override bool GetValue() { return Info != null && Info.bEnabled; }
        protected override string GetValueName() { return "Options_Module_" + Info?.ID; }
        protected override string GetCaption() { return Info == null ? "" : Info.Name; }
        public override EApplyDialogResult OnOK()
        {
            bool v = GetValueFromUI();
            if (v == Info.bEnabled)
                return EApplyDialogResult.NoChanged;
            Info.bEnabled = v;
            return EApplyDialogResult.Changed;
        }
    }
}

namespace UIC.DialogPanels.OptionsDlgPanels
{
    /// <summary>tell about a new version of the app (TaskManager's NewVersionNotificator, saved on OK)</summary>
    public class NewAppVersion : UIElementModels.CheckBox.BaseModel
    {
        public NewAppVersion(BaseDlgPanel context) : base(context) { }
        protected override bool GetValue() { return ExchangeHub.TaskManager._m.NewVersionNotificator.IsEnabled; }
        protected override string GetValueName() { return "Options_NewAppVersion"; }
        protected override string GetCaption() { return TALSALIA.Loc.g.GetString("New version notification"); }
        public override EApplyDialogResult OnOK()
        {
            bool v = GetValueFromUI();
            if (v == GetValue())
                return EApplyDialogResult.NoChanged;
            ExchangeHub.TaskManager._m.NewVersionNotificator.SetEnableState(v);
            return EApplyDialogResult.Changed;
        }
    }
}
