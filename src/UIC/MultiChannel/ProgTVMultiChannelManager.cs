/*
 * Keeps the list of playback panels (video or radio) for the owning app window and keeps it in
 * step with playback-mode changes reported by a detector. The constructor stores the instance in
 * the static _m and subscribes Main_OnVideoVideoRequest to the detector, and OnDestroy undoes both
 * the subscription and the detector. On each mode change that handler runs on the UI thread, picks
 * the left and right side modes, and then either closes the panel bound to the graph or creates or
 * reuses one through CreatePanelIfNeed. The same instance also serves as the PIP panels page, so
 * graph selection and removal requests from the base manager act on the same list. Resume,
 * suspend, rotate and resize calls are forwarded to every panel.
 */
using System;
using System.Collections.Generic;

namespace UIC.MultiChannel
{
  public class ProgTVMultiChannelManager : MultiChannelManagerBase, IMultiVideoWindowPage
  {
    /// <summary>
    /// Last constructed instance; static helpers such as PlaybackUI_LastPanelMode read it and fall
    /// back to a default while it is null.
    /// </summary>
    public static ProgTVMultiChannelManager _m;
    private AppWindows.AppWindow                OwnerAppWindow;
    private   PlaybackChannelTypeDetector       _PlaybackChannelTypeDetector;
    /// <summary>
    /// Ordered list of live panels: the first entry decides IsTvPlayback, and a new panel gets its
    /// position in this list as the index passed to Create.
    /// </summary>
    private   List<IPlaybackPanelBase>          _PlaybackPanels      = new List<IPlaybackPanelBase>();

    public ProgTVMultiChannelManager(AppWindows.AppWindow o)
    {
      _m = this;
      OwnerAppWindow = o;
      // The detector reports playback-mode changes to Main_OnVideoVideoRequest; OnDestroy removes
      // this subscription and calls Done on the detector.
      _PlaybackChannelTypeDetector = new PlaybackChannelTypeDetector(o, this);
      _PlaybackChannelTypeDetector.OnChannelTypePlaybackModeChange += Main_OnVideoVideoRequest;

      InitEvents();
    }

    public void OnDestroy()
    {
      _PlaybackChannelTypeDetector.OnChannelTypePlaybackModeChange -= Main_OnVideoVideoRequest;
      _PlaybackChannelTypeDetector.Done();

      DoneEvents();
    }

    /// <summary>
    /// Right side mode most recently passed to CreatePanelIfNeed; it stays NoneExt2 until the first
    /// panel request.
    /// </summary>
    public RightSide.ERightSideMode LastPanelMode = RightSide.ERightSideMode.NoneExt2;
    /// <summary>
    /// Returns NoneExtOrRadio while no manager has been constructed, otherwise that instance's
    /// LastPanelMode.
    /// </summary>
    public static RightSide.ERightSideMode PlaybackUI_LastPanelMode()
    {
      if (_m == null)
      {
        return RightSide.ERightSideMode.NoneExtOrRadio;
      }
      return _m.LastPanelMode;
    }
    /// <summary>
    /// Acts only if panel is in the list and bound to gr, and returns false otherwise. If the graph
    /// storage holds no non-empty graph for gr, the full closing path of the mode handler runs with
    /// mode None, which may also switch the UI. Otherwise only this panel is closed.
    /// </summary>
    public bool RemoveGraphIfNeed(IPlaybackPanelBase panel, BaseEngine.GraphID gr)
    {
      bool bExist = false;
      foreach (var a in _PlaybackPanels)
      {
        if (a == panel)
        {
          if (a.GetGraphID().Equals(gr))
          {
            bExist = true;
          }
        }
      }
      if (!bExist)
      {
        return false;
      }

      if (!TALSALIA.Engines.MultiChannel.GraphDescriptionListStorage._m.IsPresentNotEmptyGraphs(gr))
      {
        Main_OnVideoVideoRequest(BaseEngine.EChannelTypePlaybackMode.None, false, gr);
      }
      else
      {
        ClosePanel(panel);
      }
      return true;
    }

