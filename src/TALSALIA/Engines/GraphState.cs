/*
 * Tracks the playback state of the current graph and turns it into status text for the UI.
 * GraphPlaybackInfo runs one shared one-second timer. Each tick posts work through
 * Sync.UIRunAsync, which reads a snapshot from the current graph and raises UpdateStatus. It
 * raises the two change events only when IsMoreOneStream or bNoKey differ from the stored
 * LastValue. GraphStatus keeps a connection state under a per-instance lock and clears it on every
 * channel or graph change. SetState fills that state from callers plus LastValue, while
 * SetErrorFromProvider sets an error that SetState cannot overwrite until the next reset. Both
 * raise OnPlaybackStatusChanged, and GetNetworkTextState maps any state to localized text with
 * buffering percent and peer count.
 */
using System.Threading;
using TALSALIA;
using BaseTypes;
using TALSALIA.Customization;
using TALSALIA.Helpers;
using static TALSALIA.PlatformDepended;
using Providers;
using BaseEngine;

namespace TALSALIA.Engines;

/// <summary>
/// Snapshot of playback fields, plus static polling state that all instances share.
/// </summary>
public class GraphPlaybackInfo
{
    public delegate void UpdateStatusHandler(GraphPlaybackInfo state);

    public delegate void ChangedBoolHandler(bool value);

    public ETunerType TunerType;
    public bool bIsPaused2;
    public bool bIsCrypted2;
    public bool bNoKey;
    public bool IsMoreOneStream;
    public EPlayerWay EnginePlayBackMode;
    public bool bIsTS;
    public EVideoFormatType VideoType;
    public BaseEngine.SignalInfo Signal = new BaseEngine.SignalInfo();
    /// <summary>
    /// Last snapshot the timer accepted; the next snapshot is compared against it, and null means
    /// the next one counts as changed for both flags.
    /// </summary>
    private static GraphPlaybackInfo _LastValue;
    /// <summary>
    /// Single shared timer, null while stopped.
    /// </summary>
    private static Timer _Timer;

    /// <summary>
    /// Presets the three signal fields to -1 instead of leaving them at 0.
    /// </summary>
    public GraphPlaybackInfo()
    {
        Signal.m_bSignalLockedOrMinus = -1;
        Signal.m_bSignalPresentOrMinus = -1;
        Signal.m_QualityOrMinus = -1;
    }

    public static GraphPlaybackInfo LastValue => _LastValue;

    /// <summary>
    /// After a reset, the next successful poll raises both IsMoreOneStreamChanged and NoKeyChanged
    /// whatever the values are.
    /// </summary>
    public static void ResetLastValue()
    {
        _LastValue = null;
    }

    public static event UpdateStatusHandler UpdateStatus;
    public static event ChangedBoolHandler IsMoreOneStreamChanged;

    public static event ChangedBoolHandler NoKeyChanged;


    /// <summary>
    /// Calling this again while the timer runs does nothing. Due time 0 fires the first tick at
    /// once, then one every 1000 ms.
    /// </summary>
    public static void StartTimer()
    {
        if (_Timer == null)
            _Timer = new Timer(UpdateStaticByTimer, null, 0, 1000);
    }

    public static void StopTimer()
    {
        // Disposing and nulling lets a later StartTimer create a fresh timer.
        if (_Timer != null)
        {
            _Timer.Dispose();
            _Timer = null;
        }
    }

    /// <summary>
    /// The timer thread only posts; reading the graph and raising events happen inside the posted
    /// delegate. No graph or a null snapshot skips the whole tick, and LastValue is left unchanged.
    /// </summary>
    public static void UpdateStaticByTimer(object timerObj)
    {
        Sync.UIRunAsync(delegate
        {
            var graph = Main.GetCurrentGraphForRedisign();
            if (graph != null)
            {
                var value = graph.XtvGraph_GetGraphPlaybackInfo(false);
                if (value != null)
                {
                    // Raised for every accepted snapshot before change detection, so handlers
                    // reading LastValue here still see the previous snapshot.
                    if (UpdateStatus != null)
                        UpdateStatus(value);
                    // Without a previous snapshot, as on the first poll after start or reset, both
                    // change events fire.
                    var flag = value == null || _LastValue == null;
                    var flag2 = flag || value.IsMoreOneStream != _LastValue.IsMoreOneStream;
                    var flag3 = flag || value.bNoKey != _LastValue.bNoKey;
                    // Stored before the change events so their handlers already see the new value
                    // as LastValue.
                    _LastValue = value;
                    if (flag2)
                    {
                        // Copying to a local means an unsubscribe between the null check and the
                        // call cannot null the delegate.
                        var isMoreOneStreamChanged = IsMoreOneStreamChanged;
                        if (isMoreOneStreamChanged != null)
                            isMoreOneStreamChanged(value.IsMoreOneStream);
                    }

                    if (flag3)
                    {
                        var noKeyChanged = NoKeyChanged;
                        if (noKeyChanged != null)
                            noKeyChanged(value.bNoKey);
                    }
                }
            }
        });
    }
}

