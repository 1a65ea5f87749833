using System;
using System.Collections.Generic;
using System.IO;
using BaseTypes;
using NoPCL;

namespace ExchangeHub
{
  /// <summary>
  /// Downloads channel and VOD pictures into the logo cache folder (one sub-folder a kind) through
  /// the TaskManager and tells the views when a picture has arrived.
  /// </summary>
  public class LogosDownloader
  {
    public enum EType
    {
      ChLogo = 0,
      YouTube,
      VodSmall,
      VodLarge
    }

    public class VodLogoUpdateParams
    {
      public object Tag;
      public PclFile File;
      public bool bError;
    }

    public delegate void ChLogoUpdateEventHandler(ChannelID id, object tag, string fnameOrNull);
    public delegate void VodLogoUpdateEventHandler(VodLogoUpdateParams p);

    public static event ChLogoUpdateEventHandler OnUpdateChLogoEvent;
    public static event VodLogoUpdateEventHandler OnUpdateVodSmallEvent;
    public static event VodLogoUpdateEventHandler OnUpdateVodLargeEvent;

    public static LogosDownloader _m = new LogosDownloader();
    /// <summary>
    /// The cache folder; ProvidersEngineInterface.Init sets it, else it is "Logos" in the data folder.
    /// </summary>
    public static string g_RootPath;

    private readonly HashSet<string> m_Pending = new HashSet<string>();
    /// <summary>
    /// Pictures whose download failed in this session: a view that redraws on the failure event
    /// asks for them again, and they are not fetched again.
    /// </summary>
    private readonly HashSet<string> m_Failed = new HashSet<string>();

    /// <summary>
    /// True while pictures are being downloaded.
    /// </summary>
    public bool IsProcessIndicator
    {
      get { lock (m_Pending) return m_Pending.Count > 0; }
    }

    private class LogoTask : Task
    {
      private readonly EType m_Type;
      private readonly PclFile m_File;
      private readonly ChannelID m_ID;
      private readonly object m_Tag;

      public LogoTask(EType type, string url, PclFile file, ChannelID id, object tag) : base(url)
      {
        m_Type = type;
        m_File = file;
        m_ID = id;
        m_Tag = tag;
        m_bIsServiceTask = true;
      }

      public override ESortIndex GetSortIndex() { return ESortIndex.Logos; }
      protected override PclFile GetDownloadFile() { return m_File; }

      public override void OnFinish(EResult result, List<Task> newTasks)
      {
        bool ok = result == EResult.Success && m_File.IsExists();
        lock (_m.m_Pending)
        {
          _m.m_Pending.Remove(m_File.GetLongFileName());
          if (!ok)
            _m.m_Failed.Add(m_File.GetLongFileName());
        }
        if (!ok)
          try { m_File.DeleteFile(); } catch { }
        VodLogoUpdateParams p = new VodLogoUpdateParams { Tag = m_Tag, File = m_File, bError = !ok };
        switch (m_Type)
        {
          case EType.VodSmall: OnUpdateVodSmallEvent?.Invoke(p); break;
          case EType.VodLarge: OnUpdateVodLargeEvent?.Invoke(p); break;
          default: OnUpdateChLogoEvent?.Invoke(m_ID, m_Tag, ok ? m_File.GetLongFileName() : null); break;
        }
        base.OnFinish(result, newTasks);
      }
    }

    public static PclFolder GetRootFolder()
    {
      if (string.IsNullOrEmpty(g_RootPath))
        return Tools.MyFolders.GetDataPath().OpenOrCreateFolder("Logos");
      PclFolder f = API.Owner.Folder_FromPath(g_RootPath);
      if (!f.DirectoryExists())
        f.CreateDirectory();
      return f;
    }

    /// <summary>
    /// The cache file of a picture url.
    /// </summary>
    public static PclFile GetLocalFileNameForHttp(EType type, string url)
    {
      PclFolder f = GetRootFolder().OpenOrCreateFolder(type.ToString());
      string u = url ?? "";
      int i = u.IndexOf("://");
      return f.OpenFileInfo(Tools.Url2LocalFileName.MakeNameForUrl("http://" + (i >= 0 ? u.Substring(i + 3) : u)));
    }

    /// <summary>
    /// isOld: missing or older than ttl, so it should be downloaded (again).
    /// </summary>
    public static void TryTakeLocalName(PclFile file, TimeSpan ttl, out bool isOld, out bool exists)
    {
      exists = file != null && file.IsExists();
      isOld = !exists || DateTime.Now - file.GetWriteDateTime() > ttl;
    }

    public void AddTask(EType type, string url, PclFile file, ChannelID id, object tag = null, VOD.VodSources.VodChListFolder vod = null)
    {
      if (string.IsNullOrEmpty(url) || file == null)
        return;
      lock (m_Pending)
        if (m_Failed.Contains(file.GetLongFileName()) || !m_Pending.Add(file.GetLongFileName()))
          return;
      if (!TaskManager._m.AddTasks(new List<Task> { new LogoTask(type, url, file, id, tag ?? vod) }))
        lock (m_Pending)
          m_Pending.Remove(file.GetLongFileName());
    }

    public static void ClearLogosOnDisk()
    {
      try
      {
        string path = GetRootFolder().GetPath();
        foreach (string d in Directory.GetDirectories(path))
          Directory.Delete(d, true);
        foreach (string f in Directory.GetFiles(path))
          File.Delete(f);
      }
      catch (Exception e)
      {
        TaskManager._m.m_Log.WriteLine("ClearLogosOnDisk " + e.Message);
      }
    }
  }
}
