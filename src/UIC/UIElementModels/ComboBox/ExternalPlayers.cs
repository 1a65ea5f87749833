namespace UIC.UIElementModels.ComboBox
{
  using System.Collections.Generic;
  using static TALSALIA.PlatformDepended;
  using DialogPanels;
  using NoPCL;

  /// <summary>
  /// UI element model of the combobox with external players.
  /// </summary>
  internal class ExternalPlayers : BaseModel
  {
    private string _ValueID;
    /// <summary>
    /// Keeps the ID the dialog opened with; GetValue always shows this one, so OK compares the new
    /// selection against it.
    /// </summary>
    private string _OrigenalID;

    // key = ID, value = caption
    private Dictionary<string, string> _PkgToCaption = new Dictionary<string, string>();

    /// <summary>
    /// Initializes a new instance of the <see cref="ExternalPlayers" /> class.
    /// </summary>
    /// <param name="context">Context.</param>
    /// Context: UI thread.
    public ExternalPlayers(BaseDlgPanel context) :
      base(context)
    {
      // The platform returns the package-to-caption map and sets the current package ID through
      // the out parameter.
      _PkgToCaption = PlatformDeviceInfo.GetExtPlayersListPkgToCaption(out _ValueID);
      _OrigenalID = _ValueID;
      CreateView(context, null);
      SetMinWidthID(ESetMinWidthIDParam.TextBoxWidth);
    }

    /// <summary>
    /// Handle of dialog's OK button.
    /// </summary>
    /// <returns>Result of changing on UI.</returns>
    /// Context: UI thread.
    public override EApplyDialogResult OnOK()
    {
      // The new ID is saved only when the shown text differs from the original caption; _ValueID
      // was already updated by OnChanged.
      EApplyDialogResult res = GetValue() == GetValueFromUI() ? EApplyDialogResult.NoChanged : EApplyDialogResult.ChangedNeedRefreshChannel;

      if (GetValue() != GetValueFromUI())
      {
        TALSALIA.Engines.Settings.EnginesSettings.ExternalPlayerPackageName = _ValueID;
      }

      return res;
    }

    /// <summary>
    /// Handles call from UI when value was changed.
    /// </summary>
    /// <param name="cur">The current value.</param>
    /// Context: UI thread. If need access to UI elements, it must calls over Control.Invoke
    public override void OnChanged(string cur)
    {
      // Captions map back to package IDs; when two captions are the same, the first package found
      // is taken.
      foreach (var item in _PkgToCaption.Keys)
      {
        if (_PkgToCaption[item] == cur)
        {
          _ValueID = item;
          break;
        }
      }
    }

    /// <summary>
    /// Gets the value.
    /// </summary>
    /// <returns>The current value.</returns>
    /// Context: UI thread.
    protected override string GetValue()
    {
      return _PkgToCaption.ContainsKey(_OrigenalID) ? _PkgToCaption[_OrigenalID] : "";
    }

    /// <summary>
    /// Gets the value name which uses for context and translation string access.
    /// </summary>
    /// <returns>Value name.</returns>
    /// Context: UI thread.
    protected override string GetValueName()
    {
      return "Options_EP";
    }

    /// <summary>
    /// Gets the caption.
    /// </summary>
    /// <returns>View caption.</returns>
    /// Context: UI thread.
    protected override string GetCaption()
    {
      return TALSALIA.Loc.g.GetString("External player");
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
      // An index that was never matched leaves current as it is, so the view picks its own
      // default.
      try
      {
        foreach (var it in _PkgToCaption.Keys)
        {
          if (it == _ValueID)
          {
            current = list.Count;
          }

          list.Add(_PkgToCaption[it]);
        }
      }
      catch
      {
      }
    }
  }
}
