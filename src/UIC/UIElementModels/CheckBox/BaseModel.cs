/*
 * Check box models that bind a check panel view to a boolean option. The base constructor creates
 * the view, then fills its value, caption and tooltip through virtual getters that subclasses
 * override. A value saved in the dialog's state bundle under GetValueName takes precedence over
 * the option's current value, so a rebuilt dialog keeps the user's unapplied choice.
 * OnSaveInstanceState writes the view's value back under the same key. Subclasses apply the view
 * value to global settings in OnOK and return an EApplyDialogResult saying whether anything
 * changed and what refresh that needs.
 */
using TALSALIA.Engines.Settings;
using TALSALIA.Engines.AP;
using TALSALIA.Customization;

namespace UIC.UIElementModels.CheckBox
{
    public class BaseModel : UIElementBaseModel
    {
        /// <summary>
        /// Signature of the Changed callback, which receives the new checked state.
        /// </summary>
        public delegate void BoolEventHandler(bool v);

        public BoolEventHandler Changed;

        private ICheckPanelView _View;
        private MyBundle _State;

        /// <summary>
        /// The virtual getters are called from here, before any subclass constructor body has run,
        /// so subclass fields they read are still unset at this point. When group is null the view
        /// goes into the dialog's root group.
        /// </summary>
        public BaseModel(UIC.DialogPanels.BaseDlgPanel context, IGroup group = null) : base(context)
        {
            _State = context.State;
            _View = UIElementModelsViewCreator.Factory.CreateCheckPanelView(group == null ? context.Creator.RootGroup :  group, this);
            _View.ICheckPanelView_SetValue(_State == null ? GetValue() : _State.GetBoolean(GetValueName(), GetValue()));
            _View.ICheckPanelView_SetText(GetCaption());
            UpdateTooltip();
        }

        /// <summary>
        /// Re-reads the value by the same rule as the constructor: saved state first, with the
        /// option value as the fallback.
        /// </summary>
        public void UpdateValue()
        {
            _View.ICheckPanelView_SetValue(_State == null ? GetValue() : _State.GetBoolean(GetValueName(), GetValue()));
        }

        /// <summary>
        /// Only changes the view; no option is written until OnOK.
        /// </summary>
        public void SetValue(bool en)
        {
            _View.ICheckPanelView_SetValue(en);
        }

        public override void OnSkinChanged()
        {
            _View.OnSkinChanged();
        }

        public override void OnChangeLocalization()
        {
            _View.ICheckPanelView_SetText(GetCaption());
            _View.ICheckPanelView_SetToolTip(GetToolTip());
        }

        public void UpdateCaption()
        {
            _View.ICheckPanelView_SetText(GetCaption());
        }

        public void UpdateTooltip()
        {
            _View.ICheckPanelView_SetToolTip(GetToolTip());
        }

        public override void SetVisible(bool v)
        {
            _View.SetVisible(v);
        }

        public void RequestFocus()
        {
            _View.ICheckPanelView_RequestFocus();
        }

        public override void SetEnabled(bool en)
        {
            _View.ICheckPanelView_Enable(en);
        }

        /// <summary>
        /// The key must match the one read in the constructor and UpdateValue, otherwise a restored
        /// dialog falls back to the option value.
        /// </summary>
        public override void OnSaveInstanceState(MyBundle state)
        {
            state.PutBoolean(GetValueName(), _View.ICheckPanelView_GetValue());
        }
        public bool GetValueFromUI()
        {
            return _View.ICheckPanelView_GetValue();
        }

        protected virtual string GetToolTip()
        {
            return null;
        }

        /// <summary>
        /// Defaults used when a subclass overrides nothing: unchecked, empty key, empty caption and
        /// no tooltip.
        /// </summary>
        protected virtual bool GetValue()
        {
            return false;
        }

        protected virtual string GetValueName()
        {
            return "";
        }

        protected virtual string GetCaption()
        {
            return "";
        }

        /// <summary>
        /// Raises Changed with the new state; overrides call this base method to keep subscribers
        /// notified.
        /// </summary>
        public virtual void OnChanged2(bool v)
        {
            Changed?.Invoke(v);
        }
    }

    /// <summary>
    /// Generic check box whose caption, state key and initial value come from the constructor
    /// arguments.
    /// </summary>
    class BaseModel2 : BaseModel
    {
        private string _Caption;
        private string _Tooltip;

        public BaseModel2(UIC.DialogPanels.BaseDlgPanel context, string caption, bool v, IGroup group = null, string tooltip = null) : base(context, group)
        {
            // The base constructor already ran the getters while _Caption and _Tooltip were still
            // null, so the value, caption and tooltip are pushed to the view again here. The
            // explicit v also replaces any value the base restored from saved state.
            SetValue(v);

            _Caption = caption;
            UpdateCaption();

            _Tooltip = tooltip;
            UpdateTooltip();
        }

        protected override bool GetValue()
        {
            return false;
        }

        /// <summary>
        /// The caption doubles as the state key, so two such check boxes with equal captions in one
        /// dialog share a saved value.
        /// </summary>
        protected override string GetValueName()
        {
            return _Caption;
        }

        protected override string GetCaption()
        {
            return _Caption;
        }

        protected override string GetToolTip()
        {
            return _Tooltip;
        }

        public void SetToolTip(string s)
        {
            _Tooltip = s;
            UpdateTooltip();
        }
    }

    /// <summary>
    /// The box shows the inverse of bUseGlobalVolume: checked means the global volume is not used.
    /// </summary>
    class NotUseGlobalVolume : BaseModel
    {
        public NotUseGlobalVolume(UIC.DialogPanels.BaseDlgPanel context) : base(context)
        {
        }