    /// <summary>
    /// For a non-zero channel, each panel first resets its surface and then receives the current
    /// channel with useEngine false.
    /// </summary>
    public void OnNotEngineSetChannel(bool notZerroChannel)
    {
      if (notZerroChannel)
      {
        BaseTypes.Channel ch = TALSALIA.Engines.CurrentChannelStore.UI_GetCurrent_Channel();
        for (int i = 0; i < _PlaybackPanels.Count; i++)
        {
          _PlaybackPanels[i].ResetOfSurface();
          _PlaybackPanels[i].IBaseMultiChannelVideoWindow_OnSetChannel(ch, false);
        }
      }
    }
    /// <summary>
    /// Queued on the UI thread; if panel is still listed it gets secondary index 0 and the others
    /// get 1, 2, … in list order. Example: with panels A, B, C and B selected, A gets 1, B gets 0
    /// and C gets 2.
    /// </summary>
    public void SelectPlaybackPanel(IPlaybackPanelBase panel)
    {
      TALSALIA.PlatformDepended.Sync.UIRunAsync(delegate ()
        {
          if (_PlaybackPanels.IndexOf(panel) >= 0)
                    {
                      int index2 = 1;
                      for (int i = 0; i < _PlaybackPanels.Count; i++)
                      {
                        var p = _PlaybackPanels[i];
                        p.SetIndex2(_PlaybackPanels[i] == panel ? 0 : index2++);
                      }
                    }
        });
    }

    /// <summary>
    /// Clicks are offered to panels only on Windows or iOS platforms, and the first panel that
    /// accepts one ends the search; on other platforms the result is false.
    /// </summary>
    public bool TryPipWindowClick(double X, double Y, bool LongClick)
    {
      if (TALSALIA.Customization.GlobalCPC.IsAnyWindowsCpcPlatform || TALSALIA.Customization.GlobalCPC.IsAnyIOSPlatform)
      {
        foreach (var a in _PlaybackPanels)
        {
          if (a.TryPipWindowClick(X, Y, LongClick))
          {
            return true;
          }
        }
      }
      return false;
    }
    /// <summary>
    /// Handles playback-mode changes and blocks the caller until the UI thread has finished.
    /// notChangeUI suppresses the side-mode switches, but panels are still created or closed.
    /// </summary>
    private void Main_OnVideoVideoRequest(BaseEngine.EChannelTypePlaybackMode mode, bool notChangeUI, BaseEngine.GraphID graphID)
    {
      TALSALIA.PlatformDepended.Sync.UIRunSyncAndWait(delegate ()
        {
                try
                {
                  LeftSide.ELeftSideMode leftMode = OwnerAppWindow.IUIMainApi_GetMenuMode();
                  // No left panel yet (a channel restored at start): nothing to keep on the left.
                  if (leftMode == LeftSide.ELeftSideMode.Unknow)
                    leftMode = LeftSide.ELeftSideMode.None;
                  DialogPanels.DlgPanelInitParams dlgInitParams = OwnerAppWindow.LeftSideManager.CurrentMenuPanelParam;

                  // While the right side shows the scheduler or the channel relations view, the
                  // left side is forced to None.
                  if (OwnerAppWindow.IUIMainApi_VideoPanel_GetMode()  ==   RightSide.ERightSideMode.Scheduler  ||
                      OwnerAppWindow.IUIMainApi_VideoPanel_GetMode()  ==   RightSide.ERightSideMode.ChannelsRelations)
                  {
                    leftMode = LeftSide.ELeftSideMode.None;
                  }
                  switch (mode)
                  {
                  case BaseEngine.EChannelTypePlaybackMode.None:
                    // Closing: unless the caller or the customization flag suppresses it, and
                    // unless the right side is already NoneExt2 or NoneNone, the UI returns to
                    // NoneExtOrRadio. An empty left side is first filled with the channel list, or
                    // with other sources in movies mode. The graph's panel is closed in every
                    // case.
                    if (!notChangeUI && !TALSALIA.Customization.Manager.Current.IsUicFlag(TALSALIA.Customization.BaseCustom.EUicFlag.NotSetChannelListAfterCloseChannel))
                    {
                      var m = OwnerAppWindow.IUIMainApi_VideoPanel_GetMode();
                      if (m != RightSide.ERightSideMode.NoneExt2 && m != RightSide.ERightSideMode.NoneNone)
                      {
                        if (leftMode == LeftSide.ELeftSideMode.None)
                        {
                          leftMode = OwnerAppWindow.LeftSideManager.MoviesMode.bMoviesMode ? LeftSide.ELeftSideMode.OtherSources : LeftSide.ELeftSideMode.ChannelList_TvRadio;
                        }
                        OwnerAppWindow.IUIMainApi_SwitchMode(leftMode, RightSide.ERightSideMode.NoneExtOrRadio, dlgInitParams);
                      }
                    }
                    var panel = FindPanel(graphID);
                    if (panel != null)
                    {
                      ClosePanel(panel);
                    }
                    break;
                  case BaseEngine.EChannelTypePlaybackMode.RadioChannel:
                  case BaseEngine.EChannelTypePlaybackMode.AudioFile:
                    // Radio channels and audio files share a radio panel in RadioOnTop2 mode, and
                    // the panel exists before the mode switch happens.
                    CreatePanelIfNeed(true, RightSide.ERightSideMode.RadioOnTop2, graphID);
                    if (!notChangeUI)
                    {
                      OwnerAppWindow.IUIMainApi_SwitchMode(leftMode, RightSide.ERightSideMode.RadioOnTop2, dlgInitParams);
                    }
                    break;
                  case BaseEngine.EChannelTypePlaybackMode.TVChannel:
                  case BaseEngine.EChannelTypePlaybackMode.VideoFile:
                          // With close-after-set-channel enabled and video shown inside the app, a
                          // channel list, VOD info or VOD page on the left is hidden.
                          if (Options.CloseListAfterSetChannel == Options.ECloseListAfterSetChannelMode.Close)
                            {
                              if (TALSALIA.Engines.Main.IsVideoInApp)
                              {
                                if (leftMode == LeftSide.ELeftSideMode.ChannelList_TvRadio  ||
                                    leftMode == LeftSide.ELeftSideMode.VODInfo              ||
                                    leftMode == LeftSide.ELeftSideMode.VOD)
                                {
                                  leftMode = LeftSide.ELeftSideMode.None;
                                }
                              }
                            }
                            // Full-screen mode always clears the left side, whatever was chosen
                            // above.
                            if (OwnerAppWindow.DisplayState.bAllScreenMode)
                          {
                                leftMode = LeftSide.ELeftSideMode.None;
                            }
                      
                          // When nothing stays on the left, the switch uses fresh init params with
                          // no animation instead of the current menu's params.
                          if (leftMode == LeftSide.ELeftSideMode.None)
                          {
                            dlgInitParams = new UIC.DialogPanels.DlgPanelInitParams(UIC.Managers.AnimationManager.EEffect.NoAnimation);
                          }
                    // In MMTV_ChannelList mode the panel is still created or reused, but the side
                    // modes and OSD are left untouched.
                    if (OwnerAppWindow.RightSideManager.RightSideMode != RightSide.ERightSideMode.MMTV_ChannelList)
                    {
                      CreatePanelIfNeed(false, RightSide.ERightSideMode.Video2, graphID);
                      if (!notChangeUI)
                      {
                        OwnerAppWindow.IUIMainApi_SwitchMode(leftMode, RightSide.ERightSideMode.Video2, dlgInitParams);

                        // For video files the OSD info panel is shown after the switch, provided
                        // an OSD exists.
                        if (mode == BaseEngine.EChannelTypePlaybackMode.VideoFile)
                        {
                          if (OwnerAppWindow.OSD != null)
                          {
                            OwnerAppWindow.OSD.OnManualShowInfoPanel(true);
                          }
                        }
                      }
                    }
                    else
                    {
                      CreatePanelIfNeed(false,RightSide.ERightSideMode.Video2, graphID);
                    }
                    break;
                }
              }
              catch
              {
              }
            });
    }
    public void OnResizeMainLayout()
    {
      foreach (var a in _PlaybackPanels)
      {
        a.OnResizeMainLayout();
      }
    }

