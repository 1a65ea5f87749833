/*
 * Combo box model for the TV recording format, EnginesSettings.Record.m_TvChannels, with an
 * optional options button. The constructor builds the format list for the platform and creates the
 * view. On the ProgDVB Windows platform only, it also adds a button that switches the left side to
 * the WMV format page. It enables text change events too, so OnChanged can keep that button
 * enabled only while WMV is shown. Captions come from the static GetModeCaption as literal file
 * type descriptions, and GetUIFormat maps the view text back to a format.
 */
namespace UIC.UIElementModels.ComboBox
{
    using System.Collections.Generic;
    using TALSALIA.Engines.Settings;
    using UIC.DialogPanels;
    using BaseEngine;
    using UIC.LeftSide;
    using TALSALIA.Customization;
    using static TALSALIA.Loc;

    internal class FormatOfTvRecord : BaseModel
    {
        /// <summary>
        /// Null on platforms other than ProgDVB Windows, hence the null checks before each use.
        /// </summary>
        protected ButtonModel _Options;

        protected ERecordFormat[] _Formats = new ERecordFormat[] { ERecordFormat.RT_TS, ERecordFormat.RT_MPEG };

        /// <summary>
        /// Model "Format of record".
        /// </summary>
        public FormatOfTvRecord(BaseDlgPanel context)
            : base(context)
        {
            // TS always comes first; MKV and MP4 are added when IsWin32WindowsCpcPlatform holds,
            // and WMV when the platform is Windows_ProgDVB, so a platform with neither offers TS
            // alone.
            List<ERecordFormat> list = new List<ERecordFormat>();
            list.Add(ERecordFormat.RT_TS);
            if (GlobalCPC.IsWin32WindowsCpcPlatform)
            {
                list.Add(ERecordFormat.RT_MKV);
                list.Add(ERecordFormat.RT_MP4);
            }
            bool bWmvOptions = GlobalCPC.CpcPlatform == ECpcPlatform.Windows_ProgDVB;
            if (bWmvOptions)
            {
                list.Add(ERecordFormat.RT_WMV);
            }
            _Formats = list.ToArray();

            CreateView(context);
            SetMinWidthID(ESetMinWidthIDParam.TextBoxLongWidth);
            if (bWmvOptions)
            {
                _Options = new ButtonModel(context, context.Creator.RootGroup, g.GetString("UI Options"), "", OptionsClick, false, true);
            }
            // Sets the button's initial state after the view exists; for a derived class this call
            // runs the derived override.
            UpdateButton();

            if (bWmvOptions)
            {
                _View.ITextBox_EnableChangedEvent();
            }
        }

        void OptionsClick(object sender, System.EventArgs args)
        {
            _Context.OwnerAppWindow.DoSwitchModeHook(ELeftSideMode.ProgDVB_TvRecordFormatWmv);
        }

        public ERecordFormat GetUIFormat()
        {
            string visibleValue = GetValueFromUI();
            foreach (var mode in _Formats)
            {
                if (visibleValue == GetModeCaption(mode))
                {
                    return mode;
                }
            }
            // Text that matches no offered caption falls back to TS, so OnOK then stores TS.
            return ERecordFormat.RT_TS;
        }

        public override EApplyDialogResult OnOK()
        {
            ERecordFormat f = GetUIFormat();
            if (EnginesSettings.Record.m_TvChannels != f)
            {
                EnginesSettings.Record.m_TvChannels = f;
                return EApplyDialogResult.Changed;
            }

            return EApplyDialogResult.NoChanged;
        }

        public override void OnChanged(string v)
        {
            UpdateButton();
            base.OnChanged(v);
        }

        protected virtual void UpdateButton()
        {
            if (_Options != null)
            {
                // Enabled only while the view text is the WMV caption, so the WMV options page
                // opens only for that format.
                _Options.SetEnabled(GetValueFromUI() == GetModeCaption(ERecordFormat.RT_WMV));
            }
        }

        public override void SetVisible(bool v)
        {
            // Keeps the options button's visibility in step with the combo box.
            base.SetVisible(v);
            if (_Options != null)
            {
                _Options.SetVisible(v);
            }
        }

        public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
        {
            foreach (var mode in _Formats)
            {
                string caption = GetModeCaption(mode);
                if (caption == currentValue)
                {
                    current = list.Count;
                }
                list.Add(caption);
            }
        }

        public virtual void UpdateValue(AllSettings s)
        {
            _View.SetValue(GetModeCaption(s.Record.m_TvChannels));
        }

        protected override string GetValue()
        { return GetModeCaption(EnginesSettings.Record.m_TvChannels); }

        protected override string GetValueName()
        { return "Options_TvFomrat"; }

        protected override string GetCaption()
        { return g.GetString("Format for TV channels"); }

        /// <summary>
        /// These captions are returned as literal strings, not through g.GetString, and any format
        /// not listed gets an empty string.
        /// </summary>
        public static string GetModeCaption(ERecordFormat f)
        {
            switch (f)
            {
                case ERecordFormat.RT_MPA: return "Audio stream (*.mpa,*.ac3,*.aac)";
                case ERecordFormat.RT_TS: return "Transport stream (*.ts)";
                case ERecordFormat.RT_WMV: return "Windows Media Video (*.wmv)";
                case ERecordFormat.RT_MPEG: return "MPEG program stream (*.mpg)";
                case ERecordFormat.RT_WMA: return "Windows Media Audio (*.wma)";
                case ERecordFormat.RT_MKV: return "Matroska video file (*.mkv)";
                case ERecordFormat.RT_FLV: return "Flash Video (*.flv)";
                case ERecordFormat.RT_MP4: return "*.mp4";
            }
            return "";
        }
    }
}
