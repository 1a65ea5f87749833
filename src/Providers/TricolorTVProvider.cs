/*
 * Connects to a box on the local network through an HTTP API on port 50000 of the configured host.
 * The channel list is fetched by a download task and parsed back through the IAutoUpdateInterface
 * methods, and the guide comes from a second task. Opening a channel posts a switch command
 * through a shared put-command object, whose last error is reported as the link state. An empty
 * host means the provider still needs setup.
 */
using System;
using System.Collections.Generic;
using TALSALIA.Customization;
using NoPCL;
using Providers.IPTV;
using ProvidersEngine;
using Tools;
using static Providers.BaseNetProvider;

namespace Providers;

public class TricolorTVProvider : BaseNetProvider, IAutoUpdateInterface
{
    public string m_Host;

    /// <summary>
    /// Shared by all instances and created by the first constructor that finds it null.
    /// </summary>
    public static Log g_Log;

    private Tricolor.TricolorPutCommand _TricolorPutCommand = new Tricolor.TricolorPutCommand();

    public TricolorTVProvider(BaseTypes.DeviceIDWT dev, ProviderType pt)
        : base(dev, pt)
    {
        if (g_Log == null)
        {
            g_Log = new Log(PEMain.st.InitParameters.LogsPath, "prov_tricolor.log", Log.bEnabledLogs);
        }
        SetDefault();
    }

    public override AvailableFunctions GetAvailableFunctions()
    {
        return AvailableFunctions.Teletext | AvailableFunctions.PossibleChannelNumberFromSID | AvailableFunctions.Subtitles | AvailableFunctions.TsDemux | AvailableFunctions.Modules | AvailableFunctions.Guide;
    }

    public override void SetDefaultChannelTreeParams(ChList.Tree.ChListTreeParameters p)
    {
        base.SetDefaultChannelTreeParams(p);
        p.m_GroupType = ChList.Tree.EGroupType.Genre;
        p.m_SortType = ChList.Tree.ESortType.AsInSource;
    }

    public override void ShowDialog(ProviderType.ShowBasicDialogParams p)
    {
        PEMain.st.Dialogs.ProviderPropertiesDlg(new ProvidersEngine.ProviderPropertiesDlgParams(p, this));
    }

    /// <summary>
    /// Both scan and update just queue the channel list download and report success.
    /// </summary>
    public override bool ScanOrUpdate(MyDialogOwner parent, List<ExchangeHub.Task> tasks, bool forscan)
    {
        RequestList(tasks);
        return true;
    }

    /// <summary>
    /// Every request from this provider sends this fixed user agent.
    /// </summary>
    private void SetWebClientExtParams(ExchangeHub.Task task)
    {
        task.m_UserAgent = "Dalvik/2.1.0 (Linux; U; Android 5.1.1; Lenovo TB2-X30L Build/LenovoTB2-X30L)";
    }

    internal string GetLiveUrl()
    {
        return string.Format("http://{0}:50000/v1.3/streaming/sessions/live", m_Host);
    }

    public void RequestList(List<ExchangeHub.Task> tasks)
    {
        string text = string.Format("http://{0}:50000/v1.3/channels", m_Host);
        g_Log.WriteLine("Request list: " + text);
        ExchangeHub.M3uDownloaderTask t = new ExchangeHub.M3uDownloaderTask(this, ExchangeHub.Task.EForceMode.UpdateIfSame, text, true);
        SetWebClientExtParams(t);
        tasks.Add(t);
    }

    public override bool IsRequestSetup()
    {
        return string.IsNullOrEmpty(m_Host);
    }

    internal override void Save(ProvidersConfigFile ini, string key)
    {
        base.Save(ini, key);
        ini.WriteString(key, "Host", m_Host);
    }

    internal override void Load(ProvidersConfigFile ini, string key)
    {
        // Resetting first makes a missing Host key load as an empty host instead of keeping an
        // earlier value.
        SetDefault();
        m_Host = ini.ReadString(key, "Host", m_Host);
        base.Load(ini, key);
    }

    private void SetDefault()
    {
        m_Host = "";
    }

    public override void GetTaskListForProviderUpdate(ExchangeHub.UpdateProviderRequestParams p)
    {
        // The channel list and the guide each have their own update interval, checked under the
        // names "ch" and "guide".
        if (p.bNeedChannelList && CheckUpdateInterval(p, "ch"))
        {
            RequestList(p.Result);
        }
        if (p.bNeedEpg && CheckUpdateInterval(p, "guide"))
        {
            // The guide task is queued only when the guide interval is due.
            p.Result.Add(CreateGuideTask(ExchangeHub.Task.EForceMode.UpdateIfSame));
        }
    }

    private ExchangeHub.GuideDownloaderTask CreateGuideTask(ExchangeHub.Task.EForceMode force)
    {
        ExchangeHub.XmlTvSource xmlTvSource = new ExchangeHub.XmlTvSource();
        xmlTvSource.Alias = "TricolorGuide";
        xmlTvSource.bFromM3u = false;
        xmlTvSource.Url = string.Format("http://{0}:50000/v1.3/epg/current-following", m_Host);
        // The boolean argument is true for UpdateIfSame and for any higher force mode.
        ExchangeHub.GuideDownloaderTask guideDownloaderTask = new ExchangeHub.GuideDownloaderTask(xmlTvSource, this, force, xmlTvSource.GetAlias(), force >= ExchangeHub.Task.EForceMode.UpdateIfSame, "guide", false);
        SetWebClientExtParams(guideDownloaderTask);
        return guideDownloaderTask;
    }