    /// <summary>
    /// True only when at least one panel exists and the first panel reports TV.
    /// </summary>
    public bool IsTvPlayback
    {
      get
      {
        lock (this)
        {
          return _PlaybackPanels.Count > 0 && _PlaybackPanels[0].IsTV();
        }
      }
    }
    public bool IsPlayback
    {
      get
      {
        lock (this)
        {
          return _PlaybackPanels.Count > 0;
        }
      }
    }
    /// <summary>
    /// Reuses or creates a panel for graphID under the lock and always returns true. With
    /// bSupportMultiChannel2, panels bound to other graphs of the same media-player kind are
    /// skipped, so several graphs can each keep a panel. The first matching panel of the right kind
    /// is rebound to graphID and updated in place.
    /// </summary>
    public bool CreatePanelIfNeed(bool isRadio, RightSide.ERightSideMode m, BaseEngine.GraphID graphID)
    {
      lock (this)
      {
        LastPanelMode = m;
        // Captured before any change, so IsTvPlaybackChanged below fires only when adding a panel
        // flips the TV state.
        bool bOldTV   = this.IsTvPlayback;
        for (int i = 0; i < _PlaybackPanels.Count; i++)
        {
          if (TALSALIA.Customization.GlobalCPC.bSupportMultiChannel2)
          {
            if (!_PlaybackPanels[i].GetGraphID().Equals(graphID))
            {
              if (graphID.IsMediaPlayer == _PlaybackPanels[i].GetGraphID().IsMediaPlayer)
              {
                continue;
              }
            }
          }

          // IsTV equal to isRadio means the panel is of the other kind, for example a TV panel
          // when radio is requested, so it is closed and the search goes on.
          if (_PlaybackPanels[i].IsTV()  == isRadio)
          {
            ClosePanel(_PlaybackPanels[i]);
            continue;
          }
          _PlaybackPanels[i].SetGraphID(graphID);
          _PlaybackPanels[i].OnUpdateInPlaceOfCreate();
          return true;
        }

        // No panel could be reused, so the window builds one of the requested kind, which is
        // created with its future list index and then appended.
        var panel = OwnerAppWindow.CreatePlaybackPanel(isRadio);
        panel.Create(graphID, _PlaybackPanels.Count);
        _PlaybackPanels.Add(panel);

        if (this.IsTvPlayback != bOldTV && this.IsTvPlaybackChanged != null)
        {
          IsTvPlaybackChanged();
        }
      }
      return true;
    }
    public NoPCL.SimpleEventHandler IsTvPlaybackChanged;


