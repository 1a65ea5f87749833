using System;
using System.Collections.Generic;
using System.Threading;
using Tools;
using TALSALIA;

namespace ExchangeHub
{
  /// <summary>
  /// Snapshot of job state; GetStateInfo returns this same instance, not a copy, so readers see
  /// later writes.
  /// </summary>
  public class StateInfo
  {
    public DateTime TimeOfLastFinishOrMax = DateTime.MinValue;
    public bool bFileMetaDataCounter = false;
    public bool bAnyProcessesPresent
    {
      get
      {
        // MaxValue marks a main task in progress, MinValue idle; any other value is the UTC time
        // the last main task finished.
        return TimeOfLastFinishOrMax == DateTime.MaxValue ||
          bFileMetaDataCounter;
        // если стоит MaximumDateTimeValue, значит идет процесс, если MinimumDateTimeValue - простаивает
      }
    }
    public void OnFileMetaDataProcess(bool begin)
    {
    }
    public bool bDownloading = false;
    public int Progress100 = 0;
    public int TasksCount = 0;
    public string SafeCurrentUrl;
    public string CurrentCaption;
    public long Size = 0;
    public long DownloadedSize = 0;
    public DateTime m_UtcStartTime = DateTime.MinValue;
    public List<string> m_Stack = new List<string>();
  }

  class StateInfoStore : EPG.Data.IProgressDisplay
  {
    StateInfo m_StateInfo = new StateInfo();
    /// <summary>
    /// Used as a lock: starts signalled, WaitOne takes it and Set releases it, so every path that
    /// takes it must call Set.
    /// </summary>
    AutoResetEvent m_evStateLock = new AutoResetEvent(true);

    Task m_Task = null;

    internal void OnNewTask(
      List<string> stack,
      Task t
      )
    {
      if (m_evStateLock.WaitOne())
      {
        m_StateInfo.TasksCount = stack.Count;
        m_StateInfo.Progress100 = 0;
        m_StateInfo.Size = 0;
        m_StateInfo.DownloadedSize = 0;

        m_Task = t;


        // Service tasks never move the timestamp, so they alone do not count as running work.
        if (t != null && !t.m_bIsServiceTask)
        {
          // сколько бы задач и подзадач (как добавленных в стэк так и нет - например, добавленные CustumByRpovider закрытыми и
          // выполняющиеся позже) не оказалось бы, это основная задача - значит стадия выполнения - а не подготовка к выполнению
          // время последней задачи - выставляем в максимум
          m_StateInfo.TimeOfLastFinishOrMax = DateTime.MaxValue;
        }

        m_StateInfo.CurrentCaption = t != null? t.GetUICaption() : "";
        m_StateInfo.bDownloading = t != null ? t.IsDownloading() : false;
        // Credentials are stripped before the address is stored, since the snapshot is shown in
        // the interface.
        m_StateInfo.SafeCurrentUrl =
          t != null && m_StateInfo.CurrentCaption != "" ? MyUrl.GetUrlWithoutLoginAndPassword(t.m_Url) : "";
        m_StateInfo.m_UtcStartTime = DateTime.UtcNow;
        // The list is kept by reference, so later changes by the caller appear in the snapshot.
        m_StateInfo.m_Stack = stack;

        m_evStateLock.Set();
      }
    }

    internal void UpdateTaskCount(int count)
    {
      m_StateInfo.TasksCount = count;
    }

    internal void Clear()
    {
      if (m_evStateLock.WaitOne())
      {
        m_StateInfo.Progress100 = 0;
        m_StateInfo.CurrentCaption = "";
        m_StateInfo.SafeCurrentUrl = "";
        m_StateInfo.TasksCount = 0;
        m_Task = null;

        m_evStateLock.Set();
      }
    }

    internal void AfterDownload(Task task)
    {
      if (m_evStateLock.WaitOne())
      {
        m_StateInfo.Progress100 = 0;
        m_StateInfo.CurrentCaption = task.GetUICaption() + " - " + Loc.g.GetString("EPG_Import_Importing_file");

        m_evStateLock.Set();
      }
    }

