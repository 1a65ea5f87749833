/*
 * Reads the owner provider's local folders into channels, updates their chapters, imports them
 * into the channel list without a dialog and, if asked, makes the first channel of that provider's
 * tree current on the UI thread. A cancellation flag is shared: Abort sets it, and the read and
 * chapter steps receive it by reference. OnFinish signals a wait event before the base class
 * handles the result.
 */
using System.Collections.Generic;
using System.Threading;
using ChList;

namespace ExchangeHub.Tasks;

class CollectLocalFilesTask : Task
{
    public delegate void StartProcessEventHandler(ICustomUpdateProcess task);

    /// <summary>
    /// Passed by reference to ReadFolders and UpdateChapters so those calls can see an abort; once
    /// it is true, the import below is skipped.
    /// </summary>
    private bool _bTerminated;
    private Providers.LocalFiles.LocalFilesProviderBase _Owner;
    private EForceMode m_ForceMode;
    private bool m_bNeedSetChannel;

    /// <summary>
    /// Created unsignalled; OnFinish sets it before calling the base class.
    /// </summary>
    private ManualResetEvent m_evFinishWait = new ManualResetEvent(false);

    public CollectLocalFilesTask(Providers.LocalFiles.LocalFilesProviderBase owner, bool needSetChannel) :
        base("")
    {
        _Owner = owner;
        m_bNeedSetChannel = needSetChannel;
        m_Caption = owner.GetCaption();
        // one task per folder source: the tasks of two sources are not one job
        m_UniqClassID += owner.GetDeviceID().All;
    }

    public override ESortIndex GetSortIndex()
    {
        return ESortIndex.ChannelList;
    }

    internal override Providers.Provider GetProviderForGuide()
    {
        return _Owner;
    }

    internal override bool IsGuide()
    {
        return false;
    }


    internal override bool IsBeforeChannelList()
    {
        return false;
    }

    public override EForceMode GetForceMode()
    {
        return m_ForceMode;
    }

    public override string GetUICaption()
    {
        return _Owner.GetCaption();
    }

    public override void OnFinish(EResult result, List<Task> newTasks)
    {
        m_evFinishWait.Set();
        base.OnFinish(result, newTasks);
    }

    public override bool TryOfflineUpdate(List<Task> newTasks, ref string ErrorOrNull)
    {
        var channels = _Owner.ReadFolders(ref _bTerminated);

        Providers.LocalFiles.Chapters.ChaptersReader.UpdateChapters(channels, _Owner, ref _bTerminated);

        // If an abort came during reading or chapter updates, nothing is imported, yet the method
        // still reports true.
        if (_bTerminated == false)
        {
            // A null or empty channel list from ReadFolders means there is nothing to import.
            if ((channels is null) == false && channels.Count > 0)
            {
                ImportChannelsParams importParams = new(_Owner,
                                                        channels,
                                                        EUpdateChannelsMode.UpdateWithoutDialog,
                                                        false);
                ChannelList._m.ImportChannelsFromOneProvider(importParams, true);
                Providers.LocalFiles.FileMetaDataReaderManager.AfterImport(ChannelList._m.GetDevGroup(_Owner.GetShortProviderID().m_DeviceID.All));

                if (m_bNeedSetChannel)
                {
                    ChannelTree tree = ChannelList._m.FindTreeForProvider(_Owner.GetShortProviderID());
                    if ((tree is null) == false)
                    {
                        Node node = tree.Enums_GetFirstChannelNode();
                        if (node is null == false)
                            TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
                            {
                                TALSALIA.Engines.Main.SetCurrentChannel(new TALSALIA.Engines.SetChannelParams(node, false));
                            });
                    }
                }
            }
        }
        // True is returned on every path, including abort and an empty folder result.
        return true;
    }

    public override void Abort()
    {
        _bTerminated = true;
    }
}
