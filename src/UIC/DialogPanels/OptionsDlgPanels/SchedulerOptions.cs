/*
 * Builds the scheduler page: a mode combo from the factory, login and password fields only on the
 * three listed Windows platforms, an add-time setting and a new-version setting. Choosing mode
 * index 1 enables the login fields and any other index disables them. Dividers are added only once
 * the group already has children, so the page never opens with a divider.
 */
namespace UIC.DialogPanels.OptionsDlgPanels
{
  using TALSALIA.Customization;
  using TALSALIA.Engines.Settings;
  using static TALSALIA.Loc;
  using NoPCL;
  using UIC.AppWindows;
  using UIC.UIElementModels;
  using UIC.UIElementModels.CheckBox;
  using UIC.UIElementModels.ComboBox;
  using UIC.UIElementModels.NumberUpDownPanel;
  using UIC.UIElementModels.TextBox;

  public class SchedulerOptions : BaseDlgPanel
  {
    private UIElementBaseModel _schMode;
    private UIElementBaseModel _schLogin;
    private UIElementBaseModel _schPassword;

    public SchedulerOptions(BaseDlgPanel.ContextParams cp)
      : base(cp)
    {
      UIElementModelsViewCreator a = cp.Creator;
      _schMode = UIElementModelsViewCreator.Factory.CreateMeldaTraElement(this, EMeldaTraElements.SchMode);
      if (GlobalCPC.CpcPlatform == ECpcPlatform.Windows_WPF || GlobalCPC.CpcPlatform == ECpcPlatform.Windows_WinUI3 ||
        GlobalCPC.CpcPlatform == ECpcPlatform.Windows_ProgDVB)
      {
        _schLogin = new SchedulerLogin(this);
        _schPassword = new SchedulerPassword(this);
      }
      // The factory result may be null. When it is not, it is cast to the combo-box model so its
      // change event can drive the login fields.
      if (_schMode != null)
        ((UIC.UIElementModels.ComboBox.BaseModel)_schMode).OnChangeEvent += OnScheChange;
      // Skips the divider when nothing has been added yet.
      if (a.RootGroup.GetChildCount() > 0)
        UIElementModelsViewCreator.Factory.CreateDivLiveView(a.RootGroup);

      new SchedulerAddTime(this);

      if (a.RootGroup.GetChildCount() > 0)
        UIElementModelsViewCreator.Factory.CreateDivLiveView(a.RootGroup);
      new NewAppVersion(this);
    }

    private void OnScheChange(int index, string value)
    {
      // The null-conditional calls cover platforms where the login fields are never created.
      _schLogin?.SetEnabled(index == 1);
      _schPassword?.SetEnabled(index == 1);
    }

    public override string GetCaption()
    {
      return g.GetString("Scheduler");
    }

    bool _bSimpleMode;
    public override void SwitchSimpleMode(bool simple)
    {
      if (_bSimpleMode == simple)
        return;
      _bSimpleMode = simple;
      Creator.LeftMenuPageOwnerApi.ILeftMenuPageOwnerApi_UpdateAfterVisibleChange();
    }

    public override void UpdateSettingsOnUI(AllSettings s)
    {
    }
  }
}