    /// <summary>
    /// Returns the first panel bound to graphID, or null if there is none.
    /// </summary>
    private IPlaybackPanelBase FindPanel(BaseEngine.GraphID graphID)
    {
      foreach (var a in _PlaybackPanels)
      {
        if (a.GetGraphID().Equals(graphID))
        {
          return a;
        }
      }
      return null;
    }
    /// <summary>
    /// Removes and destroys p. When the last panel goes, the background is refreshed for the
    /// current right side mode and IsTvPlaybackChanged is raised. Nothing happens on an empty list,
    /// and unlike CloseAllPanels this method takes no lock itself.
    /// </summary>
    public void ClosePanel(IPlaybackPanelBase  p)
    {
      if (_PlaybackPanels.Count > 0)
      {
        _PlaybackPanels.Remove(p);
        p.Destroy();
        if (_PlaybackPanels.Count == 0)
        {
          OwnerAppWindow.BackgroudManager_OnChangeMode(OwnerAppWindow.IUIMainApi_VideoPanel_GetMode());

          if (this.IsTvPlaybackChanged != null)
          {
            IsTvPlaybackChanged();
          }
        }
      }
    }
    /// <summary>
    /// Destroys every panel and then clears the list in one step, refreshing the background and
    /// raising IsTvPlaybackChanged once; an empty list is left alone.
    /// </summary>
    public void CloseAllPanels()
    {
      lock (this)
      {
        if (_PlaybackPanels.Count > 0)
        {
          for (int i = 0; i < _PlaybackPanels.Count; i++)
          {
            _PlaybackPanels[i].Destroy();
          }
          _PlaybackPanels.Clear();
          OwnerAppWindow.BackgroudManager_OnChangeMode(OwnerAppWindow.IUIMainApi_VideoPanel_GetMode());
          if (this.IsTvPlaybackChanged != null)
          {
            IsTvPlaybackChanged();
          }
        }
      }
    }


    /// <summary>
    /// Lifecycle calls are forwarded to every panel under the lock; the value each panel returns
    /// from OnResume is ignored.
    /// </summary>
    public void OnResume()
    {
      lock (this)
      {
        foreach (var a in _PlaybackPanels)
        {
          a.OnResume();
        }
      }
    }
    public void OnSuspend()
    {
      lock (this)
      {
        foreach (var a in _PlaybackPanels)
        {
          a.OnSuspend();
        }
      }
    }
    public void OnRotate()
    {
      lock (this)
      {
        foreach (var a in _PlaybackPanels)
        {
          a.OnRotate();
        }
      }
    }

    /// <summary>
    /// Background recording gets a separate page that only tracks graph IDs and has no panels.
    /// </summary>
    public override IMultiVideoWindowPage IMultiChannelCreator_CreateBackgroundRecordPage(MultiChannelManagerBase m, MultiVideoWindowPageOwner multiVideoWindowPageOwner)
    {
      return new FtvBackgroundRecordPage();
    }

    /// <summary>
    /// Page of bare items for background-recorded graphs: items ignore channel changes and the page
    /// never selects a graph.
    /// </summary>
    class FtvBackgroundRecordPage : IMultiVideoWindowPage
    {
      class Item : IBaseMultiChannelVideoWindow
      {
        public BaseEngine.GraphID GraphID;

        public Item(BaseEngine.GraphID graphID)
        {
          GraphID = graphID;
        }

