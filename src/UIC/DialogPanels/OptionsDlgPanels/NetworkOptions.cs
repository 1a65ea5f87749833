/*
 * Network page with buffering, signal-refresh, video-size and bitrate controls, an optional
 * WiFi-only update switch, and a proxy section. The proxy fields start hidden, and
 * UpdateProxyVisible shows them according to the two proxy checkboxes, whose Changed events call
 * it again. ApplyOptions first saves the DVB engine settings if any of the numeric controls
 * changed. It then compares the proxy fields with the stored settings and returns NoChanged only
 * when nothing differs at all. Otherwise it writes and saves the proxy settings and re-applies the
 * current engine's settings.
 */
using TALSALIA;
using TALSALIA.Engines.Settings;
using ExchangeHub;
using Providers;
using UIC.UIElementModels;
using UIC.UIElementModels.CheckBox;
using UIC.UIElementModels.ComboBox;

namespace UIC.DialogPanels.OptionsDlgPanels;

using static TALSALIA.PlatformDepended;
using PlatformDepended;
using UIC.UIElementModels.NumberUpDownPanel;

internal class NetworkOptions : BaseDlgPanel
{
    private RefreshSignalIfLost _RefreshSignalIfLost;
    private BufferingMS _BufferingMSNumberUpDownPanel;
    private UIElementModels.CheckBox.BaseModel2 _ProxyEnabled;
    private TextBoxModel _ProxyHost;
    private ProxyPort _ProxyPort;
    private UIElementModels.CheckBox.BaseModel2 _ProxyAuthorization;
    private TextBoxModel _ProxyLogin;
    private TextBoxModel _ProxyPassword;
    private MaxVideoSize _MaxVideoSize;
    private MaxBitrate _MaxBitrate;
    /// <summary>
    /// Created only when the device reports GSM, so it stays null elsewhere and every use checks
    /// for null.
    /// </summary>
    private UIElementModels.CheckBox.BaseModel2? _UpdateOnlyOwerWifi;
    public NetworkOptions(ContextParams cp) : base(cp)
    {
        _RefreshSignalIfLost = new(this);
        _BufferingMSNumberUpDownPanel = new(this, Creator.RootGroup);
        // Buffering can be edited only when the ProgDVB engine is in use.
        _BufferingMSNumberUpDownPanel.Enable(EnginesSettings.UsedEngine == EnginesSettings.EEngine.ProgDVBEngine);
        var creator = Creator;
        UIElementModelsViewCreator.Factory.CreateDivLiveView(creator.RootGroup);
        if (PlatformDeviceInfo.IsGsm(out _))
        {
            _UpdateOnlyOwerWifi = new(this, Loc.g.GetString("Update guide and files only over WiFi"),
                ExchangeHub.TaskManager._m.Settings.bUpdateGuideAndFilesOverWifi);
        }
        _MaxVideoSize = new(this);
        _MaxBitrate = new(this);
        UIElementModelsViewCreator.Factory.CreateDivLiveView(creator.RootGroup);
        _ProxyEnabled = new(this, Loc.g.GetString("Proxy"), EnginesSettings.Other.m_Proxy.m_bEnabled);

        _ProxyHost = new(this, creator.RootGroup, Loc.g.GetString("Host"), EnginesSettings.Other.m_Proxy.m_Host, "proxHost");
        _ProxyHost.SetVisible(false);

        _ProxyPort = new(this, creator.RootGroup);
        _ProxyPort.SetVisible(false);

        // The initial state comes from whether a login is stored, not from
        // m_bAuthenticationEnabled.
        _ProxyAuthorization = new(this, Loc.g.GetString("Login"), !string.IsNullOrEmpty(EnginesSettings.Other.m_Proxy.m_Login));
        _ProxyAuthorization.SetVisible(false);

        _ProxyLogin = new(this, creator.RootGroup, Loc.g.GetString("Login"), EnginesSettings.Other.m_Proxy.m_Login, "proxLogin");
        _ProxyLogin.SetVisible(false);

        _ProxyPassword = new(this, creator.RootGroup, Loc.g.GetString("Password"), EnginesSettings.Other.m_Proxy.m_Password, "proxPsw");
        _ProxyPassword.SetVisible(false);

        _ProxyEnabled.Changed += UpdateProxyVisible;
        _ProxyAuthorization.Changed += UpdateProxyVisible;

        // The initial call hides or shows the proxy rows to match the stored proxy state.
        UpdateProxyVisible(false);
    }

