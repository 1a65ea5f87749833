using System;
using System.Collections.Generic;
using System.Threading;
using NoPCL;
using Tools;

namespace ExchangeHub
{
  /// <summary>
  /// One background job of the TaskManager. A task with a network url is downloaded first and the
  /// file handed to OnDownloaded; a task without one does its work in TryOfflineUpdate. Tasks made
  /// while running go into newTasks and are queued after it.
  /// </summary>
  public class Task
  {
    [Flags]
    public enum EForceMode
    {
      None = 0,
      ShowError = 1,
      ShowNoResult = 2,
      UpdateIfSame = 4,
      ShowDialog = 8
    }

    public enum EResult
    {
      Success = 0,
      Error,
      SameFile,
      Canceled
    }

    /// <summary>
    /// Order of the queue: lower values run first.
    /// </summary>
    public enum ESortIndex
    {
      AppUpdate = 0,
      ChannelList,
      Guide,
      PerChannelGuide,
      Logos,
      Service
    }

    public delegate void FinishEventHandler();
    /// <summary>
    /// Raised on the task thread after the task has finished, whatever the result.
    /// </summary>
    public event FinishEventHandler OnFinishEvent;

    public string m_Url;
    public string m_Caption = "";
    public bool m_bIsServiceTask;
    /// <summary>
    /// Two queued tasks with the same id are one job; the second is dropped.
    /// </summary>
    public string m_UniqClassID;
    public string m_UserAgent;
    public Dictionary<string, string> m_CustomHeaders;
    protected EForceMode m_Force;
    protected volatile bool m_bAborted;
    private MyWebClient m_Client;

    public Task(string url)
    {
      m_Url = url ?? "";
      m_UniqClassID = GetType().FullName + "|" + m_Url;
    }

    public virtual ESortIndex GetSortIndex() { return ESortIndex.Service; }
    internal virtual Providers.Provider GetProviderForGuide() { return null; }
    internal virtual bool IsGuide() { return false; }
    internal virtual bool IsBeforeChannelList() { return false; }
    public virtual EForceMode GetForceMode() { return m_Force; }
    public virtual string GetUICaption() { return m_Caption; }

    public virtual bool IsDownloading()
    {
      return MyUrl.IsUrlStrict(m_Url);
    }

    /// <summary>
    /// Where a download goes; by default a temporary file that is deleted after OnDownloaded.
    /// </summary>
    protected virtual PclFile GetDownloadFile()
    {
      return null;
    }

    /// <summary>
    /// Work of a task without download.
    /// </summary>
    public virtual bool TryOfflineUpdate(List<Task> newTasks, ref string ErrorOrNull)
    {
      return true;
    }

    /// <summary>
    /// Handles the downloaded file; the default does nothing with it.
    /// </summary>
    protected virtual EResult OnDownloaded(PclFile file, List<Task> newTasks, ref string error)
    {
      return EResult.Success;
    }

    /// <summary>
    /// Runs the task on the TaskManager thread.
    /// </summary>
    internal virtual EResult Run(List<Task> newTasks, ref string error)
    {
      if (!IsDownloading())
        return TryOfflineUpdate(newTasks, ref error) ? EResult.Success : EResult.Error;

      PclFile target = GetDownloadFile();
      bool temp = target == null;
      if (temp)
        target = API.Owner.File_GetTempFile();
      try
      {
        if (!Download(target, ref error))
          return m_bAborted ? EResult.Canceled : EResult.Error;
        if (m_bAborted)
          return EResult.Canceled;
        TaskManager._m.m_StateInfoStore.AfterDownload(this);
        return OnDownloaded(target, newTasks, ref error);
      }
      finally
      {
        if (temp)
          try { target.DeleteFile(); } catch { }
      }
    }

    /// <summary>
    /// Downloads m_Url into file through the platform web client, with this task's user agent
    /// and headers, reporting progress to the state of the TaskManager.
    /// </summary>
    protected bool Download(PclFile file, ref string error)
    {
      Exception err = null;
      bool canceled = false;
      using (ManualResetEvent done = new ManualResetEvent(false))
      {
        MyWebClient wc = API.Owner.WebClient_Create();
        m_Client = wc;
        try
        {
          wc.AddDownloadProgressChangedProc(TaskManager._m.m_StateInfoStore.UploadProgressChangedProc);
          wc.AddDownloadFileCompletedProc((e, c, t) => { err = e; canceled = c; done.Set(); });
          var ext = new MyWebClientExtParams { UserAgentOrEmpty = m_UserAgent ?? "", CustomHeadersOrEmpty = m_CustomHeaders };
          wc.DownloadFileAsync(new Uri(m_Url), file, this, ext);
          while (!done.WaitOne(500))
            if (m_bAborted)
            {
              wc.CancelAsync();
              done.WaitOne(5000);
              break;
            }
        }
        catch (Exception e)
        {
          err = e;
        }
        finally
        {
          m_Client = null;
          API.Owner.WebClient_Destroy(wc);
        }
      }
      if (err != null || canceled || m_bAborted)
      {
        error = err != null ? err.Message : error;
        TaskManager._m.m_Log.WriteLine("Download error " + MyUrl.GetUrlWithoutLoginAndPassword(m_Url) + " " + (err == null ? "canceled" : err.ToString()));
        return false;
      }
      return true;
    }

    /// <summary>
    /// Called once after Run; reports an error when the force mode asks for it and raises
    /// OnFinishEvent.
    /// </summary>
    public virtual void OnFinish(EResult result, List<Task> newTasks)
    {
      try
      {
        OnFinishEvent?.Invoke();
      }
      catch (Exception e)
      {
        TaskManager._m.m_Log.WriteLine("OnFinishEvent crash " + e);
      }
    }

    public virtual void Abort()
    {
      m_bAborted = true;
      try
      {
        m_Client?.CancelAsync();
      }
      catch
      {
      }
    }
  }
}
