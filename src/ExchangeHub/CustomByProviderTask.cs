using System.Collections.Generic;
using System.Threading;

namespace ExchangeHub
{
  /// <summary>
  /// Runs an update step that a provider drives itself (ICustomUpdateProcess, for example a guide
  /// read through its API) and waits until the step reports its end.
  /// </summary>
  class CustomByProviderTask : Task, ICustomByProviderTask
  {
    private readonly ICustomUpdateProcess m_Process;
    private readonly ManualResetEvent m_evFinish = new ManualResetEvent(false);

    public CustomByProviderTask(ICustomUpdateProcess process, EForceMode force) : base("")
    {
      m_Process = process;
      m_Force = force;
      m_UniqClassID = GetType().FullName + "|" + process.ICustomUpdateProcess_GetUniqClassID();
      process.ICustomUpdateProcess_SetCustomByProviderTask(this);
    }

    public override ESortIndex GetSortIndex() { return m_Process.ICustomUpdateProcess_GetSortIndex(); }
    internal override Providers.Provider GetProviderForGuide() { return m_Process.ICustomUpdateProcess_GetProviderForGuide(); }
    internal override bool IsGuide() { return m_Process.ICustomUpdateProcess_IsGuide(); }
    internal override bool IsBeforeChannelList() { return m_Process.ICustomUpdateProcess_IsBeforeChannelList(); }
    public override string GetUICaption() { return m_Process.ICustomUpdateProcess_UiGetCaption(); }

    public int GetProgress100()
    {
      return m_Process.ICustomUpdateProcess_GetProgress100();
    }

    public void ICustomByProviderTask_OnFinish()
    {
      m_evFinish.Set();
    }

    public override bool TryOfflineUpdate(List<Task> newTasks, ref string ErrorOrNull)
    {
      if (!m_Process.ICustomUpdateProcess_Start())
        return false;
      m_evFinish.WaitOne();
      return !m_bAborted;
    }

    public override void Abort()
    {
      base.Abort();
      m_Process.ICustomUpdateProcess_Abort();
      m_evFinish.Set();
    }
  }
}