    public override string GetCaption()
    {
        return TALSALIA.Loc.g.GetString("Network");
    }
    public override EApplyDialogResult ApplyOptions()
    {
        if (_UpdateOnlyOwerWifi != null)
            ExchangeHub.TaskManager._m.Settings.bUpdateGuideAndFilesOverWifi = _UpdateOnlyOwerWifi.GetValueFromUI();
        // Each control's result is combined with bitwise OR, so the DVB engine settings are saved
        // as soon as the combined value reaches Changed.
        EApplyDialogResult ret = _BufferingMSNumberUpDownPanel.OnOK();
        ret |= _RefreshSignalIfLost.OnOK();
        ret |= _MaxVideoSize.OnOK();
        ret |= _MaxBitrate.OnOK();
        if (ret >= EApplyDialogResult.Changed)
            EnginesSettings.DVBEngine.Save();

        // The early NoChanged return needs both no control change and every proxy field equal to
        // its stored value; any control change alone also leads on to the proxy write below.
        if (ret < EApplyDialogResult.Changed &&
            _ProxyEnabled.GetValueFromUI() == EnginesSettings.Other.m_Proxy.m_bEnabled &&
            _ProxyHost.GetValueFromUI() == EnginesSettings.Other.m_Proxy.m_Host &&
            _ProxyPort.GetValueFromUI() == EnginesSettings.Other.m_Proxy.m_Port &&
            _ProxyAuthorization.GetValueFromUI() == EnginesSettings.Other.m_Proxy.m_bAuthenticationEnabled &&
            _ProxyLogin.GetValueFromUI() == EnginesSettings.Other.m_Proxy.m_Login &&
            _ProxyPassword.GetValueFromUI() == EnginesSettings.Other.m_Proxy.m_Password)
            return EApplyDialogResult.NoChanged;
        EnginesSettings.Other.m_Proxy.m_bEnabled = _ProxyEnabled.GetValueFromUI();
        EnginesSettings.Other.m_Proxy.m_Host = _ProxyHost.GetValueFromUI();
        EnginesSettings.Other.m_Proxy.m_Port = _ProxyPort.GetValueFromUI();
        EnginesSettings.Other.m_Proxy.m_Login = _ProxyLogin.GetValueFromUI();
        EnginesSettings.Other.m_Proxy.m_Password = _ProxyPassword.GetValueFromUI();

        // Authentication stays on only if the checkbox is ticked and the password just stored is
        // non-empty; for example, a ticked box with an empty password gives false.
        EnginesSettings.Other.m_Proxy.m_bAuthenticationEnabled = _ProxyAuthorization.GetValueFromUI() && !string.IsNullOrEmpty(EnginesSettings.Other.m_Proxy.m_Password);
        EnginesSettings.Other.Save();

        var ce = TALSALIA.Engines.Main.Engines.Current;
        if (ce != null)
            ce.Engine_ApplySettings();
        // Every path past the comparison reports ChangedNeedRefreshChannel, even when only
        // buffering or bitrate changed.
        return EApplyDialogResult.ChangedNeedRefreshChannel;
    }

    public override void UpdateSettingsOnUI(AllSettings s)
    {
        _BufferingMSNumberUpDownPanel.UpdateValue();
        _RefreshSignalIfLost.UpdateValue();
        _ProxyEnabled.UpdateValue();
        UpdateProxyVisible(false);
    }

    /// <summary>
    /// The bool parameter is not read. Example: proxy on with login unticked shows host, port and
    /// the login checkbox; ticking login hides that checkbox and shows login and password.
    /// </summary>
    void UpdateProxyVisible(bool v)
    {
        bool ba = _ProxyEnabled.GetValueFromUI();
        _ProxyHost.SetVisible(ba);
        _ProxyPort.SetVisible(ba);
        _ProxyAuthorization.SetVisible(ba);

        bool baa = _ProxyAuthorization.GetValueFromUI();
        // This overrides the visibility set for the checkbox three lines above, so the checkbox
        // hides itself once it is ticked.
        _ProxyAuthorization.SetVisible(ba && !baa);
        _ProxyLogin.SetVisible(ba & baa);
        _ProxyPassword.SetVisible(ba & baa);
        
        Creator.LeftMenuPageOwnerApi.ILeftMenuPageOwnerApi_UpdateAfterVisibleChange();

    }
}
