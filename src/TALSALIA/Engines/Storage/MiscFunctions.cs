/*
 * Small engine helpers that keep state across runs. CrashChannelProtection keeps an INI flag false
 * from a channel's start until 15 seconds of playback, a stop or exit, so a false value read at
 * the next start means the last channel start reached none of those. InputHistory keeps per-alias
 * lists of recent entries in a text file in the channel list folder, and OpenUrlManager opens
 * channels from URLs and remembers them in memory. ParentControlBC asks for a password before
 * adult content plays, using graph descriptions and EPG age events.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace TALSALIA.Engines.Storage
{
  public class CrashChannelProtection
  {
    private const string SECTION_NAME = "Controls";
    private const string VALUE_NAME = "NoCrashOnChannel";
    private CrashChannelProtection.EState _State;
    /// <summary>
    /// Time of the last OnChannelStart in UTC, so local clock changes do not shift the 15-second
    /// window.
    /// </summary>
    private DateTime _ChannelStartTime;

    public void OnChannelStart()
    {
      this._State = CrashChannelProtection.EState.ChannelBeginPlayback;
      this._ChannelStartTime = DateTime.UtcNow;
      // The flag is written false while playback is new; it only returns to true through OnTimer,
      // OnStopChannel or OnAppExit.
      TALSALIA.Engines.Settings.CpcEnginesOptions.CommonIni.WriteBool("Controls", "NoCrashOnChannel", false);
    }

    public void OnAppExit()
    {
      this._State = CrashChannelProtection.EState.None;
      TALSALIA.Engines.Settings.CpcEnginesOptions.CommonIni.WriteBool("Controls", "NoCrashOnChannel", true);
    }

    public void OnStopChannel()
    {
      this._State = CrashChannelProtection.EState.None;
      TALSALIA.Engines.Settings.CpcEnginesOptions.CommonIni.WriteBool("Controls", "NoCrashOnChannel", true);
    }

    /// <summary>
    /// Meant to be called periodically. It flips the state and the flag once, on the first call
    /// more than 15 seconds after OnChannelStart: ticks at 10 s and 16 s write only at 16 s. Later
    /// ticks do nothing because the state has moved on.
    /// </summary>
    public void OnTimer()
    {
      if (this._State != CrashChannelProtection.EState.ChannelBeginPlayback || (DateTime.UtcNow - this._ChannelStartTime).TotalSeconds <= 15.0)
        return;
      this._State = CrashChannelProtection.EState.ChannelAfter15Seconds;
      TALSALIA.Engines.Settings.CpcEnginesOptions.CommonIni.WriteBool("Controls", "NoCrashOnChannel", true);
    }

    public bool IsNoCrashOnLastChannel()
    {
      // Defaults to true when the key is missing, as on the first run.
      return TALSALIA.Engines.Settings.CpcEnginesOptions.CommonIni.ReadBool("Controls", "NoCrashOnChannel", true);
    }

    private enum EState
    {
      None,
      ChannelBeginPlayback,
      ChannelAfter15Seconds,
    }
  }

  /// <summary>
  /// Per-alias lists of recent inputs, newest first, up to 20 unique entries each. They are loaded
  /// on first use and saved after every addition.
  /// </summary>
  public class InputHistory
  {
    private Dictionary<string, List<string>> m_Base;

    public static InputHistory _m = new InputHistory();

    /// <summary>
    /// Returns a copy, so callers can change it freely. An unknown alias gets an empty list
    /// registered in memory. For GuideUrl, two built-in guide addresses are appended after the
    /// user's entries when not already present.
    /// </summary>
    public List<string> GetHistory(string alias)
    {
      if (this.m_Base == null)
        this.Load();
      List<string> stringList1 = new List<string>();
      List<string> stringList2;
      if (!this.m_Base.TryGetValue(alias, out stringList2))
      {
        stringList2 = new List<string>();
        this.m_Base.Add(alias, stringList2);
      }
      stringList1.AddRange((IEnumerable<string>) stringList2.ToArray());
      if (alias == InputHistory.Aliases.GuideUrl)
      {
        this.AddUniq(stringList1, "http://epg.one/epg2.xml.gz");
        this.AddUniq(stringList1, "https://teleguide.info/download/new3/xmltv.xml.gz");
      }
      return stringList1;
    }

    /// <summary>
    /// The parameter named alias is a list item here; it is added only if absent.
    /// </summary>
    private void AddUniq(List<string> list, string alias)
    {
      if (list.IndexOf(alias) >= 0)
        return;
      list.Add(alias);
    }

    /// <summary>
    /// Returns false for an empty line or one already stored; an existing entry keeps its position
    /// instead of moving to the front. A new line goes first, and a 21st entry pushes out the
    /// oldest before saving.
    /// </summary>
    public bool AddHistory(string alias, string line)
    {
      if (string.IsNullOrEmpty(line))
        return false;
      if (this.m_Base == null)
        this.Load();
      List<string> stringList;
      if (!this.m_Base.TryGetValue(alias, out stringList))
      {
        stringList = new List<string>();
        this.m_Base.Add(alias, stringList);
      }
      if (stringList.IndexOf(line) >= 0)
        return false;
      stringList.Insert(0, line);
      if (stringList.Count > 20)
        stringList.RemoveAt(stringList.Count - 1);
      this.Save();
      return true;
    }

    /// <summary>
    /// File format: a key line with an optional #### prefix, its entries one per line, then a blank
    /// line ending the block. Without a channel list path, history stays in memory only.
    /// </summary>
    private void Load()
    {
      this.m_Base = new Dictionary<string, List<string>>();
      if (ChList.ChannelList._m == null || ChList.ChannelList._m.CurrentPath == null)
        return;
      NoPCL.PclFile info = ChList.ChannelList._m.CurrentPath.OpenFileInfo("InputHistory.txt");
      if (!info.IsExists())
        return;
      try
      {
        bool flag = true;
        using (Stream stream = info.OpenExistsStreamForRead())
        {
          // UTF-16 matches what Save writes.
          TextReader textReader = (TextReader) new StreamReader(stream, Encoding.Unicode);
          string key = (string) null;
          List<string> stringList = new List<string>();
          while (true)
          {
            string str = textReader.ReadLine();
            if (str == null)
              break;
            if (string.IsNullOrEmpty(str))
            {
              // A blank line closes the current block; a block without a key is dropped.
              flag = true;
              if (!string.IsNullOrEmpty(key))
                this.m_Base.Add(key, stringList);
              stringList = new List<string>();
              key = (string) null;
            }
            else if (flag)
            {
              if (!string.IsNullOrEmpty(str))
              {
                key = str;
                flag = false;
                // Save prefixes keys with ####, which is stripped here; a key without the prefix
                // is accepted as is.
                if (key.IndexOf("####") == 0)
                  key = key.Substring(4);
              }
            }
            else
              stringList.Add(str);
          }
          // Stores the last block when the file does not end with a blank line.
          if (!string.IsNullOrEmpty(key))
            this.m_Base.Add(key, stringList);
          textReader.Dispose();
        }
        info.AfterCloseLastStream();
      }
      catch
      {
      }
    }

    /// <summary>
    /// Rewrites the whole file: deletes the old one, ignoring errors, then writes every alias block
    /// in the form Load reads.
    /// </summary>
    private void Save()
    {
      if (this.m_Base == null || ChList.ChannelList._m == null || ChList.ChannelList._m.CurrentPath == null)
        return;
      NoPCL.PclFile info = ChList.ChannelList._m.CurrentPath.OpenFileInfo("InputHistory.txt");
      try
      {
        if (info.IsExists())
          info.DeleteFile();
      }
      catch
      {
      }
      try
      {
        using (Stream stream = info.CreateStreamForWrite())
        {
          TextWriter textWriter = (TextWriter) new StreamWriter(stream, Encoding.Unicode);
          foreach (string key in this.m_Base.Keys)
          {
            textWriter.WriteLine("####" + key);
            List<string> stringList = this.m_Base[key];
            for (int index = 0; index < stringList.Count; ++index)
              textWriter.WriteLine(stringList[index]);
            textWriter.WriteLine("");
          }
          textWriter.Dispose();
        }
        info.AfterCloseLastStream();
      }
      catch
      {
      }
    }

    /// <summary>
    /// Key strings used in the file; changing one leaves previously stored history under the old
    /// key.
    /// </summary>
    public class Aliases
    {
      public static string QuickLine = "QuickList";
      public static string M3uUrl = nameof (M3uUrl);
      public static string GuideUrl = nameof (GuideUrl);
      public static string VodListUrl = "VodList";
      public static string UserAgent = "UA";
      public static string YoutubeUrl = "UT";
    }
  }

  /// <summary>
  /// All state is static; the remembered channel list lives only in memory.
  /// </summary>
  public class OpenUrlManager
  {
    private const string IniKey = "OpenUrl";
    /// <summary>
    /// Set to true by OpenNewChannelFromUrl before anything else, even when opening fails; nothing
    /// here clears it.
    /// </summary>
    public static bool bWaitingAddChannelToList;
    private static bool _bAddChannelToList;
    private static Tools.NetIniFile _Ini;
    private static List<BaseTypes.Channel> _History;

    /// <summary>
    /// The setter writes to the INI only when LoadSettings has supplied one, and it does not call
    /// Save.
    /// </summary>
    public static bool bAddChannelToList
    {
      get => OpenUrlManager._bAddChannelToList;
      set
      {
        if (OpenUrlManager._bAddChannelToList == value)
          return;
        OpenUrlManager._bAddChannelToList = value;
        if (OpenUrlManager._Ini == null)
          return;
        OpenUrlManager._Ini.WriteBool("OpenUrl", "AddChannelToList", OpenUrlManager._bAddChannelToList);
      }
    }

    public static void LoadSettings(Tools.NetIniFile ini)
    {
      OpenUrlManager._Ini = ini;
      OpenUrlManager._bAddChannelToList = ini.ReadBool("OpenUrl", "AddChannelToList", false);
    }

    /// <summary>
    /// Keeps the first channel per ID; a later channel whose ID compares equal is ignored.
    /// </summary>
    private static void AddChannel(BaseTypes.Channel channel)
    {
      if (OpenUrlManager._History == null)
        OpenUrlManager._History = new List<BaseTypes.Channel>();
      foreach (BaseTypes.Channel channel1 in OpenUrlManager._History)
      {
        if (channel1.m_ID.CompareIDes(channel.m_ID) == 0)
          return;
      }
      OpenUrlManager._History.Add(channel);
    }

    /// <summary>
    /// Returns null before any channel is remembered or when no stored ID compares equal.
    /// </summary>
    public static BaseTypes.Channel GetChannelFromHistory(BaseTypes.ChannelID id)
    {
      if (OpenUrlManager._History == null)
        return (BaseTypes.Channel) null;
      foreach (BaseTypes.Channel channel in OpenUrlManager._History)
      {
        if (channel.m_ID.CompareIDes(id) == 0)
          return channel;
      }
      return (BaseTypes.Channel) null;
    }

    /// <summary>
    /// Remembers the channel unless it is a local file, then starts playback. Returns false when no
    /// channel could be built from url or when the set-current result is invalid.
    /// </summary>
    public static bool OpenNewChannelFromUrl(
      string url,
      BaseEngine.ESetChildChannelMode mode = BaseEngine.ESetChildChannelMode.Normal)
    {
      OpenUrlManager.bWaitingAddChannelToList = true;
      SetChannelParams setChannelParams = SetChannelParams.PlaybackAnyUrl(url, true);
      if (setChannelParams.Channel == null)
        return false;
      setChannelParams.SetChildChannelMode = mode;
      if (setChannelParams.Channel.m_TunerType != BaseTypes.ETunerType.LocalFiles)
        OpenUrlManager.AddChannel(setChannelParams.Channel);
      return !Main.SetCurrentChannel(setChannelParams).IsInvalid;
    }

    /// <summary>
    /// Needs the provider of the user internet TV virtual device, otherwise returns false. A
    /// channel not yet in the list is moved to that device's ID. With addChannel it is given the
    /// caption and imported as a new-only addition before playback starts.
    /// </summary>
    public static bool OpenNewChannelFromUrlProgTV(string url, bool addChannel, string caption)
    {
      SetChannelParams setChannelParams = SetChannelParams.PlaybackAnyUrl(url, true);
      if (setChannelParams.Channel == null)
        return false;
      Providers.Provider forDeviceId = Providers.ProvidersManager._m.FindProviderForDeviceID(Providers.Devices.VirtualDevID.g_InternetTVUserDeviceID.m_ID);
      if (forDeviceId == null)
        return false;
      if (setChannelParams.Channel != null && ChList.ChannelList._m.FindChannel(setChannelParams.Channel.m_ID) == null)
        setChannelParams.Channel.m_ID.m_DevID = Providers.Devices.VirtualDevID.g_InternetTVUserDeviceID.m_ID;
      if (addChannel)
      {
        List<BaseTypes.Channel> channels = new List<BaseTypes.Channel>();
        setChannelParams.Channel.m_Caption = caption;
        channels.Add(setChannelParams.Channel);
        ChList.ImportChannelsParams importParams = new ChList.ImportChannelsParams(forDeviceId, channels, ChList.EUpdateChannelsMode.OnlyAddNew, false);
        ChList.ChannelList._m.ImportChannelsFromOneProvider(importParams, true);
      }
      return !Main.SetCurrentChannel(setChannelParams).IsInvalid;
    }
  }

  /// <summary>
  /// The shared instance subscribes to graph list changes when constructed. Init must supply the
  /// EPG storage and a dialog callback before any check can ask for a password.
  /// </summary>
  public class ParentControlBC
  {
    private EPG.Data.EpgDataStorage m_EpgDataStorage;
    private event ParentControlBC.ShowAskPasswordDialogEvent ShowAskPasswordDialog;
    private List<BaseEngine.GraphDescription> m_GraphDescriptionList = new List<BaseEngine.GraphDescription>();

    public static ParentControlBC _m = new ParentControlBC();

    public ParentControlBC()
    {
      TALSALIA.Engines.MultiChannel.GraphDescriptionListStorage._m.Changed += new TALSALIA.Engines.MultiChannel.GraphDescriptionListStorage.ChangedHandler(this.UpdatePlaybackChannelsList);
    }

    public void Init(EPG.Data.EpgDataStorage epg, ParentControlBC.ShowAskPasswordDialogEvent dlg)
    {
      this.m_EpgDataStorage = epg;
      this.ShowAskPasswordDialog = dlg;
      this.m_EpgDataStorage.OnParentControlRequestEvent += new EPG.Data.ParentControlRequestEvent(this.OnEpgParentControlEvent);
    }

    /// <summary>
    /// Returns true, meaning allow, when protection is disabled or no dialog callback exists.
    /// Otherwise it puts the given graphs in dialog mode and shows the dialog with a callback that
    /// resets that mode on all graphs. It then returns false, so the caller does not proceed now.
    /// </summary>
    private bool ShowAskDialog(
      List<BaseEngine.GraphID> grList,
      BaseTypes.ChannelID channelID,
      SetChannelParams dialogTag)
    {
      if (ChList.ChListOptions.g_ParentControl.IsDisabledProtection() || this.ShowAskPasswordDialog == null)
        return true;
      if (grList != null && grList.Count > 0)
      {
        foreach (BaseEngine.GraphID key in grList)
        {
          BaseEngine.Graph graph = Main.GetGraph(key);
          if (graph != null)
            graph.ParentControlDialogMode(true);
        }
      }
      this.ShowAskPasswordDialog(channelID, dialogTag, (ParentControlBC.AfterShowAskPasswordDialog) (() => BaseEngine.AllGraphs.ResetParentControlDialogMode()));
      return false;
    }

    /// <summary>
    /// Keeps a snapshot of the current graph descriptions for matching later EPG events. It tells
    /// the EPG storage which non-empty channel IDs are open and what age limit applies. Does
    /// nothing before Init or while parental control is not requested, so the snapshot can be out
    /// of date then.
    /// </summary>
    public void UpdatePlaybackChannelsList(BaseEngine.GraphID gr)
    {
      if (this.m_EpgDataStorage == null || !ChList.ChListOptions.g_ParentControl.IsParentControlRequested())
        return;
      List<BaseEngine.GraphDescription> graphDescriptions = TALSALIA.Engines.MultiChannel.GraphDescriptionListStorage._m.GetGraphDescriptions();
      this.m_GraphDescriptionList.Clear();
      List<BaseTypes.ChannelID> channelIdList = new List<BaseTypes.ChannelID>();
      this.m_GraphDescriptionList.AddRange((IEnumerable<BaseEngine.GraphDescription>) graphDescriptions);
      foreach (BaseEngine.GraphDescription graphDescription in graphDescriptions)
      {
        if (!graphDescription.m_ChannelID.IsEmpty())
          channelIdList.Add(graphDescription.m_ChannelID);
      }
      this.m_EpgDataStorage.UpdateOpenedChannels(channelIdList, ChList.ChListOptions.g_ParentControl.IsParentControlRequested() ? ChList.ChListOptions.g_ParentControl.GetAge() : 0);
    }

    /// <summary>
    /// True when parental control is not requested, or when the channel is neither flagged adult
    /// nor listed as adult. Otherwise the result comes from ShowAskDialog, which is false whenever
    /// the dialog is shown.
    /// </summary>
    public bool PCCheckChannel(BaseTypes.Channel ch, SetChannelParams dialogTag)
    {
      return !ChList.ChListOptions.g_ParentControl.IsParentControlRequested() || !ch.IsFlag(BaseTypes.EChFlags.AdultChannel) && !ChList.ChListOptions.g_ParentControl.IsAdultChannel(ch.m_ID) || this.ShowAskDialog((List<BaseEngine.GraphID>) null, ch.m_ID, dialogTag);
    }

    /// <summary>
    /// Reacts only when the event age exceeds the configured limit: with limit 12, age 16 asks and
    /// age 12 does not. Each EPG channel is matched to the first graph in the last snapshot playing
    /// its original channel, and only those graphs enter dialog mode.
    /// </summary>
    private void OnEpgParentControlEvent(
      EPG.Data.EpgDataStorage storage,
      int age,
      List<EPG.Data.EpgChannel> channels)
    {
      if (!ChList.ChListOptions.g_ParentControl.IsParentControlRequested() || age <= ChList.ChListOptions.g_ParentControl.GetAge())
        return;
      List<BaseEngine.GraphID> grList = new List<BaseEngine.GraphID>();
      foreach (EPG.Data.EpgChannel channel in channels)
      {
        foreach (BaseEngine.GraphDescription graphDescription in this.m_GraphDescriptionList)
        {
          if (graphDescription.m_ChannelID.CompareIDes(channel.OrigenalChannel.m_ID) == 0)
          {
            grList.Add(graphDescription.m_GraphID);
            break;
          }
        }
      }
      this.ShowAskDialog(grList, new BaseTypes.ChannelID(), (SetChannelParams) null);
    }

    /// <summary>
    /// Runs after the password dialog closes; ShowAskDialog passes one that resets dialog mode on
    /// every graph.
    /// </summary>
    public delegate void AfterShowAskPasswordDialog();

    public delegate void ShowAskPasswordDialogEvent(
      BaseTypes.ChannelID channelID,
      SetChannelParams tag,
      ParentControlBC.AfterShowAskPasswordDialog proc);
  }
}
