namespace UIC.UIElementModels.ComboBox
{
    using static TALSALIA.Loc;
    using TALSALIA.Engines.Settings;
    using UIC.DialogPanels;
    using UIC.DialogPanels.OptionsDlgPanels;

    /// <summary>
    /// One of the three ranked preferred audio languages (EnginesSettings.Languages), picked by
    /// language name and saved to the ini on OK.
    /// </summary>
    internal class PreferredAudioLng : OptionsListComboBox<string>
    {
        int _Index;

        public PreferredAudioLng(BaseDlgPanel context, int index)
            : base(context, null, "Options_AudioLng" + index, BaseTypes.LanguageID.GetSortedLanguagesList())
        {
            _Index = index;
            CreateView(context);
        }

        ref BaseTypes.LanguageID Lng()
        {
            var l = EnginesSettings.Languages;
            if (_Index == 0)
                return ref l.m_DefaultAudioLng1;
            if (_Index == 1)
                return ref l.m_DefaultAudioLng2;
            return ref l.m_DefaultAudioLng3;
        }

        protected override string Current { get { return Lng().GetName(-1); } }

        protected override string ToCaption(string v) { return v; }

        protected override string GetCaption()
        { return g.GetString("Preferred audio language") + " " + (_Index + 1); }

        protected override EApplyDialogResult Store(string v)
        {
            BaseTypes.LanguageID id = BaseTypes.LanguageID.Default();
            if (!id.SetFromLanguageName(v))
                return EApplyDialogResult.NoChanged;
            Lng() = id;
            EnginesSettings.Languages.SaveAudio();
            return EApplyDialogResult.Changed;
        }
    }
}
