/*
 * Reuses the TV record format combo box for the radio format setting,
 * EnginesSettings.Record.m_RadioChannels. The base constructor first builds the view and any
 * options button using the TV format list. This constructor then replaces that list with the radio
 * list: MPA and TS, plus WMA on the ProgDVB Windows platform. It then calls UpdateValue so the
 * view shows the radio setting.
 */
namespace UIC.UIElementModels.ComboBox
{
    using TALSALIA.Engines.Settings;
    using UIC.DialogPanels;
    using BaseEngine;
    using TALSALIA.Customization;

    internal class FormatOfRadioRecord : FormatOfTvRecord
    {
        /// <summary>
        /// Model "Format for Radio"
        /// </summary>
        public FormatOfRadioRecord(BaseDlgPanel context)
            : base(context)
        {
            bool bWmaOptions = GlobalCPC.CpcPlatform == ECpcPlatform.Windows_ProgDVB;
            _Formats = bWmaOptions ? new ERecordFormat[] { ERecordFormat.RT_MPA, ERecordFormat.RT_TS, ERecordFormat.RT_WMA } :
                                                          new ERecordFormat[] { ERecordFormat.RT_MPA, ERecordFormat.RT_TS };
            UpdateValue();
        }

        public override EApplyDialogResult OnOK()
        {
            string visibleValue = GetValueFromUI();

            foreach (var mode in _Formats)
            {
                if (visibleValue == GetModeCaption(mode))
                {
                    // Enum comparison, so choosing the format already stored reaches the break and
                    // returns NoChanged.
                    if (EnginesSettings.Record.m_RadioChannels != mode)
                    {
                        EnginesSettings.Record.m_RadioChannels = mode;
                        return EApplyDialogResult.Changed;
                    }
                    break;
                }
            }
            return EApplyDialogResult.NoChanged;
        }

        public override void UpdateValue(AllSettings s)
        {
            _View.SetValue(GetModeCaption(s.Record.m_RadioChannels));
        }

        protected override void UpdateButton()
        {
            // This override is also reached from the base constructor's UpdateButton call, because
            // virtual dispatch uses the runtime type there. Unlike the TV version, it hides or
            // shows the button according to the stored setting rather than enabling it by the text
            // in the view.
            if (_Options != null)
            {
                _Options.SetVisible(EnginesSettings.Record.m_RadioChannels == ERecordFormat.RT_WMA);
            }
        }

        protected override string GetValue()
        { return GetModeCaption(EnginesSettings.Record.m_RadioChannels); }

        protected override string GetValueName()
        { return "Options_Radio"; }

        protected override string GetCaption()
        { return TALSALIA.Loc.g.GetString("Format for Radio"); }
    }
}