        public override UIC.DialogPanels.EApplyDialogResult OnOK()
        {
            // Converts back from the inverted display, e.g. a checked box gives v = false.
            var v = !GetValueFromUI();
            if (CpcEnginesOptions.bUseGlobalVolume == v)
            {
                return UIC.DialogPanels.EApplyDialogResult.NoChanged;
            }

            CpcEnginesOptions.bUseGlobalVolume = v;
            // Changing this option asks for an application restart.
            return UIC.DialogPanels.EApplyDialogResult.ChangedNeedRefreshRestartApp;
        }

        protected override bool GetValue()
        {
            return !CpcEnginesOptions.bUseGlobalVolume;
        }

        protected override string GetValueName()
        {
            return "Options_NotUseGlobalVolume";
        }

        protected override string GetCaption()
        {
            return TALSALIA.Loc.g.GetString("Not use device volume");
        }
    }

    class StopRadioInBackground2 : BaseModel
    {
        public StopRadioInBackground2(UIC.DialogPanels.BaseDlgPanel context) : base(context)
        {
        }

        public override UIC.DialogPanels.EApplyDialogResult OnOK()
        {
            // The option is written, and the result is Changed, on every OK, even when the value
            // is the same.
            CpcEnginesOptions.bStopRadioInBackground2 = GetValueFromUI();
            return UIC.DialogPanels.EApplyDialogResult.Changed;
        }

        protected override bool GetValue()
        {
            return CpcEnginesOptions.bStopRadioInBackground2;
        }

        protected override string GetValueName()
        {
            return "Options_StopRadioInBackground";
        }

        protected override string GetCaption()
        {
            return TALSALIA.Loc.g.GetString("Stop radio stations when application not active");
        }
    }

    class StopEngineInBackground : BaseModel
    {
        /// <summary>
        /// Under any engine other than ProgDVBEngine the box is shown but disabled, and OnOK writes
        /// nothing.
        /// </summary>
        public StopEngineInBackground(UIC.DialogPanels.BaseDlgPanel context) : base(context)
        {
            if (EnginesSettings.UsedEngine != EnginesSettings.EEngine.ProgDVBEngine)
            {
                SetEnabled(false);
            }
        }

        public override UIC.DialogPanels.EApplyDialogResult OnOK()
        {
            // The box is inverted (checked means the engine is not stopped), so the option counts
            // as different from the UI when it equals the UI value; nothing is written under
            // another engine.
            if (EnginesSettings.UsedEngine == EnginesSettings.EEngine.ProgDVBEngine && CpcEnginesOptions.bStopEngineInBackground != !GetValueFromUI()) 
            {
                CpcEnginesOptions.bStopEngineInBackground = !GetValueFromUI();
                return UIC.DialogPanels.EApplyDialogResult.Changed;
            }

            return UIC.DialogPanels.EApplyDialogResult.NoChanged;
        }

        protected override bool GetValue()
        {
            return !CpcEnginesOptions.bStopEngineInBackground;
        }

        protected override string GetValueName()
        {
            return "Options_StopEngineoInBackground";
        }

        protected override string GetCaption()
        {
            return TALSALIA.Loc.g.GetString("No stop Engine when application in backgroud");
        }

        protected override string GetToolTip()
        {
            // On Android a list of decoders is appended to the localized tooltip.
            return TALSALIA.Loc.g.GetString("No stop Engine tooltip") + (GlobalCPC.CpcPlatform == ECpcPlatform.Android ? " (FFmpeg, MediaCodec)" : "");
        }
    }

    class AudioProcessor : BaseModel
    {
        /// <summary>
        /// Dependent AGC control whose buttons follow this box's state; null until SetDepended is
        /// called.
        /// </summary>
        private Agc _Agc;

        public AudioProcessor(UIC.DialogPanels.BaseDlgPanel context) : base(context)
        {
            if (EnginesSettings.UsedEngine != EnginesSettings.EEngine.ProgDVBEngine)
            {
                SetEnabled(false);
            }
        }

        /// <summary>
        /// Links both ways: this model keeps the Agc and the Agc gets a back reference in its _AP
        /// field. The Agc buttons are then refreshed once to match the current state.
        /// </summary>
        public void SetDepended(Agc agc)
        {
            _Agc = agc;
            agc._AP = this;
            UpdateDependedButtons();
        }

        /// <summary>
        /// Subscribers are notified first, then the dependent controls are refreshed.
        /// </summary>
        public override void OnChanged2(bool v)
        {
            base.OnChanged2(v);
            UpdateDependedButtons();
        }

        private void UpdateDependedButtons()
        {
            _Agc?.UpdateDependedButtons();
        }

        public override UIC.DialogPanels.EApplyDialogResult OnOK()
        {
            if (EnginesSettings.UsedEngine == EnginesSettings.EEngine.ProgDVBEngine)
            {
                var ac = AudioProcessorSettings.APSettings;
                // Nothing is written when no audio processor settings exist; a real change
                // requires refreshing the channel.
                if (ac != null && ac.bEnabled != GetValueFromUI())
                {
                    ac.bEnabled = GetValueFromUI();
                    return UIC.DialogPanels.EApplyDialogResult.ChangedNeedRefreshChannel;
                }
            }

            return UIC.DialogPanels.EApplyDialogResult.NoChanged;
        }

        protected override bool GetValue()
        {
            var ac = AudioProcessorSettings.APSettings;
            // Shows unchecked when the settings object is missing or another engine is in use,
            // whatever bEnabled holds.
            return ac != null && (EnginesSettings.UsedEngine == EnginesSettings.EEngine.ProgDVBEngine && ac.bEnabled);
        }

        protected override string GetValueName()
        {
            return "Options_AP";
        }

        protected override string GetCaption()
        {
            return TALSALIA.Loc.g.GetString("Audio processor");
        }
    }
}
