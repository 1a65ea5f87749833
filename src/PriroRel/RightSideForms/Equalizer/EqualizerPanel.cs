/*
 * Runs the equalizer area of the right-side panel. It builds the layout through a factory, wires
 * the button row's clicks, and polls Main.GetEqualizer on a timer whose ticks are posted to the UI
 * thread. A full refresh of the buttons, preset label and spectrum view happens only when the
 * equalizer's availability flips; other ticks either push new visualization values or refresh the
 * buttons. The timer runs at 50 ms while the spectrum view is on and at 300 ms otherwise. It also
 * serves the bands panel through IEqualizerIternalApi for preset selection, band changes and focus
 * handoff, and OnDestroy stops the timer and unhooks the playback-status event.
 */
using PriroRel.FtvAppWindows;
using UIC.AppWindows;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using System;
using System.Collections.Generic;
using Microsoft.Maui.Graphics;
using PriroRel.OSD;
using PriroRel.MyViews;
using PriroRel.MyViews.Helpers;
using System.Timers;
using BaseEngine;
using UIC.RightSide;
using GestureRecognizers = Microsoft.Maui.Controls.GestureRecognizer;
using Microsoft.Maui.Animations;
using TALSALIA.Engines;
using static TALSALIA.Loc;
using PriroRel.PopupDialogs;
using ProgSharedRes;
using UIC.Actions;
using UIC.Managers;
using UIC.OptionsElements;
using UIC;

namespace PriroRel.RightSideForms.Equalizer;

internal class EqualizerPanel : IEqualizerIternalApi
{
    /// <summary>
    /// Timer periods in milliseconds: the short one while the spectrum view needs frequent value
    /// updates, the long one for plain button polling.
    /// </summary>
    private const int TIMER_WITH_STECTRUM = 50;
    private const int TIMER_WITHOUT_STECTRUM = 300;

    EqualizerPanelLayoutBase _EqualizerPanelLayout;

    System.Timers.Timer _Timer = null;

    public AppWindow OwnerAppWindow;

    /// <summary>
    /// Whether the last poll found an equalizer; UpdateAllIfNeed compares against it to detect a
    /// change in availability.
    /// </summary>
    private bool _LastTimeAllAPI = false;
    /// <summary>
    /// Availability seen by the last UpdateSpectrumViewState call, so the spectrum view is switched
    /// only on a change.
    /// </summary>
    private bool _bLastSpectrumPossible = false;
    /// <summary>
    /// Set first in OnDestroy; callbacks already queued to the UI thread, and preset selection,
    /// check it and do nothing afterwards.
    /// </summary>
    bool _bIsDestroyd = false;

    EqualizerButtonsPanel EqualizerButtonsPanel
    {
        get
        {
            return _EqualizerPanelLayout.EqualizerButtonsPanel;
        }
    }
    internal EqualizerBandsPanel EqualizerBandsPanel
    {
        get
        {
            return _EqualizerPanelLayout._EqualizerBandsPanel;
        }
    }

    /// <summary>
    /// True until the first Playing status or the first real EnableEqBands change; while true,
    /// reaching Playing applies the default band visibility once.
    /// </summary>
    bool _WaitState = true;
    /// <summary>
    /// Forces SetEqState to write the image and the label on its first call, even when the values
    /// equal the field defaults.
    /// </summary>
    bool _SetEqStateNotInited = true;


    public EqualizerPanel(AppWindow w)
    {
        OwnerAppWindow = w;
        _EqualizerPanelLayout = EqualizerPanelLayoutBase.FactoryCreate(this);
    }

