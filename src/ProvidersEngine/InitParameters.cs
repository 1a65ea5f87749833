using NoPCL;

namespace ProvidersEngine
{
  /// <summary>
  /// What the start hands to the providers engine (ProvidersEngineInterface.Init).
  /// </summary>
  public class InitParameters
  {
    public ChList.ChannelList ChannelList;
    public IDialogsInterface DialogsApi;
    public Providers.Devices.IDeviceFilter DeviceFilter;
    public bool bStoreGuideArchiveMyDefault;
    public string m_HistoryFileUri;
    public PclFolder LogsPath;
    public PclFolder ApplicationDataPath;
    public PclFolder ApplicationRootPath;
    public string ApplicationVersion;
    public bool bIsProVersion;
    public bool bRemoveEmptyChannelTreesAfterLoad;
    public bool bHideUrls;
    public string LastVersionOnSiteCfgPrefix;
    public string m_OrigenalRegionName;
  }
}
