namespace UIC.UIElementModels.ComboBox
{
  using System;
  using System.Collections.Generic;
  using BaseTypes;
  using TALSALIA.Customization;
  using TALSALIA.Engines;
  using TALSALIA.Engines.ProgEngine;
  using UIC.DialogPanels;

  /// <summary>
  /// The UI element model that represented a combo box with the playback mode selection based on a channel type.
  /// </summary>
  internal class ChannelContextPlaybackWayCombobox : BaseModel
  {
    private string _Caption;
    private string _ToolTip;
    private BaseTypes.Channel _Channel;

    /// <summary>
    /// Filled once in the constructor; OK, value and popup all match the UI text against these
    /// captions, so two items with the same caption cannot be told apart and the first one wins.
    /// </summary>
    private List<ChannelTagItem> _Modes = new List<ChannelTagItem>();

    /// <summary>
    /// Initializes a new instance of the <see cref="ChannelContextPlaybackWayCombobox"/> class.
    /// </summary>
    /// <param name="context">The context.</param>
    /// <param name="channel">The channel (can be null).</param>
    /// <param name="caption">The caption.</param>
    /// <param name="tooltip">The tooltip.</param>
    public ChannelContextPlaybackWayCombobox(BaseDlgPanel context, BaseTypes.Channel channel, string caption, string tooltip = "") :
      base(context)
    {
      _Caption = caption;
      _ToolTip = tooltip;
      _Channel = channel;

      // A failure while collecting leaves whatever modes were added before it, so the combo box
      // still opens with a partial list instead of the dialog failing.
      try
      {
        CollectPossibleModesForChannel(_Modes, true, _Channel, TALSALIA.Engines.Settings.EChannelCodecClass.None);
      }
      catch
      { 
      }

      CreateView(context, null);

      SetMinWidthID(ESetMinWidthIDParam.TextBoxWidth);
    }

    /// <summary>
    /// Collects the possible modes for channel.
    /// </summary>
    /// <param name="tagList">The tag list.</param>
    /// <param name="isTS">if set to <c>true</c> [is TS].</param>
    /// <param name="channel">The channel.</param>
    /// <param name="codecType">Type of the codec.</param>
    public static void CollectPossibleModesForChannel(List<ChannelTagItem> tagList, bool isTS, BaseTypes.Channel channel, TALSALIA.Engines.Settings.EChannelCodecClass codecType)
    {
      // Normal is always the first item, whatever the platform or isTS value, so the list is never
      // empty.
      tagList.Add(new ChannelTagItem(EPlayerWay.Normal));
      if (isTS)
      {
        // MediaPlayer and ExoPlayer are offered for TS only when there is no channel or the
        // channel comes from a network device.
        if (channel == null || channel.m_ID.m_DevID.IsNetDevice)
        {
          if (GlobalCPC.IsMediaPlayerPossible)
          {
            tagList.Add(new ChannelTagItem(EPlayerWay.MediaPlayer));
          }

          if (GlobalCPC.IsExoplayerPossible)
          {
            tagList.Add(new ChannelTagItem(EPlayerWay.ExoPlayer));
          }
        }

        if (GlobalCPC.IsOpenMAXPossible)
        {
          if (isTS)
          {
            tagList.Add(new ChannelTagItem(EPlayerWay.OpenMAX));
          }
        }

        if (GlobalCPC.IsFFMpegPossible)
        {
          // On Apple platforms DirectShowDecoder takes the place of the FFmpeg software and
          // hardware items.
          if (GlobalCPC.IsAnyIOSPlatform || GlobalCPC.CpcPlatform == ECpcPlatform.macOS)
          {
            if (GlobalCPC.IsVideoToolboxPossible)
            {
              tagList.Add(new ChannelTagItem(EPlayerWay.Apple_VideoToolbox));
            }

            tagList.Add(new ChannelTagItem(EPlayerWay.DirectShowDecoder));
          }
          else
          {
            tagList.Add(new ChannelTagItem(EPlayerWay.FFmpegTvSoftware));
            if (GlobalCPC.IsFFMpegHardwarePossible)
            {
              tagList.Add(new ChannelTagItem(EPlayerWay.FFmpegTvHardware));
            }
          }
        }

        if (isTS)
        {
          if (GlobalCPC.IsMPPlusPossible)
          {
            tagList.Add(new ChannelTagItem(EPlayerWay.MediaPlayerPlusTS));
          }

          if (GlobalCPC.IsMPPlusHLSPossible)
          {
            tagList.Add(new ChannelTagItem(EPlayerWay.MediaPlayerPlusHls));
          }
        }

        // With a codec class, each codec from the platform list becomes its own item, captioned by
        // the codec name and tagged MediaCodec; with None a single generic MediaCodec item is
        // added.
        if (TALSALIA.PlatformDepended.PlatformDeviceInfo.IsMediaCodecsPossible())
        {
          if (codecType != TALSALIA.Engines.Settings.EChannelCodecClass.None)
          {
            List<string> codecs = TALSALIA.PlatformDepended.PlatformDeviceInfo.GetCodecList(codecType, true);
            if (codecs != null)
            {
              foreach (string c in codecs)
              {
                tagList.Add(new ChannelTagItem(codecType, c));
              }
            }
          }
          else
          {
            tagList.Add(new ChannelTagItem(EPlayerWay.MediaCodec));
          }
        }

        // A failing caps query only drops the Amcodec item and must not abort the rest of the
        // list.
        try
        {
          if ((UIC.Helpers.ShortFunctions.GetEngineCodecsCaps() & IEnginePlatformApi.EEngineCodecsCaps.Amcodec) == IEnginePlatformApi.EEngineCodecsCaps.Amcodec)
          {
            tagList.Add(new ChannelTagItem(EPlayerWay.Amcodec));
          }
        }
        catch
        { 
        }
      }
      else
      {
        if (GlobalCPC.IsFFMpegPossible)
        {
          tagList.Add(new ChannelTagItem(EPlayerWay.FFmpegTvSoftware));
        }

        if (TALSALIA.PlatformDepended.PlatformDeviceInfo.IsMediaCodecsPossible())
        {
          if (GlobalCPC.IsFFMpegPossible)
          {
            tagList.Add(new ChannelTagItem(EPlayerWay.FFmpegTvHardware));
          }

          tagList.Add(new ChannelTagItem(EPlayerWay.MediaCodec));
        }

        tagList.Add(new ChannelTagItem(EPlayerWay.MediaPlayer));
        if (GlobalCPC.IsExoplayerPossible)
        {
          tagList.Add(new ChannelTagItem(EPlayerWay.ExoPlayer));
        }
      }

      // These last items are appended for both TS and non-TS lists, so on Apple platforms
      // DirectShowDecoder can appear twice when the ProgDVB engine check also passes.
      if (GlobalCPC.IsExternalPossible)
      {
        tagList.Add(new ChannelTagItem(EPlayerWay.ExternalPlayer));
      }

      if (GlobalCPC.IsProgDVBEnginePossible && GlobalCPC.IsWin32WindowsCpcPlatform)
      {
        tagList.Add(new ChannelTagItem(EPlayerWay.DirectShowDecoder));
      }

      if (GlobalCPC.IsLibVlcPossible)
      {
        tagList.Add(new ChannelTagItem(EPlayerWay.LibVLC));
      }
    }

