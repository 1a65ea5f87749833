using System.Collections.Generic;
using NoPCL;

namespace ProvidersEngine
{
  /// <summary>
  /// Start, reload and stop of the providers engine: its state (PEMain.st) and settings file, the
  /// TV sources tree and the channel base.
  /// </summary>
  public static class ProvidersEngineInterface
  {
    public const string ConfigFileName = "ProvidersEngine.ini";

    public static void Init(InitParameters p, IInitProgress ip, string logoFolder)
    {
      PEMain.st = new PEMain
      {
        InitParameters = p,
        Dialogs = p.DialogsApi,
        peConfig = new Tools.NetIniFile(p.ApplicationDataPath.OpenFileInfo(ConfigFileName), true)
      };
      ExchangeHub.LogosDownloader.g_RootPath = logoFolder;
      Providers.TvSourcesManager._m.LoadTree(null, null, false);
      ip?.InitProgress_AfterStep(false);
      p.ChannelList?.Load(null, p.bRemoveEmptyChannelTreesAfterLoad, ip);
    }

    /// <summary>
    /// The application is in front again: the updates that fell due meanwhile are queued.
    /// </summary>
    public static void AfterInitOfUI()
    {
      if (PEMain.st == null)
        return;
      List<ExchangeHub.Task> tasks = new List<ExchangeHub.Task>();
      ExchangeHub.TaskManager._m.CheckAll(ExchangeHub.Task.EForceMode.None, tasks, ExchangeHub.UpdateProviderRequestParams.EIntervalMode.Auto);
      ExchangeHub.TaskManager._m.AddTasks(tasks);
    }

    /// <summary>
    /// The config files were replaced (import, reset): settings, TV sources and channel lists are read again.
    /// </summary>
    public static void ReloadConfigs()
    {
      if (PEMain.st == null)
        return;
      PEMain.st.peConfig.SetNotReadedState();
      Providers.TvSourcesManager._m.OnResetConfigs();
      Providers.TvSourcesManager._m.LoadTree(null, null, false);
      PEMain.st.InitParameters.ChannelList?.Load(null, PEMain.st.InitParameters.bRemoveEmptyChannelTreesAfterLoad, null);
    }

    public static void Done()
    {
      if (PEMain.st == null)
        return;
      Providers.TvSourcesManager._m.SaveTree(null, null);
    }
  }
}