    internal void AfterOnFinish(int tasksInStack, bool isServiceTask)
    {
      if (m_evStateLock.WaitOne())
      {
        if (!isServiceTask)
        {
          // While tasks remain queued the state stays at MaxValue; only an empty queue records the
          // finish time.
          m_StateInfo.TimeOfLastFinishOrMax =
            tasksInStack > 0 ? DateTime.MaxValue : DateTime.UtcNow;
        }

        m_evStateLock.Set();
      }
    }

    internal void UploadProgressChangedProc(int progressPercentage, object userState,
      long TotalBytesToReceive, long ReceivedBytes)
    {
      if (m_evStateLock.WaitOne())
      {
        // A negative total means the size is unknown and is stored as 0.
        m_StateInfo.Size = TotalBytesToReceive >= 0 ? TotalBytesToReceive : 0;
        m_StateInfo.DownloadedSize = ReceivedBytes;
        // Clamped so the status never shows more than 100%.
        m_StateInfo.Progress100 = Math.Min(100, progressPercentage);

        m_evStateLock.Set();
      }
    }

    public DateTime TimeOfLastFinishOrMax
    {
      get
      {
        return m_StateInfo.TimeOfLastFinishOrMax;
      }
    }

    public bool bAnyProcessesPresent
    {
      get
      {
        return m_StateInfo.bAnyProcessesPresent;
      }
    }

    public void OnFileMetaDataProcess(bool begin)
    {
      m_StateInfo.bFileMetaDataCounter = begin;
    }

    public void ResetTimeOfLastFinish()
    {
      if (m_evStateLock.WaitOne())
      {
        m_StateInfo.TimeOfLastFinishOrMax = DateTime.MinValue;
        m_evStateLock.Set();
      }
    }

    public StateInfo GetStateInfo()
    {
      if (m_evStateLock.WaitOne())
      {
        // This task type reports its own progress, which replaces whatever the download events
        // stored.
        if (m_Task is CustomByProviderTask)
        {
          m_StateInfo.Progress100 = (m_Task as CustomByProviderTask).GetProgress100();
        }

        StateInfo info = m_StateInfo;

        m_evStateLock.Set();

        return info;
      }

      return m_StateInfo;
    }

    public string GetStateText()
    {
      StateInfo info = GetStateInfo();

      if (info == null)
        return null;

      // An empty queue yields no status text rather than a "[1/0]" line.
      if (info.TasksCount == 0)
        return null;

      // For example caption "Guide", 3 tasks and 40 gives "Guide\n[1/3] 40%".
      return string.Format("{0}\n[1/{1}] {2}%", info.CurrentCaption, info.TasksCount, info.Progress100);
    }



    #region IProgressDisplay
    int
      IProgressDisplay_Max = 100,
      IProgressDisplay_Count;

    public void IProgressDisplay_Init(int max)
    {
      IProgressDisplay_Max = max;
      IProgressDisplay_Count = 0;
    }

    public void IProgressDisplay_Inc()
    {
      IProgressDisplay_Count++;
      // Counting past the maximum would push the percentage over 100.
      if (IProgressDisplay_Count > IProgressDisplay_Max)
      {
        IProgressDisplay_Count = IProgressDisplay_Max;
      }

      if (m_evStateLock.WaitOne())
      {
        // For example Max 8 and Count 3 gives 300 / 8 = 37 with integer division.
        m_StateInfo.Progress100 = (IProgressDisplay_Count * 100) / IProgressDisplay_Max;
        m_evStateLock.Set();
      }
    }
    #endregion
  }


  public class TaskManagerStartParams
  {
    public bool IsForceStartUpdateAll = false;
    public bool IsNeedUpdateEpgOnSecondStep = true;
  }

  /// <summary>
  /// Settings of the background updates, kept in the providers engine's ini file.
  /// </summary>
  public class TaskManagerSettings
  {
    public bool bUpdateGuideAndFilesOverWifi
    {
      get { return NoPCL.PEMain.st != null && NoPCL.PEMain.st.peConfig.ReadBool("TaskManager", "UpdateOverWifi", false); }
      set { NoPCL.PEMain.st?.peConfig.WriteBool("TaskManager", "UpdateOverWifi", value); }
    }
  }

