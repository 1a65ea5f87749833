/*
 * Two checkbox models link the automatic gain control settings in
 * AudioProcessorSettings.APSettings to an options dialog. Each model shows its setting only when
 * the used engine is the ProgDVBEngine value and a settings object exists. Each writes its setting
 * back in OnOK. Agc also controls its dependents. Once SetDepended has supplied the first-period
 * checkbox and the period control, each change to Agc reruns UpdateDependedButtons, which enables
 * the dependents only while Agc is both checked and enabled.
 */
using System;
using System.Text;
using TALSALIA.Engines.AP;
using TALSALIA.Engines.Settings;
using Loc = TALSALIA.Loc;
using UIC.DialogPanels;
using UIC.UIElementModels.CheckBox;
using UIC.UIElementModels.NumberUpDownPanel;

namespace UIC.UIElementModels.CheckBox
{
    class Agc : BaseModel
    {
        AgcFirstPeriod _AgcFirst = null;
        AudioAgcPeriodMS _AudioAgcPeriodMS = null;
         /// <summary>
         /// This must be assigned before SetDepended is called with a non-null first-period model,
         /// because UpdateDependedButtons reads its UI value whenever those dependents are set.
         /// </summary>
         internal AudioProcessor _AP = null;

        public Agc(BaseDlgPanel context)
            : base(context)
        {
            if (TALSALIA.Engines.Settings.EnginesSettings.UsedEngine != TALSALIA.Engines.Settings.EnginesSettings.EEngine.ProgDVBEngine)
                SetEnabled(false);
        }
        public void SetDepended(AgcFirstPeriod agcFirst, AudioAgcPeriodMS periodMS)
        {
            _AgcFirst = agcFirst;
            _AudioAgcPeriodMS = periodMS;

            UpdateDependedButtons();
        }
        public override void OnChanged2(bool v)
        {
            base.OnChanged2(v);
            UpdateDependedButtons();
        }

        /// <summary>
        /// Agc is enabled only when the _AP checkbox is checked and the engine matches, and the
        /// dependents also need Agc itself checked. For example, with _AP checked and Agc
        /// unchecked, Agc stays enabled but both dependents are disabled. Before SetDepended runs,
        /// this does nothing, and periodMS must be non-null whenever agcFirst is.
        /// </summary>
        internal void UpdateDependedButtons()
        {
            if (_AgcFirst != null)
            {
                bool enabled = (_AP.GetValueFromUI() && (EnginesSettings.UsedEngine == EnginesSettings.EEngine.ProgDVBEngine));
                SetEnabled(enabled);

                bool depended = (GetValueFromUI()) && enabled;
                _AgcFirst.SetEnabled(depended);
                _AudioAgcPeriodMS.SetEnabled(depended);
            }
        }
        public override EApplyDialogResult OnOK()
        {

            if (EnginesSettings.UsedEngine == EnginesSettings.EEngine.ProgDVBEngine)
            {
                AudioProcessorSettings s = AudioProcessorSettings.APSettings;
                // Nothing is written when there is no settings object or another engine is in use,
                // and a channel refresh is requested only when the stored flag really differs from
                // the checkbox.
                if ((s != null) && (s.bAgcEnabled != GetValueFromUI()))
                {
                    s.bAgcEnabled = GetValueFromUI();
                    return EApplyDialogResult.ChangedNeedRefreshChannel;
                }
            }
            return EApplyDialogResult.NoChanged;
        }

        protected override bool GetValue()
        {
            AudioProcessorSettings s = AudioProcessorSettings.APSettings;
            return s != null && (TALSALIA.Engines.Settings.EnginesSettings.UsedEngine == EnginesSettings.EEngine.ProgDVBEngine && // must by here because of client
                s.bAgcEnabled);
        }

        protected override string GetValueName()
        {
            return "Options_AGC";
        }

        protected override string GetCaption()
        {
            return Loc.g.GetString("Automatic gain control");
        }
    }

    class AgcFirstPeriod : BaseModel
    {
        public AgcFirstPeriod(BaseDlgPanel context)
            : base(context)
        {
            if (TALSALIA.Engines.Settings.EnginesSettings.UsedEngine != TALSALIA.Engines.Settings.EnginesSettings.EEngine.ProgDVBEngine)
                SetEnabled(false);
        }

        /// <summary>
        /// This writes the first-period flag back through SetAgcSettings on every call and keeps
        /// the other two AGC values as they were read. It then compares the old flag with the UI to
        /// choose between Changed and NoChanged, and unlike Agc it never requests a channel
        /// refresh.
        /// </summary>
        public override EApplyDialogResult OnOK()
        {
            bool ch, first;
            TimeSpan delay;
            AudioProcessorSettings s = AudioProcessorSettings.APSettings;
            if ((s != null) && (EnginesSettings.UsedEngine == EnginesSettings.EEngine.ProgDVBEngine))
            {
                s.GetAgcSettings(out ch, out first, out delay);
                s.SetAgcSettings(ch, GetValueFromUI(), delay);
                if (first == GetValueFromUI())
                    return EApplyDialogResult.NoChanged;
                else
                    return EApplyDialogResult.Changed;
            }
            return EApplyDialogResult.NoChanged;
        }

        protected override bool GetValue()
        {
            // ch and first start as false because GetAgcSettings fills them only when a settings
            // object exists, so without one the checkbox reads unchecked.
            bool ch = false, first = false;
            TimeSpan delay;
            AudioProcessorSettings s = AudioProcessorSettings.APSettings;
            if (s != null)
            {
                s.GetAgcSettings(out ch, out first, out delay);
            }
            return first && (TALSALIA.Engines.Settings.EnginesSettings.UsedEngine == EnginesSettings.EEngine.ProgDVBEngine); // must by here because of client
        }

        protected override string GetValueName()
        {
            return "Options_FirstPeriod";
        }

        protected override string GetCaption()
        {
            return Loc.g.GetString("AGC Only by first period");
        }
    }
}
