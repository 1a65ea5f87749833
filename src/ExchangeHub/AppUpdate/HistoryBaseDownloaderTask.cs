using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using NoPCL;

namespace ExchangeHub
{
  /// <summary>
  /// Downloads the version history file and reads the newest version from it. The default
  /// reading takes the first line with a version number (such as 1.2.34) as the newest version,
  /// the next line that is a url as its installer, and the other lines up to an empty one as its
  /// comments.
  /// </summary>
  public class HistoryBaseDownloaderTask : Task
  {
    public delegate void NewVersionEventHandler(AppUpdate.VersionParams vp);

    protected NewVersionEventHandler m_Ev;

    public HistoryBaseDownloaderTask(EForceMode mode, string url, NewVersionEventHandler ev) : base(url)
    {
      m_Force = mode;
      m_Ev = ev;
      m_bIsServiceTask = true;
    }

    public override ESortIndex GetSortIndex() { return ESortIndex.AppUpdate; }

    protected override EResult OnDownloaded(PclFile file, List<Task> newTasks, ref string error)
    {
      ParseHistoryText(file.ReadAllLines());
      return EResult.Success;
    }

    public override void OnFinish(EResult result, List<Task> newTasks)
    {
      if (result != EResult.Success && GetType() == typeof(HistoryBaseDownloaderTask))
        ParseHistoryText(null);
      base.OnFinish(result, newTasks);
    }

    protected virtual void ParseHistoryText(string[] text)
    {
      AppUpdate.VersionParams vp = new AppUpdate.VersionParams();
      if (text != null)
      {
        bool inVersion = false;
        foreach (string l0 in text)
        {
          string l = l0.Trim();
          if (!inVersion)
          {
            Match m = Regex.Match(l, @"\d+(\.\d+)+");
            if (m.Success)
            {
              vp.LastVersionOnSite = m.Value;
              inVersion = true;
            }
          }
          else if (l.Length == 0)
            break;
          else if (Tools.MyUrl.IsUrlStrict(l) && string.IsNullOrEmpty(vp.InstallerUrl))
            vp.InstallerUrl = l;
          else
            vp.Comments.Add(l);
        }
      }
      // A check the user asked for (ShowNoResult) tells also that there is nothing newer.
      if (text != null && (m_Force & EForceMode.ShowNoResult) != 0 && !(new AppUpdate.VersionInfo(vp.LastVersionOnSite) > TaskManager._m.NewVersionNotificator.GetLastNotInterestingVersion(true)))
        TaskReportManager._m.AddItem(TaskReport.EType.Result, "", TALSALIA.Loc.g.GetString("Update_NoNewVerion"), null, null);
      m_Ev?.Invoke(vp);
    }
  }
}
