using System;
using System.Collections.Generic;
using BaseTypes;

namespace ExchangeHub
{
  /// <summary>
  /// Asks an OTT provider for the guide of one channel (channels flagged IsDynamicEpg) when the
  /// channel list shows it, at most once per RequestInterval.
  /// </summary>
  public class EpgInfoDymancDownloader
  {
    public static EpgInfoDymancDownloader _m = new EpgInfoDymancDownloader();
    public static TimeSpan RequestInterval = TimeSpan.FromMinutes(10);

    private readonly Dictionary<ChannelID, DateTime> m_LastRequest = new Dictionary<ChannelID, DateTime>();
    private readonly HashSet<ChannelID> m_Pending = new HashSet<ChannelID>();

    /// <summary>
    /// True while the guide of the channel is being fetched.
    /// </summary>
    public bool Request(Channel ch)
    {
      if (ch == null)
        return false;
      ChannelID id = ch.m_ID;
      lock (m_Pending)
      {
        if (m_Pending.Contains(id))
          return true;
        DateTime last;
        if (m_LastRequest.TryGetValue(id, out last) && DateTime.UtcNow - last < RequestInterval)
          return false;
        var p = Providers.ProvidersManager._m.FindProviderForDeviceID(id.m_DevID) as Providers.OTTBase.OTTBaseProvider;
        if (p == null)
          return false;
        m_LastRequest[id] = DateTime.UtcNow;
        m_Pending.Add(id);
        p.GetApiManager().RequestUpdateEpgChannel(id, OnUpdated);
        return true;
      }
    }

    private void OnUpdated(ChannelID id)
    {
      lock (m_Pending)
        m_Pending.Remove(id);
    }
  }
}