    /// <summary>
    /// Must run before AfterCreate; it starts the timer and subscribes to playback status, both of
    /// which OnDestroy undoes.
    /// </summary>
    public View CreateView4(MiddlePanelTouchTransparencyView TouchTransparencyView)
    {
        var Res = _EqualizerPanelLayout.DoCreateLayout();

        if (TouchTransparencyView != null)
        {
            _EqualizerPanelLayout.AddTouchTransparencyView(TouchTransparencyView);
        }

        // Click handlers go only to controls the button row actually created; outside TV mode that
        // is just the preset label.
        var ep = EqualizerButtonsPanel;
        if(ep._EqualizarButton is not null)
        {
            FormsMyControlHelper fsm = ep._EqualizarButton._FormsMyControlHelper;
            fsm.Click += delegate
            {
                ShowEqualizer(true);
            };
        }
        if(ep._EqualizerModeText is not null)
        {
            FormsMyControlHelper fsm = ep._EqualizerModeText._FormsMyControlHelper;
            fsm.Click += EqualizerPresset_Click;
        }
        if(ep._TimeshiftSwitcherImageButton is not null)
        {
            FormsMyControlHelper fsm = ep._TimeshiftSwitcherImageButton._FormsMyControlHelper;
            fsm.Click += ChannelInfoTimeShiftModel.ToggleTimeshiftVisible;
        }
        if(ep._SpectrumButton is not null)
        {
            FormsMyControlHelper fsm = ep._SpectrumButton._FormsMyControlHelper;
            fsm.Click += SpectrumButtonClick;
        }
        {
            // The timer is created once and starts at the long period; EnableSpectrumView later
            // switches its interval.
            if (_Timer == null)
            {
                _Timer = new System.Timers.Timer();
                _Timer.Interval = TIMER_WITHOUT_STECTRUM;
                _Timer.Elapsed += OnTimer;
            }

            bool IsCustomEngine;
            IEqualizerImplementation eq = Main.GetEqualizer(true, out IsCustomEngine);
            // Seeding with the opposite of the current result makes UpdateAllIfNeed see a change,
            // so the first call always does a full refresh. Example: eq is null, the field becomes
            // true, and comparing it with false triggers the update.
            _LastTimeAllAPI = (eq == null);
            UpdateAllIfNeed(eq, IsCustomEngine);

            if(_Timer != null)
                _Timer.Start();

            GraphStatus.OnPlaybackStatusChanged += GraphStatus_OnPlaybackStatusChanged;
        }
        return Res;
    }

    /// <summary>
    /// Bands are always wanted in TV mode; elsewhere the saved radio option decides.
    /// </summary>
    bool IsNeedEqBand()
    {
        if (this.EqualizerButtonsPanel.IsTvMode)
        {
            return true;
        }
        return Options.bShowRadioEqualizer;
    }

    private void GraphStatus_OnPlaybackStatusChanged(ENetworkConnectionStatus status)
    {
        // _WaitState is cleared before the UI dispatch so that later Playing events queue no more
        // band updates. The destroyed flag is checked again on the UI thread because OnDestroy can
        // run in between.
        if (status == ENetworkConnectionStatus.Playing &&
            !_bIsDestroyd && _WaitState)
        {
            _WaitState = false;
            TALSALIA.PlatformDepended.Sync.UIRunAsync(delegate
            {
                try
                {
                    if (!_bIsDestroyd)
                    {
                        EnableEqBands(IsNeedEqBand(), false);
                    }
                }
                catch
                {
                }
            });
        }
    }

    /// <summary>
    /// Call after the view is in place. It shows the bands for the current mode without toggling,
    /// then on TV2 and PC displays puts focus on the preset label; both branches end on that label.
    /// </summary>
    public void AfterCreate()
    {
        ShowEqualizer(false);
        if(DisplayState.DisplayFormat2 == EDisplayFormat.TV2 || DisplayState.DisplayFormat2 == EDisplayFormat.PC)
        {
            if (_EqualizerPanelLayout._EqualizerBandsPanel != null)
            {
                IEqualizerIternalApi_FocusFromBands(false);
            }
            else
            {
                (OwnerAppWindow as AppWindowForms).FocusManager.DoRequestFocus(this.EqualizerButtonsPanel._EqualizerModeText);
            }
        }
    }
    
    private bool UpdateAllIfNeed(IEqualizerImplementation api, bool isPossible)
    {
        // Acts only when the equalizer's presence changes. Example: the previous poll found none
        // and this one returns an implementation, so the field becomes true, all three updates
        // run, and true tells OnTimer to skip its partial update.
        if(_LastTimeAllAPI != (api != null))
        {
            _LastTimeAllAPI = (api != null);
            EqualizerButtonsPanel.UpdateButtons(api, isPossible);
            UpdateEqImageAndPresetText(api);
            UpdateSpectrumViewState(api);
            return true;
        }
        return false;
    }