  /// <summary>
  /// Runs the background tasks (channel lists, guides, logos, data files, update checks) one after
  /// another on its own background thread, ordered by Task.GetSortIndex, and every CheckPeriod asks the
  /// providers for the updates that are due.
  /// </summary>
  public class TaskManager
  {
    public static TaskManager _m = new TaskManager();
    /// <summary>
    /// User agent and headers for every download that sets none itself.
    /// </summary>
    public static string g_CustomUserAgent;
    public static Dictionary<string, string> g_CustomHeaders;
    public static TimeSpan CheckPeriod = TimeSpan.FromMinutes(30);

    public Log m_Log = new Log(null, "", false);
    internal StateInfoStore m_StateInfoStore = new StateInfoStore();
    public TaskManagerSettings Settings = new TaskManagerSettings();
    public AppUpdate.NewVersionNotificator NewVersionNotificator = new AppUpdate.NewVersionNotificator();

    private readonly List<Task> m_Queue = new List<Task>();
    private Task m_Current;
    private bool m_bStarted;
    private bool m_bPaused;
    private NoPCL.Timer m_Timer;
    private DateTime m_LastVersionCheck = DateTime.MinValue;

    public bool bAnyProcessesPresent => m_StateInfoStore.bAnyProcessesPresent;
    public DateTime statusTimeOfLastFinishOrMax => m_StateInfoStore.TimeOfLastFinishOrMax;

    public string GetStateText()
    {
      return m_StateInfoStore.GetStateText();
    }

    /// <summary>
    /// Starts the worker thread and the periodic check, and queues the first round of updates.
    /// </summary>
    public void Start(TaskManagerStartParams p)
    {
      if (m_bStarted)
        return;
      NoPCL.PclFolder logs = NoPCL.PEMain.st != null ? NoPCL.PEMain.st.InitParameters.LogsPath : MyFolders.GetLogsPath();
      m_Log = new Log(logs, "UI_Tasks.txt", Log.bEnabledLogs);
      m_bStarted = true;
      // A background thread, so that a waiting worker never keeps the process alive at exit.
      new Thread(WorkerProc) { Name = "TaskManager", IsBackground = true, Priority = ThreadPriority.BelowNormal }.Start();

      List<Task> tasks = new List<Task>();
      if (p != null && p.IsForceStartUpdateAll)
        CheckAll(Task.EForceMode.UpdateIfSame, tasks, UpdateProviderRequestParams.EIntervalMode.Manual);
      else
        CheckAll(Task.EForceMode.None, tasks, UpdateProviderRequestParams.EIntervalMode.Auto);
      AddTasks(tasks);
      m_Timer = NoPCL.API.Owner.Timer_Create((int)CheckPeriod.TotalMilliseconds, OnTimer);
    }

    private void OnTimer()
    {
      if (m_bPaused)
        return;
      List<Task> tasks = new List<Task>();
      CheckAll(Task.EForceMode.None, tasks, UpdateProviderRequestParams.EIntervalMode.Auto);
      AddTasks(tasks);
    }

    /// <summary>
    /// Collects the update tasks of all providers (those that are due, unless the interval mode is
    /// Manual) and the check for a new application version.
    /// </summary>
    public void CheckAll(Task.EForceMode mode, List<Task> tasks, UpdateProviderRequestParams.EIntervalMode intervalMode)
    {
      foreach (Providers.Provider p in Providers.ProvidersManager._m.GetProviders())
      {
        try
        {
          UpdateProviderRequestParams up = new UpdateProviderRequestParams(tasks, mode);
          up.IntervalMode = intervalMode;
          up.bNeedChannelList = true;
          up.bNeedEpg = true;
          p.GetTaskListForProviderUpdate(up);
        }
        catch (Exception e)
        {
          m_Log.WriteLine("CheckAll " + p.GetCaption() + " crash " + e);
        }
      }
      // The site is asked for a new version at most once a day, unless the user asks.
      if (NewVersionNotificator.IsEnabled && (intervalMode == UpdateProviderRequestParams.EIntervalMode.Manual || DateTime.UtcNow - m_LastVersionCheck > TimeSpan.FromDays(1)))
      {
        m_LastVersionCheck = DateTime.UtcNow;
        AppUpdate.VersionCheckerCreator._m.Create2(tasks, mode, null);
      }
    }

