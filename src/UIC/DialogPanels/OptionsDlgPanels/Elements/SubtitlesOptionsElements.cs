using System.Collections.Generic;
using TALSALIA.Engines.Settings;

namespace UIC.DialogPanels.OptionsDlgPanels
{
    /// <summary>font of the subtitles out of the system's fonts (AVSettings.SubtitlesFont, saved at once)</summary>
    public class SubtitlesFont : OptionsListComboBox<string>
    {
        public SubtitlesFont(BaseDlgPanel context, List<string> fonts)
            : base(context, TALSALIA.Loc.g.GetString("Font"), "Options_SubtitlesFont", fonts) { CreateView(context); }
        protected override string Current { get { return AVSettings.SubtitlesFont; } }
        protected override string ToCaption(string v) { return v; }
        protected override EApplyDialogResult Store(string v)
        {
            AVSettings.SubtitlesFont = v;
            return EApplyDialogResult.ChangedNeedRefreshChannel;
        }
    }

    /// <summary>one of the three ranked preferred subtitles languages (EnginesSettings.Languages)</summary>
    public class PreferredSubtitlesLng : OptionsListComboBox<string>
    {
        readonly int _Index;

        public PreferredSubtitlesLng(BaseDlgPanel context, int index)
            : base(context, TALSALIA.Loc.g.GetString("Preferred subtitles language") + " " + (index + 1), "Options_SubtitlesLng" + index, BaseTypes.LanguageID.GetSortedLanguagesList())
        {
            _Index = index;
            CreateView(context);
        }

        ref BaseTypes.LanguageID Lng()
        {
            var l = EnginesSettings.Languages;
            if (_Index == 0)
                return ref l.m_DefaultSubtitleLng1;
            if (_Index == 1)
                return ref l.m_DefaultSubtitleLng2;
            return ref l.m_DefaultSubtitleLng3;
        }

        protected override string Current { get { return Lng().GetName(-1); } }
        protected override string ToCaption(string v) { return v; }
        protected override EApplyDialogResult Store(string v)
        {
            BaseTypes.LanguageID id = BaseTypes.LanguageID.Default();
            if (!id.SetFromLanguageName(v))
                return EApplyDialogResult.NoChanged;
            Lng() = id;
            EnginesSettings.Languages.SaveSubtitles();
            return EApplyDialogResult.Changed;
        }
    }
}
