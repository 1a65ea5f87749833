/*
 * Builds the scanner page entirely from factory-made engine elements, with a divider between the
 * NIT/delay group and the PAT/PMT watch group. No fields are kept, so UpdateSettingsOnUI has
 * nothing to load, and simple mode only records the flag and asks the left menu to lay itself out
 * again.
 */
namespace UIC.DialogPanels.OptionsDlgPanels
{
  using TALSALIA.Engines.Settings;
  using UIC.AppWindows;
  using UIC.UIElementModels;

  public class ScannerOptions : BaseDlgPanel
  {
    public ScannerOptions(BaseDlgPanel.ContextParams cp)
      : base(cp)
    {
      IUIElementsFactory f = UIElementModelsViewCreator.Factory;
      f.CreateMeldaTraElement(this, EMeldaTraElements.UsingNIT);
      f.CreateMeldaTraElement(this, EMeldaTraElements.ScanDelay);
      f.CreateDivLiveView(cp.Creator.RootGroup);
      f.CreateMeldaTraElement(this, EMeldaTraElements.ScanWatchLabel);
      f.CreateMeldaTraElement(this, EMeldaTraElements.ScanPAT);
      f.CreateMeldaTraElement(this, EMeldaTraElements.ScanPMT);
    }

    public override string GetCaption()
    {
      // Returned as a literal, not looked up through g.GetString.
      return "!##Scanner";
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
