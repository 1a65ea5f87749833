namespace UIC.UIElementModels.ComboBox
{
  using System;
  using System.Collections.Generic;
  using TALSALIA.Customization;
  using TALSALIA.Engines;
  using TALSALIA.Engines.ProgEngine;
  using static TALSALIA.Loc;
  using DialogPanels;
  using UIC.PopupDialogs;

  /// <summary>
  /// The UI element model that representing a combo box with codec selection from the WinCodec type class.
  /// </summary>
  internal class CodecCombobox : BaseModel
  {
    private string _Caption;
    private string _ToolTip;
    private string _CurrentID;
    private string _CurrentCodecCaption;
    private WinCodec _Codec;

    /// <summary>
    /// When set, OK reports no change and leaves the codec ID as it is, letting another part of the
    /// dialog apply it.
    /// </summary>
    public bool bNotSetValueInOK = false;

    /// <summary>
    /// The codecs list
    /// </summary>
    public Dictionary<string, string> _CodecsList = new Dictionary<string, string>();

    /// <summary>
    /// Initializes a new instance of the <see cref="CodecCombobox" /> class.
    /// </summary>
    /// <param name="context">View context.</param>
    /// <param name="codec">Codec type from CPC.Engines.ProgEngine.WinCodec.</param>
    /// <param name="caption">UI caption.</param>
    /// <param name="tooltip">Tool tip caption.</param>
    /// Context: UI thread.
    public CodecCombobox(BaseDlgPanel context, WinCodec codec, string caption, string tooltip = "") :
      base(context)
    {
      _Caption = caption;
      _ToolTip = tooltip;
      _Codec = codec;

      try
      {
        if (EnginePlatformApiCPCImp.GetEnginePlatformApi() != null)
        {
          // The engine fills the list and returns the current ID, which is written to both the
          // model and the codec object.
          _CurrentID = codec.ID = EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi.EnAPI_EnumCodecs(_Codec.Type, _CodecsList);

          if (ReferenceEquals(codec, WinCodec.VideoRenderer))
          {
            Dictionary<string, string> renderList = new Dictionary<string, string>();

            // Modify "VideoRenderer" list for hints
            foreach (KeyValuePair<string, string> item in _CodecsList)
            {
              string text = item.Value;
              // Renderer hints are added only outside Windows_ProgDVB; the same check puts the
              // caption on top in IsCaptionOnTop.
              if (GlobalCPC.CpcPlatform != ECpcPlatform.Windows_ProgDVB)
              {
                switch (text)
                {
                  case "VMR7":
                    text += ": " + g.GetString("VideoRendererHintVMR7");
                    break;
                  case "VMR9":
                    text += ": " + g.GetString("VideoRendererHintVMR9");
                    break;
                  case "VMR9+":
                    text += ": " + g.GetString("VideoRendererHintVMR9Custom");
                    break;
                  case "EVR":
                    text += ": " + g.GetString("VideoRendererHintEVR");
                    break;
                  case "EVR+":
                    text += ": " + g.GetString("VideoRendererHintEVRCustom");
                    break;
                  case "MPC":
                    text += ": " + g.GetString("VideoRendererHintMPC");
                    break;
                }
              }

              // Renderers whose caption contains "mad" are marked not installed when the OS
              // wrapper does not report them as supported.
              if (text.ToLower().IndexOf("mad") >= 0)
              {
                if ((EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi.OsWrapper.EnAPI_Video_GetRenderSupportedCaps(item.Key) & BaseEngine.EVideoRenderCaps.VRC_Supported) != BaseEngine.EVideoRenderCaps.VRC_Supported)
                {
                  text += " (" + TALSALIA.Loc.g.GetString("Not installed") + ")";
                }
              }

              renderList[item.Key] = text;
            }

            _CodecsList = renderList;
          }
          else
          {
            // The all-zero GUID means no codec, so it is shown as the localized "None" both for
            // the current ID and in the list.
            if (codec.ID == "00000000-0000-0000-0000-000000000000")
            {
              codec.ID = g.GetString("None");
            }

            // Keys and values are copied out first because the dictionary is cleared and refilled
            // under the same keys.
            List<string> keysList = new List<string>();
            List<string> valuesList = new List<string>();
            keysList.AddRange(_CodecsList.Keys);
            valuesList.AddRange(_CodecsList.Values);
            _CodecsList.Clear();
            for (int ii = 0; ii < keysList.Count; ii++)
            {
              string codecName = valuesList[ii];
              if (codecName == "00000000-0000-0000-0000-000000000000")
              {
                codecName = g.GetString("None");
              }

              _CodecsList[keysList[ii]] = codecName;
            }
          }

          // An empty list still gets a single "None" entry under an empty key, so the box always
          // has something to select.
          if (_CodecsList.Count == 0)
          {
            _CodecsList.Add("", g.GetString("None"));
          }
          else if (_CurrentID != null)
          {
            _CodecsList.TryGetValue(_CurrentID, out _CurrentCodecCaption);
          }
        }
        else
        {
          _CurrentID = "";
        }
      }
      catch
      {
      }

      CreateView(context, null);
      SetMinWidthID(ESetMinWidthIDParam.TextBoxLongWidth);
    }

    /// <summary>
    /// Updates the value on UI.
    /// </summary>
    /// Context: UI thread.
    public override void UpdateValue()
    {
      // When _CurrentID is not in the list the caption becomes null, so the value shown is null.
      _CodecsList.TryGetValue(_CurrentID, out _CurrentCodecCaption);
      _View.SetValue(GetValue());
    }

    /// <summary>
    /// Sets the value by ID.
    /// </summary>
    /// <param name="id">The codec ID.</param>
    /// Context: UI thread.
    public void SetValueByID(string id)
    {
      _CurrentID = id;
      _CodecsList.TryGetValue(_CurrentID, out _CurrentCodecCaption);
      SetValue(_CurrentCodecCaption);
    }

    /// <summary>
    /// Determines is caption on top.
    /// </summary>
    /// <returns><c>true</c> if caption is on top.</returns>
    public override bool IsCaptionOnTop()
    {
      return ReferenceEquals(_Codec, WinCodec.VideoRenderer) && GlobalCPC.CpcPlatform != ECpcPlatform.Windows_ProgDVB;
    }

    /// <summary>
    /// Determines whether need show properties button.
    /// </summary>
    /// <returns><c>true</c> the properties button is need.</returns>
    /// Context: UI thread.
    public override bool IsNeedPropertiesButton()
    {
      return _Codec != null && _Codec.Type != WinCodec.Demultiplexor.Type &&
        _Codec.Type != WinCodec.AudioRenderer.Type && _Codec.Type != WinCodec.AudioAC3Renderer.Type;
    }

    /// <summary>
    /// Calls from UI for handle click on properties button.
    /// </summary>
    /// Context: UI thread.
    public override void OnOptionsButtonClick()
    {
      IEnginePlatformApi api = EnginePlatformApiCPCImp.GetEnginePlatformApi();
      if (api != null)
      {
        string id = FindCurrentID();
        api.EnAPI_ShowCodecProperties(IntPtr.Zero, false, GetValueFromUI(), id);
      }
    }

    /// <summary>
    /// Gets the ID of selected codec.
    /// </summary>
    /// <returns>Codec ID.</returns>
    public string GetID()
    {
      return FindCurrentID();
    }

    /// <summary>
    /// Handle of dialog's OK button.
    /// </summary>
    /// <returns>Result of changing on UI.</returns>
    /// Context: UI thread.
    public override EApplyDialogResult OnOK()
    {
      if (bNotSetValueInOK)
      {
        return EApplyDialogResult.NoChanged;
      }

      string cur = FindCurrentID();
      // The stored ID may hold the localized "None" from the constructor; it is turned back into
      // the zero GUID before comparing with the selection.
      string oriI = _Codec.ID == TALSALIA.Loc.g.GetString("None") ? "00000000-0000-0000-0000-000000000000" : _Codec.ID;

      if (oriI == cur)
      {
        return EApplyDialogResult.NoChanged;
      }

      // The change is only recorded in the codec object here; the caller restarts the channel
      // because of the result returned.
      _Codec.ID = cur;
      return EApplyDialogResult.ChangedNeedRefreshChannel;
    }

    /// <summary>
    /// Finds the current selected codec ID.
    /// </summary>
    /// <returns>Codec ID.</returns>
    private string FindCurrentID()
    {
      string cur = GetValueFromUI();

      foreach (var it in _CodecsList)
      {
        if (it.Value == cur)
        {
          return it.Key;
        }
      }

      // An empty string means the shown text matches no caption in the list.
      return "";
    }

    /// <summary>
    /// Gets the value (codec name).
    /// </summary>
    /// <returns>Codec name.</returns>
    /// Context: UI thread.
    protected override string GetValue()
    {
      return _CurrentCodecCaption;
    }

    /// <summary>
    /// Gets the value name which uses for context and translation string access.
    /// </summary>
    /// <returns>Value name.</returns>
    /// Context: UI thread.
    protected override string GetValueName()
    {
      return "Options_" + _Codec.Type;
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
    /// Helper method for fill popup menu.
    /// </summary>
    /// <param name="currentValue">Current value.</param>
    /// <param name="list">Filled in list.</param>
    /// <param name="current">Current selection index.</param>
    /// Context: UI thread.
    public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
    {
      string cur = GetValueFromUI();

      foreach (var it in _CodecsList)
      {
        list.Add(it.Value);
        if (cur == it.Value)
        {
          current = list.Count - 1;
        }
      }
    }
  }
}