    /// <summary>
    /// The guide tasks of all providers.
    /// </summary>
    public void GetGlobalGuideLinks(UpdateProviderRequestParams up)
    {
      up.bNeedEpg = true;
      up.bNeedChannelList = false;
      foreach (Providers.Provider p in Providers.ProvidersManager._m.GetProviders())
        p.GetTaskListForProviderUpdate(up);
    }

    /// <summary>
    /// Queues the tasks; a task whose m_UniqClassID is queued or running already is dropped.
    /// False when nothing could be queued because the manager does not run.
    /// </summary>
    public bool AddTasks(List<Task> tasks)
    {
      if (!m_bStarted || tasks == null)
        return false;
      lock (m_Queue)
      {
        foreach (Task t in tasks)
        {
          if (t == null || (m_Current != null && m_Current.m_UniqClassID == t.m_UniqClassID) || m_Queue.Exists(q => q.m_UniqClassID == t.m_UniqClassID))
            continue;
          int i = m_Queue.Count;
          while (i > 0 && m_Queue[i - 1].GetSortIndex() > t.GetSortIndex())
            i--;
          m_Queue.Insert(i, t);
        }
        m_StateInfoStore.UpdateTaskCount(m_Queue.Count + (m_Current != null ? 1 : 0));
        Monitor.PulseAll(m_Queue);
      }
      return true;
    }

    public void Pause()
    {
      lock (m_Queue)
        m_bPaused = true;
    }

    public void Resume()
    {
      lock (m_Queue)
      {
        m_bPaused = false;
        Monitor.PulseAll(m_Queue);
      }
    }

    /// <summary>
    /// At exit: drops the queue and aborts the running task, but guide saving.
    /// </summary>
    public void StopAllExludeSave()
    {
      lock (m_Queue)
      {
        m_Queue.RemoveAll(t => !(t is AsyncEpgBaseSaving));
        m_bPaused = false;
        if (m_Current != null && !(m_Current is AsyncEpgBaseSaving))
          m_Current.Abort();
        Monitor.PulseAll(m_Queue);
      }
      if (m_Timer != null)
      {
        NoPCL.API.Owner.Timer_Destroy(m_Timer);
        m_Timer = null;
      }
    }

    private void WorkerProc()
    {
      while (true)
      {
        Task t;
        List<string> stack;
        lock (m_Queue)
        {
          while (m_bPaused || m_Queue.Count == 0)
            Monitor.Wait(m_Queue);
          t = m_Queue[0];
          m_Queue.RemoveAt(0);
          m_Current = t;
          stack = new List<string>();
          stack.Add(t.GetUICaption());
          foreach (Task q in m_Queue)
            stack.Add(q.GetUICaption());
        }
        m_StateInfoStore.OnNewTask(stack, t);
        List<Task> newTasks = new List<Task>();
        string error = null;
        Task.EResult r;
        try
        {
          r = t.Run(newTasks, ref error);
        }
        catch (Exception e)
        {
          r = Task.EResult.Error;
          error = e.Message;
          m_Log.WriteLine("Task " + t.GetUICaption() + " crash " + e);
        }
        m_Log.WriteLine("Task " + t.GetUICaption() + " " + r + (error == null ? "" : " " + error));
        if (r == Task.EResult.Error && (t.GetForceMode() & Task.EForceMode.ShowError) != 0)
          TaskReportManager._m.DoError(t, error);
        try
        {
          t.OnFinish(r, newTasks);
        }
        catch (Exception e)
        {
          m_Log.WriteLine("Task.OnFinish crash " + e);
        }
        int left, mainLeft;
        lock (m_Queue)
        {
          m_Current = null;
        }
        AddTasks(newTasks);
        // service tasks never end the running state, so only the main tasks left keep it
        lock (m_Queue)
        {
          left = m_Queue.Count;
          mainLeft = m_Queue.FindAll(q => !q.m_bIsServiceTask).Count;
        }
        m_StateInfoStore.AfterOnFinish(mainLeft, t.m_bIsServiceTask);
        if (left == 0)
        {
          m_StateInfoStore.Clear();
          TaskReportManager._m.DoFinish();
        }
      }
    }
  }
}
