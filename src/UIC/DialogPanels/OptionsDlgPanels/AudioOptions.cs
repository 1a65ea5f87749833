/*
 * Audio options page. The constructor adds controls only when the ProgDVB engine is possible and
 * picks each one by platform and customization flags, so many fields can stay null and every later
 * use checks for that. The audio processor, AGC and AGC timing controls are linked so that each
 * depends on the one before it. SwitchSimpleMode hides the advanced controls and asks the left
 * menu to update its layout, and ApplyOptions saves the AV engine settings and hands them to the
 * current engine.
 */
using System.Collections.Generic;
using TALSALIA.Customization;
using TALSALIA.Engines.ProgEngine;
using TALSALIA.Engines.Settings;
using static TALSALIA.Loc;
using UIC.DialogPanels;
using UIC.UIElementModels;
using UIC.UIElementModels.CheckBox;
using UIC.UIElementModels.ComboBox;
using UIC.UIElementModels.NumberUpDownPanel;

namespace UIC.DialogPanels.OptionsDlgPanels;

public class AudioOptions : BaseDlgPanel
{
    /// <summary>
    /// Holds either no entries or exactly the three preferred language combo boxes made in the
    /// constructor, numbered 0 to 2.
    /// </summary>
    private List<PreferredAudioLng> _PreferredAudioLngBoxComboxPanels = new System.Collections.Generic.List<UIElementModels.ComboBox.PreferredAudioLng>();

    private NotUseGlobalVolume _NotUseGlobalVolumeCheckBoxPanel;

    private AudioProcessor _AudioProcessor;

    private Agc _AgcCheckBoxPanel;

    private AgcFirstPeriod _AgcFirstPeriodCheckBoxPanel;

    private AudioAgcPeriodMS _AudioAgcPeriodMS;

    private AudioDelayMS _AudioDelayMS;

    private UIElementModels.UIElementBaseModel _MuteOnMinimize;

    private UIElementModels.IDivLineView _Div0;

    private UIElementModels.IDivLineView _Div1;

    private UIElementModels.IDivLineView _Div2;

    private Helpers.MoreOptionsButtonHelper _MoreOptionsButtonHelper;

    /// <summary>
    /// Starts false, so a first SwitchSimpleMode(false) call returns at once and leaves every
    /// control visible.
    /// </summary>
    private bool _bSimpleMode;

    public AudioOptions(ContextParams cp)
        : base(cp)
    {
        // Without the ProgDVB engine the page stays empty.
        if (GlobalCPC.IsProgDVBEnginePossible)
        {
            if (GlobalUI.IsGlobalAudioVolumePossible)
            {
                this._NotUseGlobalVolumeCheckBoxPanel = new NotUseGlobalVolume(this);
                // The divider is kept in a field so simple mode can hide it.
                this._Div0 = UIElementModelsViewCreator.Factory.CreateDivLiveView(base.Creator.RootGroup);
            }
            if (GlobalCPC.CpcPlatform == ECpcPlatform.Windows_ProgDVB
                || GlobalCPC.CpcPlatform == ECpcPlatform.Windows_WPF)
            {
                this._AudioProcessor = new AudioProcessor(this);
            }
            this._AgcCheckBoxPanel = new Agc(this);
            this._AgcFirstPeriodCheckBoxPanel = new AgcFirstPeriod(this);
            this._AudioAgcPeriodMS = new AudioAgcPeriodMS(this, base.Creator.RootGroup);
            // The dependency chain is wired only when the audio processor exists: the processor
            // drives the AGC checkbox, which in turn drives the first-period option and the AGC
            // period. Without the processor, the AGC controls are not linked to each other.
            if (this._AudioProcessor != null)
            {
                this._AudioProcessor.SetDepended(this._AgcCheckBoxPanel);
                if (this._AgcCheckBoxPanel != null)
                {
                    this._AgcCheckBoxPanel.SetDepended(this._AgcFirstPeriodCheckBoxPanel, this._AudioAgcPeriodMS);
                }
            }
            if (GlobalCPC.CpcPlatform == ECpcPlatform.Windows_ProgDVB)
            {
                this._Div1 = UIElementModelsViewCreator.Factory.CreateDivLiveView(base.Creator.RootGroup);
            }
            if (!TALSALIA.Customization.Manager.Current.IsHide(BaseCustom.EHideFlags.Options_Video))
            {
                this._AudioDelayMS = new AudioDelayMS(this, base.Creator.RootGroup);
            }
            if (GlobalCPC.CpcPlatform == ECpcPlatform.Windows_ProgDVB)
            {
                this._MuteOnMinimize = UIElementModelsViewCreator.Factory.CreateMeldaTraElement(this, EMeldaTraElements.MuteMinization);
            }
            if (!TALSALIA.Customization.Manager.Current.IsHide(BaseCustom.EHideFlags.OptionsForTV))
            {
                this._Div2 = UIElementModelsViewCreator.Factory.CreateDivLiveView(base.Creator.RootGroup);
                // Adds three combo boxes, one for each preferred language slot from 0 to 2.
                for (int i = 0; i < 3; i++)
                {
                    this._PreferredAudioLngBoxComboxPanels.Add(new PreferredAudioLng(this, i));
                }
                // The more-options button is added only when the global volume checkbox also
                // exists.
                if (this._NotUseGlobalVolumeCheckBoxPanel != null)
                {
                    this._MoreOptionsButtonHelper = new Helpers.MoreOptionsButtonHelper(this);
                }
            }
        }
    }

