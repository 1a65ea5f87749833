namespace UIC.UIElementModels.ComboBox
{
  using System;
  using TALSALIA.Customization;
  using TALSALIA.Engines;
  using TALSALIA.Engines.Settings;
  using static TALSALIA.Loc;
  using DialogPanels;

  /// <summary>
  /// ComboBox with TS modes for the engine
  /// </summary>
  internal class TimeshiftMode : BaseModel
  {
    // First is default
    private BaseEngine.ETimeshiftStoreType[] _Modes =
    {
      BaseEngine.ETimeshiftStoreType.Disabled,
      BaseEngine.ETimeshiftStoreType.Memory,
      BaseEngine.ETimeshiftStoreType.File
    };

    /// <summary>
    /// When the value has been changed
    /// </summary>
    /// Context: UI thread.
    public event OnValueChangedHandler ValueChanged;

    /// <summary>
    /// The handler prototype for value change event
    /// </summary>
    public delegate void OnValueChangedHandler();

    /// <summary>
    /// Initializes a new instance of the <see cref="TimeshiftMode" /> class.
    /// </summary>
    /// <param name="context">UI context</param>
    /// Context: UI thread.
    public TimeshiftMode(BaseDlgPanel context) :
      base(context)
    {
      // UWP targets cannot buffer to a file, so only Disabled and Memory are offered.
      if (GlobalCPC.CpcPlatform == ECpcPlatform.Windows_UWP_XBOX || GlobalCPC.CpcPlatform == ECpcPlatform.Windows_UWP_Win)
      {
        // not support file for UWP
        _Modes = new BaseEngine.ETimeshiftStoreType[]
        {
          BaseEngine.ETimeshiftStoreType.Disabled,
          BaseEngine.ETimeshiftStoreType.Memory
        };
      }

      CreateView(context, null);
      SetMinWidthID(ESetMinWidthIDParam.TextBoxWidth);
    }

    /// <summary>
    /// Get current TS store mode
    /// </summary>
    /// <returns>ETimeshiftStoreType value</returns>
    /// Context: WPF UI thread.
    public BaseEngine.ETimeshiftStoreType GetCurrentStoreMode()
    {
      string cur = GetValueFromUI();
      foreach (BaseEngine.ETimeshiftStoreType type in _Modes)
      {
        if (GetModeCaption(type) == cur)
        {
          return type;
        }
      }

      // Text that matches no caption, such as an empty box, is read as Disabled.
      return BaseEngine.ETimeshiftStoreType.Disabled;
    }

    /// <summary>
    /// Get current TS mode
    /// </summary>
    /// <returns>ETimeShiftMode value</returns>
    /// Context: WPF UI thread.
    public BaseEngine.ETimeShiftMode GetCurrentMode()
    {
      // Any kind of buffering, in memory or in a file, maps to single-channel time-shift; Disabled
      // maps to no buffer.
      return (GetCurrentStoreMode() == BaseEngine.ETimeshiftStoreType.Disabled) ? BaseEngine.ETimeShiftMode.NoBuffer : BaseEngine.ETimeShiftMode.OneChannel;
    }

    /// <summary>
    /// Update all value settings from settings class
    /// </summary>
    /// <param name="s">All settings</param>
    /// Context: WPF UI thread.
    public void UpdateValue(AllSettings s)
    {
      SetValue(GetModeCaption(s.TimeShift.m_TsStorageType));
      // Raises ValueChanged so listeners see the reloaded setting just as if the user had made the
      // change.
      OnChanged("");
    }

    /// <summary>
    /// Gets the value.
    /// </summary>
    /// <returns>Current value.</returns>
    /// Context: UI thread.
    protected override string GetValue()
    {
      // Always shows the saved engine setting, not what is selected in the box.
      return GetModeCaption(EnginesSettings.TimeShift.m_TsStorageType);
    }

    /// <summary>
    /// Gets the value name which uses for context and translation string access.
    /// </summary>
    /// <returns>Value name.</returns>
    /// Context: UI thread.
    protected override string GetValueName()
    {
      return "Options_TimeshiftMode";
    }

    /// <summary>
    /// Gets the caption.
    /// </summary>
    /// <returns>View caption.</returns>
    /// Context: UI thread.
    protected override string GetCaption()
    {
      return g.GetString(GetValueName());
    }

    /// <summary>
    /// When value was changed
    /// </summary>
    /// <param name="v">source of event</param>
    /// Context: UI thread.
    public override void OnChanged(string v)
    {
      if (ValueChanged != null)
      {
        ValueChanged();
      }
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
      foreach (BaseEngine.ETimeshiftStoreType type in _Modes)
      {
        string c = GetModeCaption(type);
        // Matched by caption text, so the selection index follows the current language.
        if (c == currentValue)
        {
          current = list.Count;
        }

        list.Add(c);
      }
    }

    /// <summary>
    /// Gets the store mode caption.
    /// </summary>
    /// <param name="m">The TS store mode.</param>
    /// <returns>String caption.</returns>
    private static string GetModeCaption(BaseEngine.ETimeshiftStoreType m)
    {
      switch (m)
      {
        case BaseEngine.ETimeshiftStoreType.Disabled:
          return g.GetString("TSMode_Disabled");
        case BaseEngine.ETimeshiftStoreType.Memory:
          return g.GetString("TSMode_InMemory");
        case BaseEngine.ETimeshiftStoreType.File:
          return g.GetString("TSMode_InFile");
      }

      return "";
    }
  }
}