/// <summary>
/// Wraps optional error text.
/// </summary>
public class TextErrorMsg
{
    private string _Text;

    public TextErrorMsg(string error)
    {
        _Text = error;
    }

    public string Text => _Text;

    /// <summary>
    /// True for any non-null text, including an empty string.
    /// </summary>
    public bool IsError => Text != null;
}

public class GraphStatus
{
    public delegate void PlaybackStatusChangedHandler(ENetworkConnectionStatus status);

    public enum EErrorHint
    {
        None,
        ConnectionOrUrl,
        Url,
        UrlValue,
        ProgTVSettings
    }

    /// <summary>
    /// Provider error text that GetNetworkTextState returns in place of the generic error text.
    /// </summary>
    public string _Extra = "";
    public GraphID GraphID;
    protected bool _bCrypted;
    protected int _Buffering;
    protected bool _bErrorFromProviders;
    protected int _Peers;
    /// <summary>
    /// The lock target; boxing the initializer gives every instance its own object, so locks are
    /// per instance.
    /// </summary>
    protected object _Sync = 10;
    protected ENetworkConnectionStatus _State;
    private string _TrafficCrypted;

    /// <summary>
    /// Every instance hooks both channel-change events, so each channel switch or graph selection
    /// clears its state before and after.
    /// </summary>
    public GraphStatus()
    {
        CurrentChannelStore.OnCurrentChannelChangedOrSelectGraph +=
            ResetStatusBefore;
        CurrentChannelStore.OnAfterCurrentChannelChangedOrSelectGraph +=
            ResetStatusAfter;
    }

    public ENetworkConnectionStatus State => _State;

    public bool IsPreparing => _State == ENetworkConnectionStatus.Preparing;

    public bool IsBuffering => _State == ENetworkConnectionStatus.Buffering;

    /// <summary>
    /// Negative enum values count as errors here and in GetErrorHint.
    /// </summary>
    public bool IsError => (int)_State < 0;

    public bool IsPlaybackOrNone
    {
        get
        {
            lock (_Sync)
            {
                return (int)_State == 0 || _State == ENetworkConnectionStatus.Playing;
            }
        }
    }

    public bool IsPlaybackOrBuffering
    {
        get
        {
            lock (_Sync)
            {
                return _State == ENetworkConnectionStatus.Buffering || _State == ENetworkConnectionStatus.Playing;
            }
        }
    }

    /// <summary>
    /// Unlike IsPlaybackOrNone, "None" here means Offline, not raw value 0.
    /// </summary>
    public bool IsPlaybackOrBufferingOrNone
    {
        get
        {
            lock (_Sync)
            {
                return _State == ENetworkConnectionStatus.Buffering || _State == ENetworkConnectionStatus.Playing ||
                       _State == ENetworkConnectionStatus.Offline;
            }
        }
    }

    /// <summary>
    /// Sorts error states into hint groups; non-negative states and any state the switch does not
    /// list return None.
    /// </summary>
    public EErrorHint GetErrorHint()
    {
        lock (_Sync)
        {
            if ((int)_State >= 0)
                return EErrorHint.None;
            switch (_State)
            {
                case ENetworkConnectionStatus.NetError_HostNotFounded:
                case ENetworkConnectionStatus.NetError_DnsError:
                case ENetworkConnectionStatus.NetError_ConnectionFailed:
                case ENetworkConnectionStatus.NetError_TimeOut:
                    return EErrorHint.ConnectionOrUrl;
                case ENetworkConnectionStatus.NetError_BadAddress:
                case ENetworkConnectionStatus.NetError_InvalidURL:
                case ENetworkConnectionStatus.NetError_ResourceNotFounded404:
                case ENetworkConnectionStatus.NetError_HtmlAnswer:
                case ENetworkConnectionStatus.NetError_CannotFindActivePeers:
                    return EErrorHint.Url;
                case ENetworkConnectionStatus.NetError_File_OpenError:
                    return EErrorHint.UrlValue;
                case ENetworkConnectionStatus.NetError_File_NotSupported:
                case ENetworkConnectionStatus.NetError_NotSupported:
                    return EErrorHint.ProgTVSettings;
                case ENetworkConnectionStatus.NetError_401InvalidLoginPass:
                    return EErrorHint.Url;
                case ENetworkConnectionStatus.NetError_NoAdsOnly:
                    return EErrorHint.Url;
            }

            return EErrorHint.None;
        }
    }

