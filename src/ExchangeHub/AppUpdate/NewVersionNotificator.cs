namespace ExchangeHub.AppUpdate
{
  /// <summary>
  /// Keeps the newest version found on the site and tells the application (the handler given to
  /// Init) once about a version newer than the running one; kept on/off in the providers engine's
  /// ini file.
  /// </summary>
  public class NewVersionNotificator
  {
    private HistoryBaseDownloaderTask.NewVersionEventHandler m_Handler;
    private VersionParams m_Last = new VersionParams();
    // The version the user was told about, kept in the engine's ini under the platform's prefix
    // (InitParameters.LastVersionOnSiteCfgPrefix), so that a later start does not tell of it again.
    private string m_Notified
    {
      get { return NoPCL.PEMain.st?.peConfig.ReadString("Update", NoPCL.PEMain.st.InitParameters.LastVersionOnSiteCfgPrefix + "LastVersionOnSite", ""); }
      set { NoPCL.PEMain.st?.peConfig.WriteString("Update", NoPCL.PEMain.st.InitParameters.LastVersionOnSiteCfgPrefix + "LastVersionOnSite", value); }
    }

    public void Init(HistoryBaseDownloaderTask.NewVersionEventHandler handler)
    {
      m_Handler = handler;
    }

    public bool IsEnabled
    {
      get { return NoPCL.PEMain.st == null || NoPCL.PEMain.st.peConfig.ReadBool("Update", "NewVersionNotification", true); }
    }

    public void SetEnableState(bool enabled)
    {
      NoPCL.PEMain.st?.peConfig.WriteBool("Update", "NewVersionNotification", enabled);
    }

    /// <summary>
    /// The running version; with ignoreRunning false also not below a version the user was told
    /// about already.
    /// </summary>
    public VersionInfo GetLastNotInterestingVersion(bool ignoreRunning)
    {
      VersionInfo cur = new VersionInfo(NoPCL.PEMain.st != null ? NoPCL.PEMain.st.InitParameters.ApplicationVersion : null);
      if (ignoreRunning)
        return cur;
      VersionInfo notified = new VersionInfo(m_Notified);
      return notified > cur ? notified : cur;
    }

    public VersionParams GetLastVersionOnSite()
    {
      return m_Last;
    }

    public bool IsNewVersionAvailable()
    {
      return !string.IsNullOrEmpty(m_Last.LastVersionOnSite) && new VersionInfo(m_Last.LastVersionOnSite) > GetLastNotInterestingVersion(true);
    }

    public void AfterReceiveNewVersionData(VersionParams vp)
    {
      if (vp == null || string.IsNullOrEmpty(vp.LastVersionOnSite))
        return;
      if (new VersionInfo(vp.LastVersionOnSite) > new VersionInfo(m_Last.LastVersionOnSite))
        m_Last = vp;
      if (IsEnabled && IsNewVersionAvailable() && m_Notified != m_Last.LastVersionOnSite && m_Handler != null)
      {
        m_Notified = m_Last.LastVersionOnSite;
        VersionParams v = m_Last;
        TALSALIA.PlatformDepended.Sync.UIRunAsync(() => m_Handler(v));
      }
    }
  }
}
