using System.Collections.Generic;
using System.IO;
using NoPCL;

namespace ExchangeHub
{
  /// <summary>
  /// Downloads whole media files (clips, VOD files, sub-channel streams) into a folder through the
  /// TaskManager.
  /// </summary>
  public class ClipsDownloadManager
  {
    public static ClipsDownloadManager _m = new ClipsDownloadManager();

    private class ClipTask : Task
    {
      private readonly PclFile m_File;
      private readonly string m_Key;

      public ClipTask(string url, PclFile file, string caption, string key) : base(url)
      {
        m_File = file;
        m_Key = key;
        m_Caption = caption;
        m_Force = EForceMode.ShowError;
      }

      protected override PclFile GetDownloadFile() { return m_File; }

      private string m_Error;

      internal override EResult Run(List<Task> newTasks, ref string error)
      {
        EResult r = base.Run(newTasks, ref error);
        m_Error = error;
        return r;
      }

      /// <summary>
      /// A failed download is told to the user (its file goes); a finished one is reported.
      /// </summary>
      public override void OnFinish(EResult result, List<Task> newTasks)
      {
        lock (_m.m_InProcess)
          _m.m_InProcess.Remove(m_Key);
        if (result != EResult.Success)
        {
          try { m_File.DeleteFile(); } catch { }
          if (result == EResult.Error)
            TALSALIA.PlatformDepended.Dialogs?.ErrorMessageBox(GetUICaption() + "\n" + m_Url + (string.IsNullOrEmpty(m_Error) ? "" : "\n" + m_Error));
        }
        else
          TaskReportManager._m.AddItem(TaskReport.EType.Result, GetUICaption(), m_File.GetLongFileName(), m_File, null);
        base.OnFinish(result, newTasks);
      }
    }

    private readonly HashSet<string> m_InProcess = new HashSet<string>();

    private static string Key(BaseTypes.Channel0 ch, string url)
    {
      return string.IsNullOrEmpty(url) ? (ch as BaseTypes.Channel)?.m_Url : url;
    }

    public bool IsClipAleadyInProcess(BaseTypes.Channel0 ch, string url)
    {
      lock (m_InProcess)
        return ch != null && m_InProcess.Contains(Key(ch, url));
    }

    /// <summary>
    /// Queues the download of url (the channel's url when empty) into a new file of the folder,
    /// named after the channel; false when it cannot start.
    /// </summary>
    public bool DownloadClip(BaseTypes.Channel0 ch, string url, string ext, PclFolder folder)
    {
      if (ch == null || folder == null || folder.IsEmpty())
        return false;
      string key = Key(ch, url);
      if (!Tools.MyUrl.IsUrlStrict(key))
        return false;
      lock (m_InProcess)
        if (!m_InProcess.Add(key))
          return false;
      string name = ch.m_Caption;
      foreach (char c in Path.GetInvalidFileNameChars())
        name = name.Replace(c, '_');
      if (string.IsNullOrEmpty(ext))
        ext = ".mp4";
      else if (ext[0] != '.')
        ext = "." + ext;
      string fname = Tools.MyFileFunctions.GenUniqFileName(Path.Combine(folder.GetPath(), (string.IsNullOrEmpty(name) ? "clip" : name) + ext));
      TaskManager._m.AddTasks(new List<Task> { new ClipTask(key, API.Owner.File_FromUri(fname), ch.m_Caption, key) });
      TALSALIA.PlatformDepended.Dialogs?.OnClipDownload(key);
      return true;
    }

    /// <summary>
    /// Downloads an additional stream of the channel into the record folder.
    /// </summary>
    public static void DownloadSubChannelClip(BaseTypes.Channel0 ch, BaseEngine.AdditionStreamUrl url)
    {
      _m.DownloadClip(ch, url.m_Url, url.m_RecordExt, API.Owner.Folder_FromPath(TALSALIA.Engines.Settings.EnginesSettings.Record.RecordPath));
    }

    /// <summary>
    /// A record of a channel whose url is a whole file becomes a download of that file into the
    /// record folder; true when that happened.
    /// </summary>
    public static bool TryRecordOverClipDownload(BaseEngine.Graph graph, BaseTypes.Channel0 ch, out bool cancel)
    {
      cancel = false;
      string url = ch == null ? null : Key(ch, null);
      if (ch == null || !Tools.MyUrl.ForecastIsUrlGoodForDownload(url))
        return false;
      string ext = Path.GetExtension(new System.Uri(url).AbsolutePath);
      return _m.DownloadClip(ch, url, ext, API.Owner.Folder_FromPath(TALSALIA.Engines.Settings.EnginesSettings.Record.RecordPath));
    }
  }
}