    /// <summary>
    /// Maps a guide channel ID to a stored channel ID. The lookup table is built once and cached in
    /// tag, so later calls with the same tag reuse it.
    /// </summary>
    public override void UpdateEpgChannelID(ref BaseTypes.ChannelID id, ref object tag)
    {
        Dictionary<string, BaseTypes.Channel> dictionary;
        if (tag == null)
        {
            dictionary = new Dictionary<string, BaseTypes.Channel>();
            BaseTypes.Channel channel = new BaseTypes.Channel();
            channel.m_ID.m_DevID = GetDeviceID();
            foreach (BaseTypes.Channel item in ChList.ChannelList._m.GetSubChannelListProc(ChList.Storage.ESubListType.ForDeviceID, channel, null))
            {
                if (item.m_Url != null)
                {
                    // Keys each channel by the text after the last slash, so a URL ending in
                    // "/channels/42" gives "42". A URL with no slash, or a slash only at index 0,
                    // skips the channel, and a repeated key keeps the later channel.
                    int num = item.m_Url.LastIndexOf('/');
                    if (num > 0)
                    {
                        string key = item.m_Url.Substring(num + 1);
                        dictionary[key] = item;
                    }
                }
            }
            tag = dictionary;
        }
        else
        {
            dictionary = (Dictionary<string, BaseTypes.Channel>)tag;
        }
        BaseTypes.Channel value = null;
        // An ID with no matching channel is left unchanged.
        if (dictionary.TryGetValue(id.GetAsString(), out value))
        {
            id = value.m_ID;
        }
    }

    public override bool UpdateDynamicUrlBeforeOpenChannel(OTTBase.GetUrlBaseParams prms, OTTBase.IGetUrlBaseCommandResult resultApi, bool forceNewSession)
    {
        // Returns false for a missing copy or for a channel of another network provider, leaving
        // the URL untouched.
        if (prms.CopyOfChannel == null)
        {
            return false;
        }
        if (prms.CopyOfChannel.m_ID.m_DevID.NetProviderID != Devices.ENetProvID.TricolorTV)
        {
            return false;
        }
        // The URL is set to the delayed placeholder, and the real stream is obtained by the switch
        // command, which reports back through resultApi.
        prms.CopyOfChannel.m_Url = BaseTypes.Channel.CHANNEL_DELAYED_URL;
        prms.CopyOfChannel.Network = new BaseTypes.Channel.NetworkChannelBlock();
        prms.CopyOfChannel.Network.m_IptvUserAgent = "LibVLC/3.0.0-git (LIVE555 Streaming Media v2014.07.25)";
        string getUrl = string.Format("http://{0}:50000/v1.3/channels/current", m_Host);
        _TricolorPutCommand.PostSwitchChannel(getUrl, prms, resultApi, this);
        return true;
    }

    public override TALSALIA.Engines.TextErrorMsg GetUpdateLinkState()
    {
        return new TALSALIA.Engines.TextErrorMsg(_TricolorPutCommand.LastErrorText);
    }

    public string IAutoUpdateInterface_GetCaption()
    {
        return GetCaption();
    }

    /// <summary>
    /// The download URL comes from the transponder list ID, while the local copy is named from the
    /// host as the user entered it.
    /// </summary>
    public string IAutoUpdateInterface_GetChannelListUrlForDownload()
    {
        return M3uLocalCopes.GetRemoteUrl(GetTransponderListID());
    }

    public string IAutoUpdateInterface_GetChannelListUrlAsUserEnter()
    {
        return m_Host;
    }

    public PclFile IAutoUpdateInterface_GetLocalFileName()
    {
        return M3uLocalCopes.GetLocalFileNameIncludeLocalFiles(IAutoUpdateInterface_GetChannelListUrlAsUserEnter());
    }

    public bool IAutoUpdateInterface_ApplyChannelListFile(PclFile local_file, List<ExchangeHub.Task> newTasks, ExchangeHub.Task.EForceMode fm, bool fileIsSame, ref string errorOrNull, ExchangeHub.M3uDownloaderTask task)
    {
        // Logs and returns false when parsing gives null or no channels; otherwise imports them
        // under this provider's caption and a fixed EPG alias.
        List<ChList.Import.BaseImportedChannel> list = Tricolor.TricolorParsers.ImportChannels(local_file.GetLongFileName());
        if (list == null || list.Count == 0)
        {
            g_Log.WriteLine("Parser return 0");
            return false;
        }
        g_Log.WriteLine("Parsed channels: " + list.Count);
        ChList.Import.BaseImportedChannel.ImportChannels(list, this, GetCaption(), new BaseTypes.EpgAliasFileID("Tricolor"), "");
        return true;
    }

    /// <summary>
    /// Opens the options dialog with no owner after a failed update.
    /// </summary>
    public void IAutoUpdateInterface_ShowOptionsDialogAfterError()
    {
        ShowDialog(new ProviderType.ShowBasicDialogParams(null, new ProvidersEngine.DialogResultAction(null)));
    }

    public void IAutoUpdateInterface_OnSkipSameFile(PclFile localFile)
    {
    }

    public void IAutoUpdateInterface_OnError(ExchangeHub.M3uDownloaderTask task, ExchangeHub.Task.EResult result)
    {
    }

    /// <summary>
    /// Always false, so the auto-update check time is never requested.
    /// </summary>
    public bool IAutoUpdateInterface_IsRequestCheckTime(ExchangeHub.Task.EForceMode force)
    {
        return false;
    }

    public BaseTypes.DeviceID IAutoUpdateInterface_GetProviderDeviceID()
    {
        return GetDeviceID();
    }
}
