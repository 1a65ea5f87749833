using System.Collections.Generic;
using NoPCL;
using Providers;

namespace ExchangeHub
{
  /// <summary>
  /// Downloads the channel list of an IAutoUpdateInterface provider into its local file and hands
  /// it to the provider; an unchanged file is skipped unless the force mode says UpdateIfSame. The
  /// provider's update interval decides whether the task is made at all.
  /// </summary>
  public class M3uDownloaderTask : Task
  {
    private readonly IAutoUpdateInterface m_Owner;

    public M3uDownloaderTask(IAutoUpdateInterface owner, EForceMode force, string url, bool manual) : base(url)
    {
      m_Owner = owner;
      m_Force = force;
      m_Caption = owner.IAutoUpdateInterface_GetCaption();
    }

    public override ESortIndex GetSortIndex() { return ESortIndex.ChannelList; }
    internal override bool IsBeforeChannelList() { return true; }

    internal override EResult Run(List<Task> newTasks, ref string error)
    {
      if (IsDownloading())
        return base.Run(newTasks, ref error);
      // A local list is read in place.
      PclFile local = API.Owner.File_FromUri(m_Url);
      return m_Owner.IAutoUpdateInterface_ApplyChannelListFile(local, newTasks, m_Force, false, ref error, this) ? EResult.Success : EResult.Error;
    }

    protected override EResult OnDownloaded(PclFile file, List<Task> newTasks, ref string error)
    {
      PclFile local = m_Owner.IAutoUpdateInterface_GetLocalFileName();
      bool same = false;
      if (local != null)
      {
        same = local.IsExists() && Tools.MyFileFunctions.CompareFiles(file, local);
        if (!same)
          file.CopyTo(local);
      }
      else
        local = file;
      if (same && (m_Force & EForceMode.UpdateIfSame) == 0)
      {
        m_Owner.IAutoUpdateInterface_OnSkipSameFile(local);
        return EResult.SameFile;
      }
      return m_Owner.IAutoUpdateInterface_ApplyChannelListFile(local, newTasks, m_Force, same, ref error, this) ? EResult.Success : EResult.Error;
    }

    public override void OnFinish(EResult result, List<Task> newTasks)
    {
      if (result == EResult.Error || result == EResult.Canceled)
      {
        m_Owner.IAutoUpdateInterface_OnError(this, result);
        if ((m_Force & EForceMode.ShowDialog) != 0)
          TALSALIA.PlatformDepended.Sync.UIRunAsync(m_Owner.IAutoUpdateInterface_ShowOptionsDialogAfterError);
      }
      base.OnFinish(result, newTasks);
    }
  }
}
