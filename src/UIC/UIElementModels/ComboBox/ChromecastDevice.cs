namespace UIC.UIElementModels.ComboBox
{
  using System;
  using System.Collections.Generic;
  using TALSALIA.Engines;
  using static TALSALIA.PlatformDepended;
  using UIC.DialogPanels;

  /// <summary>
  /// UI element model - combo box with Chromecast cast devices list.
  /// </summary>
  internal class ChromecastDevice : BaseModel
  {
    private int _CurrentIndex;
    private List<ChromecastDeviceInfo> _List = new List<ChromecastDeviceInfo>();

    /// <summary>
    /// Initializes a new instance of the <see cref="ChromecastDevice" /> class.
    /// </summary>
    /// <param name="context">The view context.</param>
    /// Context: UI thread.
    public ChromecastDevice(BaseDlgPanel context) :
      base(context)
    {
      // The returned index marks the current device; a negative one means none is selected and
      // GetValue shows an empty string.
      _CurrentIndex = Chromecast.GetDevicesList(_List);
      CreateView(context, null);
      SetMinWidthID(ESetMinWidthIDParam.TextBoxWidth);
    }

    private string GetRCaption(ChromecastDeviceInfo r)
    {
      // The description is added after the name only when there is one, for example "Living room -
      // TV".
      return string.IsNullOrEmpty(r.Description) ? r.Name : (r.Name + " - " + r.Description);
    }

    /// <summary>
    /// Calls from UI to handle change event of combo box.
    /// </summary>
    /// <param name="v">The new (selected) value of combo box.</param>
    /// Context: UI thread.
    public override void OnChanged(string v)
    {
    }

    /// <summary>
    /// Gets current value.
    /// </summary>
    /// <returns>Current string value.</returns>
    /// Context: UI thread.
    protected override string GetValue()
    {
      return (_CurrentIndex < 0) ? "" : GetRCaption(_List[_CurrentIndex]);
    }

    /// <summary>
    /// Gets the value name which uses for context and translation string access.
    /// </summary>
    /// <returns>Value name.</returns>
    /// Context: UI thread.
    protected override string GetValueName()
    {
      return "Options_Chromecast";
    }

    /// <summary>
    /// Gets the view caption.
    /// </summary>
    /// <returns>Caption.</returns>
    /// Context: UI thread.
    protected override string GetCaption()
    {
      return TALSALIA.Loc.g.GetString("Device for cast");
    }

    /// <summary>
    /// Handle call from UI of button click for properties.
    /// </summary>
    /// Context: UI thread.
    public override void OnShowPopupDialog()
    {
      Chromecast.CastClick(true);
    }

    /// <summary>
    /// Reloads the device list and index after the cast dialog closes, so a new choice shows in the
    /// box.
    /// </summary>
    private void AfterDialog(object sender, EventArgs ar)
    {
      _CurrentIndex = Chromecast.GetDevicesList(_List);
      SetValue(GetValue());
    }
  }
}
