using System.Collections.Generic;
using NoPCL;

namespace ExchangeHub
{
  /// <summary>
  /// Downloads a guide file (XMLTV, JTV, zipped or packed) and imports it into the EPG base under
  /// the alias of its source.
  /// </summary>
  public class GuideDownloaderTask : Task
  {
    private readonly XmlTvSource m_Source;
    private readonly Providers.Provider m_Provider;
    private readonly BaseTypes.EpgAliasFileID m_Alias;
    private readonly bool m_bUpdateIfSame;
    private readonly bool m_bReportResult;

    public GuideDownloaderTask(XmlTvSource source, Providers.Provider provider, EForceMode force, BaseTypes.EpgAliasFileID alias, bool updateIfSame, string key, bool reportResult) : base(source.Url)
    {
      m_Source = source;
      m_Provider = provider;
      m_Force = force;
      m_Alias = alias;
      m_bUpdateIfSame = updateIfSame;
      m_bReportResult = reportResult;
      m_UniqClassID += "|" + key;
      m_Caption = provider != null ? provider.GetCaption() : alias.ID;
    }

    public override ESortIndex GetSortIndex() { return ESortIndex.Guide; }
    internal override Providers.Provider GetProviderForGuide() { return m_Provider; }
    internal override bool IsGuide() { return true; }

    /// <summary>
    /// A guide on this machine (a path or file:// url) is read in place, as a local channel list is.
    /// </summary>
    public override bool TryOfflineUpdate(List<Task> newTasks, ref string error)
    {
      return OnDownloaded(API.Owner.File_FromUri(m_Url), newTasks, ref error) == EResult.Success;
    }

    protected override EResult OnDownloaded(PclFile file, List<Task> newTasks, ref string error)
    {
      EPG.Data.EpgImportParams prm = new EPG.Data.EpgImportParams { m_Alias = m_Alias, _ProviderOrNull = m_Provider, m_Url = m_Url };
      EPG.Data.EpgImportResult res = EPG.Data.Import.ReadEpgFile(file, null, m_Url, TaskManager._m.m_StateInfoStore, ref error, prm);
      if (res == null)
        return EResult.Error;
      if (m_bAborted)
        return EResult.Canceled;
      EPG.EpgInstance.PreImportAndInportItems(res, m_Alias.ID, m_Alias, m_Provider, false);
      TaskManager._m.m_Log.WriteLine(string.Format("Guide {0}: {1} channels", m_Alias.ID, res.Count));
      if (m_bReportResult)
        TaskReportManager._m.AddItem(TaskReport.EType.Result, GetUICaption(), res.Count.ToString(), m_Source, null);
      return EResult.Success;
    }
  }
}
