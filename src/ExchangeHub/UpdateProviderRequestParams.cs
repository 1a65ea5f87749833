using System.Collections.Generic;

namespace ExchangeHub
{
  /// <summary>
  /// A request to a provider for its update tasks (Provider.GetTaskListForProviderUpdate); the
  /// tasks are added to Result.
  /// </summary>
  public class UpdateProviderRequestParams
  {
    public enum EIntervalMode
    {
      /// <summary>
      /// Periodic check: a provider adds its tasks only when its update interval has passed.
      /// </summary>
      Auto = 0,
      Manual
    }

    public List<Task> Result;
    public Task.EForceMode ForceMode;
    public EIntervalMode IntervalMode = EIntervalMode.Auto;
    public bool bNeedChannelList;
    public bool bNeedEpg;

    public UpdateProviderRequestParams(Task.EForceMode forceMode) : this(new List<Task>(), forceMode)
    {
    }

    public UpdateProviderRequestParams(List<Task> result, Task.EForceMode forceMode)
    {
      Result = result;
      ForceMode = forceMode;
    }
  }
}
