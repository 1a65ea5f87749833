using System;
using System.Collections.Generic;
using System.IO;
using NoPCL;

namespace ExchangeHub
{
  /// <summary>
  /// Updates a set of shared data files (for DVB: the transponder lists in the "Transponders"
  /// folder) from a zip whose url the providers engine's ini names ([FilesIndex] DVB=...); no url
  /// set means no update. Listeners hear of it through TaskReportManager.OnAfterUpdateFilesEvent.
  /// </summary>
  public class FilesIndexTask : Task
  {
    public enum EID
    {
      DVB = 0
    }

    private readonly EID m_ID;

    public FilesIndexTask(EForceMode force, out bool hasError, DateTime lastUpdate, EID id) : base(GetUrl(id))
    {
      m_Force = force;
      m_ID = id;
      m_bIsServiceTask = true;
      hasError = !Tools.MyUrl.IsUrlStrict(m_Url);
    }

    private static string GetUrl(EID id)
    {
      return PEMain.st != null ? PEMain.st.peConfig.ReadString("FilesIndex", id.ToString(), "") : "";
    }

    private static PclFolder GetFolder(EID id)
    {
      return Tools.MyFolders.GetDataPath().OpenOrCreateFolder("Transponders");
    }

    protected override EResult OnDownloaded(PclFile file, List<Task> newTasks, ref string error)
    {
      using (Stream s = file.OpenExistsStreamForRead())
        error = Tools.MyFileFunctions.ZipStreamToFolder(GetFolder(m_ID).GetPath(), s);
      if (error != null)
        return EResult.Error;
      PEMain.st?.peConfig.WriteString("FilesIndex", m_ID + "_Time", DateTime.UtcNow.Ticks.ToString());
      TaskReportManager._m.DoAfterUpdateFiles();
      return EResult.Success;
    }
  }
}