    /// <summary>
    /// True when there is no state to show: Playing or raw 0, and Buffering too in file mode.
    /// </summary>
    public bool IsEmptyState(bool isFileMode)
    {
        return _State == ENetworkConnectionStatus.Playing || (int)_State == 0 ||
               (isFileMode && _State == ENetworkConnectionStatus.Buffering);
    }

    /// <summary>
    /// Records the new graph and clears the provider-error latch so SetState takes effect again.
    /// </summary>
    public void ResetStatusAfter(GraphID graphID, Channel ch)
    {
        lock (_Sync)
        {
            GraphID = graphID;
            _bErrorFromProviders = false;
            _State = ENetworkConnectionStatus.Offline;
            _Peers = 0;
            _Buffering = 0;
            _Extra = "";
        }
    }

    /// <summary>
    /// Runs before the switch, so GraphID is cleared to default until ResetStatusAfter sets the new
    /// one.
    /// </summary>
    public void ResetStatusBefore(Channel ch)
    {
        lock (_Sync)
        {
            GraphID = default;
            _bErrorFromProviders = false;
            _State = ENetworkConnectionStatus.Offline;
            _Peers = 0;
            _Buffering = 0;
            _Extra = "";
        }
    }

    /// <summary>
    /// Latches an error: SetState is ignored until the next reset, so this message stays shown.
    /// extra itself is dereferenced, but its Text may be null, and then the generic error text is
    /// used.
    /// </summary>
    public void SetErrorFromProvider(TextErrorMsg extra)
    {
        lock (_Sync)
        {
            _Extra = extra.Text;
            _bErrorFromProviders = true;
            _State = ENetworkConnectionStatus.Error;
            _Peers = 0;
            _Buffering = 0;
        }

        Log.WriteLine("Error from Provider: " + GetNetworkConnectionStatusAsText());
        // Raised on every call, even if the state was already Error.
        if (OnPlaybackStatusChanged != null)
            OnPlaybackStatusChanged(_State);
    }

    /// <summary>
    /// The crypted flag is true only when the last snapshot reports both crypted and no key. Peers
    /// come from that snapshot, or 0 without one.
    /// </summary>
    public void SetState(ENetworkConnectionStatus state, int buffering)
    {
        var lastValue = GraphPlaybackInfo.LastValue;
        var flag = lastValue?.bIsCrypted2 == true && lastValue.bNoKey;
        var m_Peers = lastValue != null ? lastValue.Signal.m_Peers : 0;

        // Called on every SetState, even while a provider error blocks the update.
        Main.CrashChannelProtection.OnTimer();

        var flag2 = false;
        lock (_Sync)
        {
            if (!_bErrorFromProviders)
            {
                // Only a real change raises the event. For example, Buffering at 40 then 40 again
                // with the same peers raises nothing, while 40 then 55 raises it.
                flag2 = _State != state || buffering != _Buffering || _Peers != m_Peers || _bCrypted != flag;
                _State = state;
                _Buffering = buffering;
                _Peers = m_Peers;
                _bCrypted = flag;
                _Extra = "";
            }
        }

        if (flag2 && OnPlaybackStatusChanged != null)
            OnPlaybackStatusChanged(_State);
    }

    /// <summary>
    /// With noBuffering, Buffering is shown as Playing and loses its percent. Playing has no case
    /// in GetNetworkTextState, so unless the filter remaps it the text is empty, apart from any
    /// crypted suffix.
    /// </summary>
    public string GetNetworkConnectionStatusAsText(bool noBuffering = false)
    {
        string text;
        ENetworkConnectionStatus status;
        lock (_Sync)
        {
            status = _State == ENetworkConnectionStatus.Buffering && noBuffering
                ? ENetworkConnectionStatus.Playing
                : _State;
        }

        // Buffering, peers and extra are read after the lock is released.
        text = GetNetworkTextState(status, _Buffering, _Peers, _Extra);
        if (_bCrypted)
        {
            // The suffix is localized once and then cached per instance.
            if (_TrafficCrypted == null)
                _TrafficCrypted = string.Format(" [{0}]", Loc.g.GetString("Traffic crypted"));
            text += _TrafficCrypted;
        }

        return text;
    }

