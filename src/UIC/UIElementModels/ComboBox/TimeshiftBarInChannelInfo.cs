/*
 * Combo box model for Options.ShowTimeshiftForTV, a three-way Disabled, Auto or Enabled setting.
 * Each value is shown through a localized caption from Value2Caption, and the UI text is mapped
 * back by comparing it with each value's caption. For display the option is read straight from
 * Options, and it is written only in OnOK.
 */
using System;
using System.Collections.Generic;
using UIC.DialogPanels;

namespace UIC.UIElementModels.ComboBox
{
    class TimeshiftBarInChannelInfo : BaseModel
    {
        #region Values

        /// <summary>
        /// Fixed order Disabled, Auto, Enabled, used for both the popup and the reverse lookup; a
        /// new array is built on each access.
        /// </summary>
        private Options.EEnabledOrAuto[] AllValues
        {
            get
            {
                return new Options.EEnabledOrAuto[] { Options.EEnabledOrAuto.Disabled, Options.EEnabledOrAuto.Auto, Options.EEnabledOrAuto.Enabled };
            }
        }

        #endregion Values

        #region Construction

        public TimeshiftBarInChannelInfo(BaseDlgPanel context)
            : base(context)
        {
            CreateView(context);
        }

        #endregion Construction

        /// <summary>
        /// Compares captions rather than enum values. If the UI shows the stored option's caption
        /// nothing is written; otherwise the mapped value is stored.
        /// </summary>
        public override EApplyDialogResult OnOK()
        {
            if (Value2Caption(Options.ShowTimeshiftForTV) == GetValueFromUI())
            {
                return EApplyDialogResult.NoChanged;
            }
            Options.ShowTimeshiftForTV = GetEnumValueFromUI();

            return EApplyDialogResult.Changed;
        }

        /// <summary>
        /// Text that matches no caption resolves to Auto.
        /// </summary>
        private Options.EEnabledOrAuto GetEnumValueFromUI()
        {
            string v = GetValueFromUI();
            foreach (Options.EEnabledOrAuto it in AllValues)
            {
                if (Value2Caption(it) == v)
                {
                    return it;
                }
            }
            return Options.EEnabledOrAuto.Auto;
        }

        public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
        {
            foreach (Options.EEnabledOrAuto it in AllValues)
            {
                list.Add(Value2Caption(it));
            }
            // current is the position of the shown text in list, or -1 when it matches none of the
            // captions.
            current = list.IndexOf(GetValueFromUI());
        }

        #region UI

        protected override string GetValue()
        {
            return Value2Caption(Options.ShowTimeshiftForTV);
        }

        protected override string GetValueName()
        {
            return "Options_TimeshiftBarInChannelInfo";
        }

        protected override string GetCaption()
        {
            return TALSALIA.Loc.g.GetString("Show Timeshift bar in channel ChInfo");
        }

        /// <summary>
        /// Enum values other than the three handled here give an empty caption.
        /// </summary>
        private string Value2Caption(Options.EEnabledOrAuto v)
        {
            switch (v)
            {
                case Options.EEnabledOrAuto.Disabled:
                    return TALSALIA.Loc.g.GetString("Subtitles_Disabled");
                case Options.EEnabledOrAuto.Auto:
                    return TALSALIA.Loc.g.GetString("Ratio_Auto");
                case Options.EEnabledOrAuto.Enabled:
                    return TALSALIA.Loc.g.GetString("Logging_Enabled");
                default:
                    return "";
            }
        }
        #endregion UI
    }
}
