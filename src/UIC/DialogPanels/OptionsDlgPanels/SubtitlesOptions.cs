/*
 * Builds the subtitles page. Three preferred-language combos (indexes 0 to 2) are always created.
 * The display time, scale, font, colors, background rectangle and transparency controls appear
 * only when the engine check passes, so they may be null. Simple mode hides everything except the
 * first language combo and the always-present controls, then asks the left menu to lay itself out
 * again.
 */
namespace UIC.DialogPanels.OptionsDlgPanels
{
  using static TALSALIA.Loc;
  using static TALSALIA.PlatformDepended;
  using UIC.UIElementModels;
  using UIC.UIElementModels.ColorSelector;
  using UIC.UIElementModels.ComboBox;
  using UIC.UIElementModels.NumberUpDownPanel;

  /// <summary>
  /// Subtitle options: three preferred languages, and appearance settings only when the MeldaTra
  /// engine is possible.
  /// </summary>
  internal class SubtitlesOptions : BaseDlgPanel
  {
    private SubtitlesDisplayTime _DisplayTime;
    private UIC.UIElementModels.ColorSelector.BaseModel _SubtitlesColor;
    private UIC.UIElementModels.ColorSelector.BaseModel _SubtitlesPerimeterColor;
    private UIC.UIElementModels.CheckBox.SubtitlesBackRect _SubtitlesBackRect;
    private SubtitlesBackTransparencyScale _SubtitlesBackTransparencyScale;
    private SubtitlesScale _SubtitlesScale;
    private SubtitlesFont _SubtitlesFont;
    /// <summary>
    /// Always holds exactly three entries after construction, which SwitchSimpleMode relies on when
    /// it indexes [1] and [2] directly.
    /// </summary>
    private System.Collections.Generic.List<PreferredSubtitlesLng> _PreferredLngBoxComboxPanels = new System.Collections.Generic.List<PreferredSubtitlesLng>();
    private IDivLineView _Div1;
    private IDivLineView _Div2;

    public SubtitlesOptions(BaseDlgPanel.ContextParams cp)
      : base(cp)
    {
      UIElementModelsViewCreator creator = cp.Creator;
      for (int i = 0; i < 3; i++)
        _PreferredLngBoxComboxPanels.Add(new PreferredSubtitlesLng(this, i));
      if (TALSALIA.Customization.GlobalCPC.IsProgDVBEnginePossible)
        _Div1 = UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
      if (TALSALIA.Customization.GlobalCPC.IsProgDVBEnginePossible)
      {
        _DisplayTime = new SubtitlesDisplayTime(this);
        _Div2 = UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
        _SubtitlesScale = new SubtitlesScale(this, creator.RootGroup);
        // A null font list means no font selector and no divider after the color control.
        System.Collections.Generic.List<string> fonts = PlatformDeviceInfo.GetFontList();
        if (fonts != null)
          _SubtitlesFont = new SubtitlesFont(this, fonts);
        _SubtitlesColor = new SubtitlesColor(this, creator.RootGroup);
        if (fonts != null)
          UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
        _SubtitlesPerimeterColor = new SubtitlesPerimeterColor(this, creator.RootGroup);
        _SubtitlesBackRect = new UIC.UIElementModels.CheckBox.SubtitlesBackRect(this);
        _SubtitlesBackTransparencyScale = new SubtitlesBackTransparencyScale(this, creator.RootGroup);
        // The transparency scale starts enabled only when the background rectangle is ticked.
        _SubtitlesBackTransparencyScale.Enable(_SubtitlesBackRect.GetValueFromUI());
        // The checkbox keeps a reference to the scale; this panel does not change the scale's
        // enabled state after construction.
        _SubtitlesBackRect._SubtitlesBackTransparencyScale = _SubtitlesBackTransparencyScale;
      }
    }

    public override string GetCaption()
    {
      return g.GetString("Subtitles");
    }

    bool _bSimpleMode;
    public override void SwitchSimpleMode(bool simple)
    {
      if (_bSimpleMode == simple)
        return;
      _bSimpleMode = simple;
      if (_Div1 != null)
        _Div1.IDivLineView_SetVisible(!simple);
      if (_Div2 != null)
        _Div2.IDivLineView_SetVisible(!simple);
      if (_DisplayTime != null)
        _DisplayTime.SetVisible(!simple);
      if (_SubtitlesColor != null)
        _SubtitlesColor.SetVisible(!simple);
      if (_SubtitlesPerimeterColor != null)
        _SubtitlesPerimeterColor.SetVisible(!simple);
      if (_SubtitlesBackRect != null)
        _SubtitlesBackRect.SetVisible(!simple);
      if (_SubtitlesScale != null)
        _SubtitlesScale.SetVisible(!simple);
      if (_SubtitlesFont != null)
        _SubtitlesFont.SetVisible(!simple);
      if (_SubtitlesBackTransparencyScale != null)
        _SubtitlesBackTransparencyScale.SetVisible(!simple);
      // Index 0 stays visible, so simple mode still offers one preferred language.
      _PreferredLngBoxComboxPanels[1].SetVisible(!simple);
      _PreferredLngBoxComboxPanels[2].SetVisible(!simple);


      Creator.LeftMenuPageOwnerApi.ILeftMenuPageOwnerApi_UpdateAfterVisibleChange();
    }

    public override void UpdateSettingsOnUI(TALSALIA.Engines.Settings.AllSettings s)
    {
    }
  }
}