    /// <summary>
    /// The state first passes through the customization filter, and the percent and peer checks
    /// below use the filtered state.
    /// </summary>
    public static string GetNetworkTextState(ENetworkConnectionStatus state, int buffering, int peers, string _Extra)
    {
        var text = "";
        switch (state = CpcEnginesCustomManager.Current.FilterNetworkStatus(state))
        {
            case ENetworkConnectionStatus.Locating2:
                text = "Network_State_Locating";
                break;
            // Asks the provider of the current channel's device for its own link-update text and
            // returns it unchanged. Without a current channel, a provider or that text, it falls
            // back to the localized key.
            case ENetworkConnectionStatus.LinkUpdating:
            {
                var text2 = "";
                var id = CurrentChannelStore.UI_GetCurrent_ChannelID(GraphID.Current());
                if (!id.IsEmpty())
                {
                    var provider = ProvidersManager._m.FindProviderForDeviceID(id.m_DevID);
                    if (provider != null)
                    {
                        var updateLinkState = provider.GetUpdateLinkState();
                        if (updateLinkState != null) return updateLinkState.Text;
                    }
                }

                if (!string.IsNullOrEmpty(text2)) return text2;
                text = text = "Network_Link_Updating";
                break;
            }
            case ENetworkConnectionStatus.Connecting:
                text = "Network_State_Connecting";
                break;
            case ENetworkConnectionStatus.Preparing:
                text = "Network_State_Analysing";
                break;
            case ENetworkConnectionStatus.Buffering:
                text = "Network_State_Buffering";
                break;
            case ENetworkConnectionStatus.Error:
                // Provider text is returned as-is, without localization or suffixes.
                if (!string.IsNullOrEmpty(_Extra)) return _Extra;
                text = "Network_State_Error";
                break;
            case ENetworkConnectionStatus.PreparingTooLong:
                text = "Network_State_Long Waiting2";
                break;
            case ENetworkConnectionStatus.NetError_HostNotFounded:
                text = "Network_State_HostNotFounded";
                break;
            case ENetworkConnectionStatus.NetError_BadAddress:
                text = "Network_State_BadAddress";
                break;
            case ENetworkConnectionStatus.NetError_DnsError:
                text = "Network_State_DnsError";
                break;
            case ENetworkConnectionStatus.NetError_ConnectionFailed:
                text = "Network_State_ConnectionFailed";
                break;
            case ENetworkConnectionStatus.NetError_SendDataFailed:
                text = "Network_State_SendDataFailed";
                break;
            case ENetworkConnectionStatus.NetError_InvalidURL:
                text = "Network_State_InvalidURL";
                break;
            case ENetworkConnectionStatus.NetError_AnswerNotRecognized:
                text = "Network_State_AnswerNotRecognized";
                break;
            case ENetworkConnectionStatus.NetError_ResourceNotFounded404:
                text = "Network_State_ResourceNotFounded404";
                break;
            case ENetworkConnectionStatus.NetError_HtmlAnswer:
                text = "Network_State_HtmlAnswer";
                break;
            case ENetworkConnectionStatus.NetError_TimeOut:
                text = "Network_State_TimeOut";
                break;
            case ENetworkConnectionStatus.NetError_WindowsMediaNotInstalled:
                text = "Network_State_DllNotFounded";
                break;
            case ENetworkConnectionStatus.NetError_File_OpenError:
                text = "Some file error";
                break;
            case ENetworkConnectionStatus.NetError_File_NotSupported:
            case ENetworkConnectionStatus.NetError_NotSupported:
                text = "Network_State_NotSupported";
                break;
            case ENetworkConnectionStatus.NetError_401InvalidLoginPass:
                text = "Connection lost";
                break;
            case ENetworkConnectionStatus.NetError_AbordConnection:
                text = "Network_State_ConnectionFailed";
                break;
            case ENetworkConnectionStatus.NetError_CannotFindActivePeers:
                text = "NetError_CannotFindActivePeers";
                break;
            case ENetworkConnectionStatus.NetError_AceNotInstalled:
                text = "NetError_AceNotInstalled";
                break;
            case ENetworkConnectionStatus.NetError_NoAdsOnly:
                text = "NetError_NoAdsOnly";
                break;
        }

        // Only matched states produce a key to localize; any other state returns "". For example,
        // Buffering at 40 with 3 peers gives the localized text plus " 40% (3 peers)", and
        // Buffering at 0 gets no percent.
        if (text != "")
        {
            text = Loc.g.GetString(text);
            if (state == ENetworkConnectionStatus.Buffering && buffering > 0)
                text += string.Format(" {0}%", buffering);
            if (peers > 0 && (state == ENetworkConnectionStatus.Buffering ||
                              state == ENetworkConnectionStatus.Connecting))
                text += string.Format(" ({0} peers)", peers);
        }

        return text;
    }

    /// <summary>
    /// Shared instance created at type initialization, which also subscribes it to the channel
    /// events.
    /// </summary>
    public static GraphStatus g_CurrentStatus = new GraphStatus();

    /// <summary>
    /// Static, so status changes from any instance raise this same event.
    /// </summary>
    public static event PlaybackStatusChangedHandler OnPlaybackStatusChanged;
}
