namespace UIC.UIElementModels.ComboBox
{
    using static TALSALIA.Loc;
    using System.Collections.Generic;
    using TALSALIA.Engines.Settings;
    using UIC.DialogPanels;

    /// <summary>
    /// One of the three ranked preferred audio languages (EnginesSettings.Languages), picked by
    /// language name and saved to the ini on OK.
    /// </summary>
    internal class PreferredAudioLng : BaseModel
    {
        int _Index;

        public PreferredAudioLng(BaseDlgPanel context, int index)
            : base(context)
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

        protected override string GetValue()
        { return Lng().GetName(-1); }

        protected override string GetValueName()
        { return "Options_AudioLng" + _Index; }

        protected override string GetCaption()
        { return g.GetString("Preferred audio language") + " " + (_Index + 1); }

        public override EApplyDialogResult OnOK()
        {
            string v = GetValueFromUI();
            if (v == GetValue())
                return EApplyDialogResult.NoChanged;
            BaseTypes.LanguageID id = BaseTypes.LanguageID.Default();
            if (!id.SetFromLanguageName(v))
                return EApplyDialogResult.NoChanged;
            Lng() = id;
            EnginesSettings.Languages.SaveAudio();
            return EApplyDialogResult.Changed;
        }

        public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
        {
            foreach (var c in BaseTypes.LanguageID.GetSortedLanguagesList())
            {
                if (c == currentValue)
                    current = list.Count;
                list.Add(c);
            }
        }
    }
}
