using BaseTypes;
using Providers;

namespace ProvidersEngine
{
  /// <summary>
  /// Request for the settings dialog of a provider, or (Provider null) of the tuner with
  /// BaseDeviceID.
  /// </summary>
  public class ProviderPropertiesDlgParams
  {
    public MyDialogOwner Owner;
    public DialogResultAction ResultAction;
    public bool BoolParam;
    public string ErrorText;
    public Provider Provider;
    public DeviceID BaseDeviceID;

    public ProviderPropertiesDlgParams(ProviderType.ShowBasicDialogParams p, Provider provider)
    {
      Owner = p.Owner;
      ResultAction = p.ResultAction ?? new DialogResultAction(null);
      BoolParam = p.BoolParam;
      Provider = provider;
    }

    public ProviderPropertiesDlgParams(ProviderType.ShowBasicDialogParams p, Provider provider, DeviceID baseDeviceID) : this(p, provider)
    {
      BaseDeviceID = baseDeviceID;
    }
  }
}
