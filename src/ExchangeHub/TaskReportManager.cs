using System;
using System.Collections.Generic;
using ExchangeHub.AppUpdate;

namespace ExchangeHub
{
  /// <summary>
  /// Collects the reports of the background tasks and tells the interface when an update round
  /// starts, fails or finishes.
  /// </summary>
  public class TaskReportManager
  {
    public static TaskReportManager _m = new TaskReportManager();

    public delegate void ErrorEventHandler(string text);
    public delegate void FinishEventHandler();
    public delegate void AfterUpdateFilesEventHandler();

    public event ErrorEventHandler OnErrorEvent;
    /// <summary>
    /// Raised when the queue of the TaskManager has become empty.
    /// </summary>
    public event FinishEventHandler OnFinishEvent;
    /// <summary>
    /// Raised after the shared data files (FilesIndexTask) have been updated.
    /// </summary>
    public event AfterUpdateFilesEventHandler OnAfterUpdateFilesEvent;

    private readonly List<TaskReport> m_Items = new List<TaskReport>();

    public bool IsAnyReports
    {
      get { lock (m_Items) return m_Items.Count > 0; }
    }

    /// <summary>
    /// A new update round: the old reports go.
    /// </summary>
    public void OnStart()
    {
      lock (m_Items)
        m_Items.Clear();
    }

    /// <summary>
    /// The reports of one type, oldest first.
    /// </summary>
    public List<TaskReport> GetReports(TaskReport.EType type)
    {
      lock (m_Items)
        return m_Items.FindAll(r => r.Type == type);
    }

    public void AddItem(TaskReport.EType type, string caption, string text, object tag, object tag2)
    {
      lock (m_Items)
        m_Items.Add(new TaskReport { Type = type, Caption = caption, Text = text, Tag = tag, Tag2 = tag2 });
      TaskManager._m.m_Log.WriteLine("Report " + type + ": " + caption + " " + text);
      if (type == TaskReport.EType.Error)
        OnErrorEvent?.Invoke(string.IsNullOrEmpty(caption) ? text : caption + ": " + text);
    }

    /// <summary>
    /// Reports an import that added or removed channels.
    /// </summary>
    public void AddImportChannelsReportIfNeed(string caption, ChList.ImportChannelsParams data)
    {
      if (data != null && (data.NewChannelsCounter != 0 || data.RemovedChannelsCounter != 0))
        AddItem(TaskReport.EType.Result, caption, string.Format("+{0} -{1}", data.NewChannelsCounter, data.RemovedChannelsCounter), data, null);
    }

    /// <summary>
    /// The answer of a version check: a newer version is kept by the notificator.
    /// </summary>
    public void OnReceiveNewVersionData(VersionParams vp)
    {
      if (vp != null && !string.IsNullOrEmpty(vp.LastVersionOnSite))
        TaskManager._m.NewVersionNotificator.AfterReceiveNewVersionData(vp);
    }

    internal void DoFinish()
    {
      try { OnFinishEvent?.Invoke(); }
      catch (Exception e) { TaskManager._m.m_Log.WriteLine("OnFinishEvent crash " + e); }
    }

    internal void DoAfterUpdateFiles()
    {
      try { OnAfterUpdateFilesEvent?.Invoke(); }
      catch (Exception e) { TaskManager._m.m_Log.WriteLine("OnAfterUpdateFilesEvent crash " + e); }
    }

    internal void DoError(Task t, string error)
    {
      AddItem(TaskReport.EType.Error, t.GetUICaption(), error ?? "", t, null);
    }
  }
}
