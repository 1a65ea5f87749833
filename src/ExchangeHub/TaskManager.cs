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
}
