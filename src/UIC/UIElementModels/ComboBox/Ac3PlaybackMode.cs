namespace UIC.UIElementModels.ComboBox
{
  using System;
  using TALSALIA.Customization;
  using TALSALIA.Engines;
  using TALSALIA.Engines.ProgEngine;
  using TALSALIA.Engines.Settings;
  using static TALSALIA.Loc;
  using static TALSALIA.PlatformDepended;
  using DialogPanels;
  using UIC.PopupDialogs;

  /// <summary>
  /// CompoBox with playback modes (EPlayerWay) for AC3
  /// </summary>
  internal class Ac3PlaybackMode : BaseModel
  {
    /// <summary>
    /// Replaced by the list built in the constructor; that list may be empty when no playback way
    /// is available.
    /// </summary>
    private BaseTypes.EPlayerWay[] _Modes = new BaseTypes.EPlayerWay[1];

    /// <summary>
    /// Initializes a new instance of the <see cref="Ac3PlaybackMode" /> class.
    /// </summary>
    /// <param name="context">UI context.</param>
    /// Context: UI thread.
    public Ac3PlaybackMode(BaseDlgPanel context) :
      base(context)
    {
      System.Collections.Generic.List<BaseTypes.EPlayerWay> l = new System.Collections.Generic.List<BaseTypes.EPlayerWay>();
      if ((UIC.Helpers.ShortFunctions.GetEngineCodecsCaps() & TALSALIA.Engines.ProgEngine.IEnginePlatformApi.EEngineCodecsCaps.FFmpegAC3) == TALSALIA.Engines.ProgEngine.IEnginePlatformApi.EEngineCodecsCaps.FFmpegAC3)
      {
        // Normal is offered only when the engine can decode AC3 with FFmpeg; if it is missing,
        // GetCurrentMode can still return Normal as its fallback.
        l.Add(BaseTypes.EPlayerWay.Normal);
      }

      if (GlobalCPC.IsLibVlcPossible)
      {
        l.Add(BaseTypes.EPlayerWay.LibVLC);
      }

      if (GlobalCPC.IsExternalPossible)
      {
        l.Add(BaseTypes.EPlayerWay.ExternalPlayer);
      }

      if (GlobalCPC.IsMPPlusPossible)
      {
        l.Add(BaseTypes.EPlayerWay.MediaPlayer);
      }

      if (GlobalCPC.IsProgDVBEnginePossible)
      {
        l.Add(BaseTypes.EPlayerWay.MediaPlayerPlusTS);
      }

      if (GlobalCPC.IsSpDifPossible)
      {
        l.Add(BaseTypes.EPlayerWay.AudioSPDIF);
      }

      if (PlatformDeviceInfo.IsMediaCodecsPossible())
      {
        l.Add(BaseTypes.EPlayerWay.MediaCodec);
      }

      if (GlobalCPC.IsExoplayerPossible)
      {
        l.Add(BaseTypes.EPlayerWay.ExoPlayer);
      }

      _Modes = l.ToArray();

      CreateView(context, null);
      SetMinWidthID(ESetMinWidthIDParam.TextBoxWidth);
    }

    /// <summary>
    /// Gets a value indicating whether... choice is more than single.
    /// </summary>
    /// <value><c>true</c> if [is more obe]; otherwise, <c>false</c>.</value>
    /// Context: WPF UI thread.
    public bool IsMoreObe()
    {
      return _Modes.Length > 1;
    }

    /// <summary>
    /// Gets the current selection mode.
    /// </summary>
    /// <returns>Playback way</returns>
    /// Context: WPF UI thread.
    public BaseTypes.EPlayerWay GetCurrentMode()
    {
      string cur = GetValueFromUI();

      foreach (BaseTypes.EPlayerWay playout in _Modes)
      {
        if (GetModeCaption(playout) == cur)
        {
          return playout;
        }
      }

      // Unmatched text, such as an empty box, counts as Normal.
      return BaseTypes.EPlayerWay.Normal;
    }

    /// <summary>
    /// Handles the value changed event of UI.
    /// </summary>
    /// <param name="v">The event source.</param>
    /// Context: WPF UI thread.
    public override void OnChanged(string v)
    {
      // Choosing SPDIF first puts back the saved mode, and SPDIF is selected only after the user
      // confirms the message box.
      if (GetCurrentMode() == BaseTypes.EPlayerWay.AudioSPDIF)
      {
        SetValue(GetModeCaption(EnginesSettings.Ac3PlaybackWay));
        MessageBox.ShowMessageBox(g.GetString("Caption_Confirmation"), g.GetString("It is posibility to output AC3"), SpdifPcmOkEvent, _Context.OwnerAppWindow);
      }
    }

    private void SpdifPcmOkEvent()
    {
      // Runs only when the user confirms, so SPDIF is never picked without that confirmation.
      SetValue(GetModeCaption(BaseTypes.EPlayerWay.AudioSPDIF));
    }

    /// <summary>
    /// Handle of dialog's OK button.
    /// </summary>
    /// <returns>Result of changing on UI.</returns>
    /// Context: UI thread.
    public override EApplyDialogResult OnOK()
    {
      // Parse UI. But if settings was changed at Wnd, UI combobox will not be changed
      if (GetCurrentMode() == EnginesSettings.Ac3PlaybackWay)
      {
        return EApplyDialogResult.NoChanged;
      }

      // Saves straight to the engine settings; the result tells the caller to restart the channel.
      EnginesSettings.Ac3PlaybackWay = GetCurrentMode();

      return EApplyDialogResult.ChangedNeedRefreshChannel;
    }

    /// <summary>
    /// Gets the value.
    /// </summary>
    /// <returns>Current value.</returns>
    /// Context: UI thread.
    protected override string GetValue()
    {
      return GetModeCaption(EnginesSettings.Ac3PlaybackWay);
    }

    /// <summary>
    /// Gets the value name which uses for context and translation string access.
    /// </summary>
    /// <returns>Value name.</returns>
    /// Context: UI thread.
    protected override string GetValueName()
    {
      return "Options_ac3Mode";
    }

    /// <summary>
    /// Gets the caption.
    /// </summary>
    /// <returns>View caption.</returns>
    /// Context: UI thread.
    protected override string GetCaption()
    {
      // Reuses the h.264 caption text and swaps either spelling of h.264 for AC3, so no separate
      // string is needed.
      return g.GetString("Playback way for h.264 channels").Replace("h.264", "AC3").Replace("H.264", "AC3");
    }

    /// <summary>
    /// Helper method, which can override for fill list of string items for popup menu.
    /// </summary>
    /// <param name="currentValue">The current value.</param>
    /// <param name="list">View fills the list.</param>
    /// <param name="current">The current selected item (index in list).</param>
    /// Context: UI thread.
    public override void OpenPopupMenuHelper(string currentValue, System.Collections.Generic.List<string> list, ref int current)
    {
      foreach (BaseTypes.EPlayerWay playout in _Modes)
      {
        string c = GetModeCaption(playout);
        if (c == currentValue)
        {
          current = list.Count;
        }

        list.Add(c);
      }
    }

    /// <summary>
    /// Gets the playback mode caption.
    /// </summary>
    /// <param name="m">The playback mode ID.</param>
    /// <returns>String caption.</returns>
    /// Context: It calls in playback engine Wnd context. So, It's a STATIC function (indeed).
    private static string GetModeCaption(BaseTypes.EPlayerWay m)
    {
      switch (m)
      {
        // Normal and SPDIF get AC3-specific captions; every other way uses the shared playback
        // mode caption.
        case BaseTypes.EPlayerWay.Normal:
          return g.GetString("As usual");
        case BaseTypes.EPlayerWay.AudioSPDIF:
          return g.GetString("Output SPDIF as PCM");
      }

      return PlaybackModesConsts.GetPlaybackModeCaption(m, EChannelCodecClass.None, false);
    }
  }
}