    private void EqualizerPresset_Click()
    {
        bool IsCustomEngine;
        IEqualizerImplementation api = Main.GetEqualizer(false, out IsCustomEngine);
        if (api == null)
        {
            return;
        }
        short currentID;
        List<CommonEqPreset> Presets = api.GetPressets(out currentID);
        if (Presets == null)
        {
            return;
        }
        // Position in the shown list of the preset whose ID equals the current one, or -1 when
        // none matches. Example: IDs 3, 7 and 9 with current 7 give 1, so the popup opens on the
        // second name.
        int CurrentIndex = -1;
        List<string> strings = new List<string>();
        foreach (var p in Presets)
        {
            if (p.ID == currentID)
            {
                CurrentIndex = strings.Count;
            }
            strings.Add(p.Name);
        }
        new PopupCustomListMenu(OwnerAppWindow).Show(strings, CurrentIndex, TALSALIA.Loc.g.GetString("Eq_Presets"), "Eq_Presets", delegate(int index)
        {
            // The chosen index maps back through the same Presets list, which keeps names and IDs
            // aligned.
            IEqualizerIternalApi_Select(Presets[index].ID);
        }, false);
    }

    /// <summary>
    /// TV mode toggles the spectrum view directly; elsewhere the list dialog of visualization
    /// options opens.
    /// </summary>
    private void SpectrumButtonClick()
    {
        if (this.EqualizerButtonsPanel.IsTvMode)
        {
            SetSpectr(!_EqualizerPanelLayout.IsVisualizationEnabled);
        } 
        else 
        {
            ShowSpectPopupMenu();
        }
    }

    public void ShowSpectPopupMenu()
    {
        AudioVisualizationOptions.ShowListDialog(OwnerAppWindow);
    }

    /// <summary>
    /// Applies changed visualization options. It turns the view off or on as needed, and when the
    /// view is already on it rebuilds it by disabling and re-enabling, so the new option takes
    /// effect.
    /// </summary>
    public void ApplyAudioVisualizationOptions()
    {
        if(!AudioVisualizationOptions.GetCurrentVisible(OwnerAppWindow))
        {
            SetSpectr(false);
        } 
        else 
        {
            if(!_EqualizerPanelLayout.IsVisualizationEnabled)
            {
                SetSpectr(true);
            }
            else
            {
                _EqualizerPanelLayout.DisableVisualizationView();
                _EqualizerPanelLayout.EnableVisualizationView();
            }
        }
    }

    /// <summary>
    /// The mode is stored under the current visualization name before the view is switched, so the
    /// stored mode and the view agree.
    /// </summary>
    public void SetSpectr(bool v)
    {
        AudioVisualizationOptions.SetCurrentMode(OwnerAppWindow, v, AudioVisualizationOptions.CurrentName);
        EnableSpectrumView(v);
    }

    private void UpdateSpectrumViewState(IEqualizerImplementation api)
    {
        bool NowPossible = (api != null);
        if(NowPossible != _bLastSpectrumPossible)
        {
            _bLastSpectrumPossible = NowPossible;
            EnableSpectrumView(AudioVisualizationOptions.GetCurrentVisible(OwnerAppWindow) && NowPossible);
        }
    }

    /// <summary>
    /// With taggle false, the bands are shown in TV mode, and elsewhere they follow the saved
    /// option. With taggle true, TV mode flips the bands and other modes flip the saved option.
    /// Nothing happens while no equalizer is available.
    /// </summary>
    public void ShowEqualizer(bool taggle)
    {
        bool IsCustomEngine;
        IEqualizerImplementation api = Main.GetEqualizer(false, out IsCustomEngine);
        if (api != null)
        {
            {
                bool show = false;
                if (_EqualizerPanelLayout.EqualizerButtonsPanel.IsTvMode)
                {
                    if (taggle)
                    {
                        show = !_EqualizerPanelLayout.IsEqBandsEnabled;
                    }
                    else
                    {
                        show = true;
                    }
                }
                else
                {
                    if (taggle)
                    {
                        Options.bShowRadioEqualizer = !Options.bShowRadioEqualizer;
                    }
                    show = Options.bShowRadioEqualizer;
                }
                EnableEqBands(show, false);
                if (show)
                {
                    // Focus moves into the bands only when they really became enabled and a remote
                    // is in use.
                    if (_EqualizerPanelLayout.IsEqBandsEnabled && InputTypeManager.bRcPressent)
                        _EqualizerPanelLayout._EqualizerBandsPanel.FocusOnFirstBand();
                }
            }
        }
    }

    
    public void DisableSpectrInEngine()
    {
        Graph.ApSpecterEnable(false);
    }

