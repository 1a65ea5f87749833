using System.Collections.Generic;

namespace ExchangeHub.AppUpdate
{
  /// <summary>
  /// Makes the tasks that look for a new application version; a customization may install its
  /// own creator in _m.
  /// </summary>
  public class VersionCheckerCreator
  {
    public static VersionCheckerCreator _m = new VersionCheckerCreator();

    /// <summary>
    /// Adds the check of the history file the start names (InitParameters.m_HistoryFileUri). The
    /// result goes to ev, or to the NewVersionNotificator when ev is null.
    /// </summary>
    public virtual void Create2(List<Task> list, Task.EForceMode mode, HistoryBaseDownloaderTask.NewVersionEventHandler ev)
    {
      string url = NoPCL.PEMain.st != null ? NoPCL.PEMain.st.InitParameters.m_HistoryFileUri : null;
      if (string.IsNullOrEmpty(url))
        return;
      if (ev == null)
        ev = TaskManager._m.NewVersionNotificator.AfterReceiveNewVersionData;
      list.Add(new HistoryBaseDownloaderTask(mode, url, ev));
    }
  }
}