    public override string GetCaption()
    {
        return g.GetString("Options_Audio");
    }

    /// <summary>
    /// A call with the mode already set returns early. Simple mode hides everything except the
    /// global volume checkbox and the first language box, then tells the left menu to update after
    /// the visibility change.
    /// </summary>
    public override void SwitchSimpleMode(bool simple)
    {
        if (this._bSimpleMode == simple)
        {
            return;
        }
        this._bSimpleMode = simple;
        if (this._AudioProcessor != null)
        {
            this._AudioProcessor.SetVisible(!simple);
        }
        if (this._AgcCheckBoxPanel != null)
        {
            this._AgcCheckBoxPanel.SetVisible(!simple);
        }
        if (this._AgcFirstPeriodCheckBoxPanel != null)
        {
            this._AgcFirstPeriodCheckBoxPanel.SetVisible(!simple);
        }
        if (this._AudioAgcPeriodMS != null)
        {
            this._AudioAgcPeriodMS.SetVisible(!simple);
        }
        if (this._Div0 != null)
        {
            this._Div0.IDivLineView_SetVisible(!simple);
        }
        if (this._Div1 != null)
        {
            this._Div1.IDivLineView_SetVisible(!simple);
        }
        if (this._Div2 != null)
        {
            this._Div2.IDivLineView_SetVisible(!simple);
        }
        if (this._MuteOnMinimize != null)
        {
            this._MuteOnMinimize.SetVisible(!simple);
        }
        if (this._AudioDelayMS != null)
        {
            this._AudioDelayMS.SetVisible(!simple);
        }
        // Since the list holds either none or three boxes, these checks skip an empty list. Only
        // slots 1 and 2 are hidden, so slot 0 stays visible.
        if (this._PreferredAudioLngBoxComboxPanels.Count >= 1)
        {
            this._PreferredAudioLngBoxComboxPanels[1].SetVisible(!simple);
        }
        if (this._PreferredAudioLngBoxComboxPanels.Count >= 2)
        {
            this._PreferredAudioLngBoxComboxPanels[2].SetVisible(!simple);
        }
        if (this._MoreOptionsButtonHelper != null)
        {
            this._MoreOptionsButtonHelper.OnSimple(simple);
        }
        base.Creator.LeftMenuPageOwnerApi.ILeftMenuPageOwnerApi_UpdateAfterVisibleChange();
    }

    /// <summary>
    /// Empty override: this page refreshes nothing from a settings object.
    /// </summary>
    public override void UpdateSettingsOnUI(AllSettings s)
    {
    }

    public override EApplyDialogResult ApplyOptions()
    {
        EApplyDialogResult r = base.ApplyOptions();
        // Unlike the codecs page, a result of zero also triggers saving. The AV settings are
        // saved, and the current engine, if there is one, reapplies its settings.
        if ((int)r >= 0)
        {
            EnginesSettings.AV.Save();
            BaseEngine.IBaseEngine e = TALSALIA.Engines.Main.Engines.Current;
            if (e != null)
            {
                e.Engine_ApplySettings();
            }
        }
        return r;
    }
}