        public BaseEngine.GraphID IBaseMultiChannelVideoWindow_GetGraphID()
        {
          return GraphID;
        }
        public  void IBaseMultiChannelVideoWindow_OnSetChannel(BaseTypes.Channel ch, bool useEngine)
        {
        }
      }
      private List<Item> _List = new List<Item>();

      public void AddGraph(BaseEngine.GraphDescription descr)
      {
        _List.Add(new Item(descr.m_GraphID));
      }
      public List<IBaseMultiChannelVideoWindow> GetVideoWindows()
      {
        List<IBaseMultiChannelVideoWindow> a = new List<IBaseMultiChannelVideoWindow>();
        foreach (var q in _List)
        {
          a.Add(q);
        }
        return a;
      }

      public bool IMultiVideoWindowPage_SelectGraphOnPage(BaseEngine.GraphID current)
      {
        return false;
      }
      /// <summary>
      /// Removes the first item bound to gr and returns true, or returns false if none matches.
      /// </summary>
      public bool IMultiVideoWindowPage_RemoveGraphIfNeed(BaseEngine.GraphID gr)
      {
        for (int i = 0; i < _List.Count; i++)
        {
          if (_List[i].GraphID.Equals(gr))
          {
            _List.RemoveAt(i);
            return true;
          }
        }
        return false;
      }
    }
    public interface IPlaybackPanelBase : IBaseMultiChannelVideoWindow
    {
      void Create(BaseEngine.GraphID graphID, int index);
      bool IsTV();
      void Destroy();
      bool OnResume();
      void OnSuspend();
      void OnRotate();
      bool TryPipWindowClick(double X, double Y, bool LongClick);
      void OnResizeMainLayout();
      void SetIndex2(int index);
      void ResetOfSurface();
      void OnUpdateInPlaceOfCreate();
      void SetGraphID(BaseEngine.GraphID grID);
      BaseEngine.GraphID GetGraphID();
      void UpdatePipstate(bool fullscreen);
      void RemoveVideoPanel();
    }
    /// <summary>
    /// The PIP panels page is this manager itself, so the base manager's page calls operate on
    /// _PlaybackPanels.
    /// </summary>
    public override IMultiVideoWindowPage IMultiChannelCreator_CreatePipPanelsPage(MultiChannelManagerBase m, MultiVideoWindowPageOwner multiVideoWindowPageOwner)
    {
      return this;
    }
    /// <summary>
    /// Empty: panels enter the list only through CreatePanelIfNeed.
    /// </summary>
    public void AddGraph(BaseEngine.GraphDescription descr)
    {
    }
    /// <summary>
    /// Returns a new list, so callers cannot add or remove panels through it.
    /// </summary>
    public List<IBaseMultiChannelVideoWindow> GetVideoWindows()
    {
      List<IBaseMultiChannelVideoWindow> a = new List<IBaseMultiChannelVideoWindow>();
      a.AddRange(_PlaybackPanels);
      return a;
    }

    /// <summary>
    /// Selects the first panel whose graph matches current through the queued SelectPlaybackPanel
    /// and returns true at once, or returns false if none matches.
    /// </summary>
    public bool IMultiVideoWindowPage_SelectGraphOnPage(BaseEngine.GraphID current)
    {
      foreach (var q in _PlaybackPanels)
      {
        if (q.IBaseMultiChannelVideoWindow_GetGraphID().Equals(current))
        {
          SelectPlaybackPanel(q);
          return true;
        }
      }
      return false;
    }
    /// <summary>
    /// Finds the panel for gr first. Then, on the UI thread and waiting for it, the panel's video
    /// view is removed before RemoveGraphIfNeed closes that panel or the whole playback. Returns
    /// true whenever a panel was found.
    /// </summary>
    public bool IMultiVideoWindowPage_RemoveGraphIfNeed(BaseEngine.GraphID gr)
    {
      IPlaybackPanelBase panel = null;

      foreach (var a in _PlaybackPanels)
      {
        if (a.GetGraphID().Equals(gr))
        {
          panel = a;
          break;
        }
      }
      if (panel == null)
      {
        return false;
      }

      TALSALIA.PlatformDepended.Sync.UIRunSyncAndWait(delegate ()
        {
          try
          {
            if (panel != null)
            {
              panel.RemoveVideoPanel();
              RemoveGraphIfNeed(panel, gr);
            }
          }
          catch
          {
          }
        });
      return true;

    }

    public override void RemoveEmptyBlackPanel()
    {
    }

    public static bool bNeedSkipSwitchMode;
  }
}