    /// <summary>
    /// The flag is set before anything else so that timer callbacks already posted to the UI thread
    /// stop early; the engine's spectrum is switched off before the layout is torn down.
    /// </summary>
    public void OnDestroy()
    {
        _bIsDestroyd = true;
        GraphStatus.OnPlaybackStatusChanged -= GraphStatus_OnPlaybackStatusChanged;
        if(_Timer != null)
        {
            _Timer.Stop();
            _Timer.Dispose();
            _Timer = null;
        }
        DisableSpectrInEngine();
        _EqualizerPanelLayout.OnDestroy();
    }

    /// <summary>
    /// Runs on a timer thread, so all work is posted to the UI thread. A tick does a full refresh
    /// when availability changed; otherwise it updates the visualization values when the spectrum
    /// is shown, or else refreshes the buttons.
    /// </summary>
    internal void OnTimer(Object source, EventArgs e)
    {
        TALSALIA.PlatformDepended.Sync.UIRunAsync(delegate
        {
            if(!_bIsDestroyd)
            {
                bool IsCustomEngine;
                IEqualizerImplementation eq = Main.GetEqualizer(true, out IsCustomEngine);
                if (!UpdateAllIfNeed(eq, IsCustomEngine))
                {
                    if (_EqualizerPanelLayout.IsVisualizationEnabled)
                    {
                        _EqualizerPanelLayout.AudioVisualizationUpdateValues();
                    }
                    else
                    {
                        EqualizerButtonsPanel.UpdateButtons(eq, IsCustomEngine);
                    }
                }
            }
        });
    }

    #region IEqualizerIternalApi
    
    /// <summary>
    /// The preset ID is saved to options even when no equalizer is present. Bands are shown per
    /// IsNeedEqBand only for a preset other than the none setting, and the band values are re-read
    /// afterwards.
    /// </summary>
    public void IEqualizerIternalApi_Select(short id)
    {
        if (_bIsDestroyd)
        {
            return;
        }
        Options.EqualizerPreset = id;
        bool IsCustomEngine;
        IEqualizerImplementation eq = Main.GetEqualizer(false, out IsCustomEngine);
        if (eq != null)
        {
            eq.SetPreset(id);
        }
        UpdateEqImageAndPresetText(eq);
        // eq is checked for null again before use here.
        if (eq != null && !eq.IsEqualizerNone())
        {
            EnableEqBands(IsNeedEqBand(), false);
        }
        if (_EqualizerPanelLayout._EqualizerBandsPanel != null)
        {
            _EqualizerPanelLayout._EqualizerBandsPanel.UpdateValues(this);
        }
    }

    private void UpdateEqImageAndPresetText(IEqualizerImplementation eq)
    {
        if(eq == null)
        {
            return;
        }
        string PresetName = "";
        short ID;
        // The localized user-preset name is passed as the fallback label for the current preset.
        PresetName = eq.GetCurrentPreset(out ID, g.GetString("Eq_UserPreset"));
        SetEqState(PresetName, !eq.IsEqualizerNone());
    }

    /// <summary>
    /// Does nothing when the view already matches. Enabling sets a 50 ms period and turns on the
    /// engine spectrum only when the program engine is loaded. Disabling stops the engine spectrum
    /// before removing the view and restores 300 ms.
    /// </summary>
    internal void EnableSpectrumView(bool en)
    {
        if (en == _EqualizerPanelLayout.IsVisualizationEnabled)
        {
            return;
        }
        if (en)
        {
            _EqualizerPanelLayout.EnableVisualizationView();
            if (_Timer != null)
                _Timer.Interval = TIMER_WITH_STECTRUM;
            if (TALSALIA.PlatformDepended.EnginesCreator.IsProgEngineLoaded())
                Graph.ApSpecterEnable(true);
        }
        else
        {
            DisableSpectrInEngine();
            _EqualizerPanelLayout.DisableVisualizationView();
            if (_Timer != null)
                _Timer.Interval = TIMER_WITHOUT_STECTRUM;
        }
    }

