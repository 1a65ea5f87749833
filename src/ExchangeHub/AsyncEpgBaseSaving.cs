using System.Collections.Generic;

namespace ExchangeHub
{
  /// <summary>
  /// Saves the EPG base in the background.
  /// </summary>
  public class AsyncEpgBaseSaving : Task
  {
    public AsyncEpgBaseSaving() : base("")
    {
      m_bIsServiceTask = true;
    }

    public override bool TryOfflineUpdate(List<Task> newTasks, ref string ErrorOrNull)
    {
      EPG.EpgInstance.MainStorage.SaveAll();
      return true;
    }
  }
}