    /// <summary>
    /// Handle of dialog's OK button.
    /// </summary>
    /// <returns>Result of changing on UI.</returns>
    /// Context: UI thread.
    public override EApplyDialogResult OnOK()
    {
      // The selection is matched back to its item by caption text; if nothing matches, nothing is
      // changed.
      string cur = GetValueFromUI();
      foreach (var it in _Modes)
      {
        if (it.Caption == cur)
        {
          // Compared as a byte because the channel keeps its playback tag in that form.
          if (_Channel != null && (byte)it.Tag != _Channel.m_PlaybackTag)
          {
            PlaybackEnginesManager.SetPlaybackTagOfChannelAndSetChannel(new SetChannelParams(_Channel, false), it.Tag, true, false);
            return EApplyDialogResult.ChangedNeedRefreshChannel;
          }
          break;
        }
      }

      return EApplyDialogResult.NoChanged;
    }

    /// <summary>
    /// Gets the value.
    /// </summary>
    /// <returns>Current value.</returns>
    /// Context: UI thread.
    protected override string GetValue()
    {
      foreach (var it in _Modes)
      {
        if (it.IsCurrent(_Channel))
        {
          return it.Caption;
        }
      }

      // An empty string means no item matches the channel's current tag, so no entry shows as
      // selected.
      return "";
    }

    /// <summary>
    /// Gets the value name which uses for context and translation string access.
    /// </summary>
    /// <returns>Value name.</returns>
    /// Context: UI thread.
    protected override string GetValueName()
    {
      return "Options_Codecs";
    }

    /// <summary>
    /// Gets the caption.
    /// </summary>
    /// <returns>View caption.</returns>
    /// Context: UI thread.
    protected override string GetCaption()
    {
      return _Caption;
    }

    /// <summary>
    /// Gets the tool tip.
    /// </summary>
    /// <returns>View tool tip.</returns>
    /// Context: UI thread.
    protected override string GetToolTip()
    {
      return _ToolTip;
    }

    /// <summary>
    /// Helper method, which can override for fill list of string items for popup menu.
    /// </summary>
    /// <param name="currentValue">The current value.</param>
    /// <param name="list">View fills the list.</param>
    /// <param name="current">The current selected item (index in list).</param>
    /// Context: UI thread.
    public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
    {
      string cur = GetValueFromUI();

      foreach (var it in _Modes)
      {
        list.Add(it.Caption);
        if (cur == it.Caption)
        {
          current = list.Count - 1;
        }
      }
    }

    /// <summary>
    /// Helper class for store channel playback way in few forms.
    /// </summary>
    public class ChannelTagItem
    {
      internal EPlayerWay Tag;
      internal string Caption;

      private TALSALIA.Engines.Settings.EChannelCodecClass _WayID = TALSALIA.Engines.Settings.EChannelCodecClass.None;

      internal ChannelTagItem(EPlayerWay tag)
      {
        Tag = tag;
        Caption = PlaybackModesConsts.GetPlaybackModeCaption(tag, TALSALIA.Engines.Settings.EChannelCodecClass.None, false);
      }

      internal ChannelTagItem(TALSALIA.Engines.Settings.EChannelCodecClass wayID, string mediacodec)
      {
        Tag = EPlayerWay.MediaCodec;
        _WayID = wayID;
        Caption = mediacodec;
      }

      /// <summary>
      /// Only the tag is compared, so every per-codec MediaCodec entry and the generic one count as
      /// current at the same time.
      /// </summary>
      internal bool IsCurrent(BaseTypes.Channel ch)
      {
        switch (Tag)
        {
          default:
            return Tag == PlaybackEnginesManager.GetChannelPlaybackTag(ch, EPlayerWay.Normal);
        }
      }
    }
  }
}