    /// <summary>
    /// Скрыть или открыть панель эквалайзера.
    /// </summary>
    /// <param name="en">если true - показать панель, иначе скрыть</param>
    private void EnableEqBands(bool en, bool save)
    {
        if (en == _EqualizerPanelLayout.IsEqBandsEnabled)
        {
            return;
        }
        // Any real change ends the wait state, so a later first Playing event no longer overrides
        // the choice; in TV mode the saved option is kept in step with the bands.
        _WaitState = false;
        if (this.EqualizerButtonsPanel.IsTvMode)
        {
            Options.bShowRadioEqualizer = en;
        }

        _EqualizerPanelLayout.EnableEqBands2(en, save, this);
    }

    /// <summary>
    /// Back handling from the bands or the preset label. TV mode closes the OSD and reports true.
    /// Elsewhere the first open layer closes, the bands (with saving) before the spectrum view, and
    /// the result says whether anything was closed.
    /// </summary>
    public bool IEqualizerIternalApi_OnOkInBand()
    {
        if (this.EqualizerButtonsPanel.IsTvMode)
        {
            if (OwnerAppWindow.OSD != null)
            {
                OwnerAppWindow.OSD.IOSDPanelOwner_Close();
            }
            return true;
        }
        bool Ret = _EqualizerPanelLayout.IsEqBandsEnabled;
        if (Ret)
        {
            EnableEqBands(false, true);
        }
        else
        {
            Ret = _EqualizerPanelLayout.IsVisualizationEnabled;
            if (Ret)
            {
                EnableSpectrumView(false);
            }
        }
        return Ret;
    }

    /// <summary>
    /// Saves the band values as user values and relabels the row as the user preset; the localized
    /// name is fetched once and cached.
    /// </summary>
    public void IEqualizerIternalApi_OnBandValueChange(short index)
    {
        _EqualizerPanelLayout._EqualizerBandsPanel.SaveUserValues();
        if (_Eq_UserPreset == null)
        {
            _Eq_UserPreset = g.GetString("Eq_UserPreset");
        }
        SetEqState(_Eq_UserPreset, true);
    }
    
    public void IEqualizerIternalApi_SetEqualizervalue(short index, short value)
    {
        bool IsCustomEngine;
        IEqualizerImplementation eq = Main.GetEqualizer(false, out IsCustomEngine);
        if (eq != null)
        {
            eq.SetBand(index, value);
        }
    }

    /// <summary>
    /// Focus always returns to the preset label.
    /// </summary>
    public void IEqualizerIternalApi_FocusFromBands(bool isLast)
    {
        (OwnerAppWindow as AppWindowForms).FocusManager.DoRequestFocus(this.EqualizerButtonsPanel._EqualizerModeText);
    }
    #endregion

    private string _Eq_UserPreset;
    private string _SetEqState_Name;
    private bool _SetEqState_Enabled;
    /// <summary>
    /// The image and the label are reassigned only when their value changes, or on the first call.
    /// Example: ("Rock", true) sets the label to "EQ: Rock" and the enabled image; a later call
    /// with the same values changes nothing.
    /// </summary>
    private void SetEqState(string presetName, bool enabled)
    {
        if(enabled != _SetEqState_Enabled || _SetEqStateNotInited)
        {
            _SetEqState_Enabled = enabled;
            if (this.EqualizerButtonsPanel._EqualizarButton is not null)
            {
                this.EqualizerButtonsPanel._EqualizarButton.Source = UIImagesManager.MyImageFromResource(enabled ? "equalizer" : "equalizer_off");
            }
        }
        if (presetName != _SetEqState_Name || _SetEqStateNotInited)
        {
            _SetEqState_Name = presetName;
            this.EqualizerButtonsPanel._EqualizerModeText.Text = "EQ: " + presetName;
        }
        _SetEqStateNotInited = false;
    }
}
