using System.Linq;
using BaseTypes;
using TALSALIA.Engines.Settings;
using UIC.MenuModels.PlaybackMenusSubs;
using UIC.OptionsElements;

namespace UIC.DialogPanels.OptionsDlgPanels
{
    /// <summary>default letter box of the video (EnginesSettings.AV, saved by the video page)</summary>
    public class LetterBox : OptionsListComboBox<ELetterBox>
    {
        public LetterBox(BaseDlgPanel context)
            : base(context, TALSALIA.Loc.g.GetString("LetterBox"), "Options_LetterBox", LetterBoxFunctions.GetList()) { CreateView(context); }
        protected override ELetterBox Current { get { return EnginesSettings.AV.m_LetterBoxMode; } }
        protected override string ToCaption(ELetterBox v) { return LetterBoxFunctions.ToLocString(v); }
        protected override EApplyDialogResult Store(ELetterBox v)
        {
            EnginesSettings.AV.m_LetterBoxMode = v;
            return EApplyDialogResult.ChangedNeedRefreshChannel;
        }
    }

    /// <summary>aspect ratio of the display (EnginesSettings.AV.m_DisplayRatio; Auto: square pixels)</summary>
    public class PixelRatio : OptionsListComboBox<Ratio>
    {
        public PixelRatio(BaseDlgPanel context)
            : base(context, TALSALIA.Loc.g.GetString("Ratio"), "Options_PixelRatio", RatioExtension.ListForUI.Where(r => !r.IsFree).ToList()) { CreateView(context); }
        protected override Ratio Current { get { return EnginesSettings.AV.m_DisplayRatio; } }
        protected override string ToCaption(Ratio v) { return v.ToLocSting(); }
        protected override EApplyDialogResult Store(Ratio v)
        {
            EnginesSettings.AV.m_DisplayRatio = v;
            return EApplyDialogResult.ChangedNeedRefreshChannel;
        }
    }

    /// <summary>overscan of the picture (VideoOptionsManager.OverscanMode, saved at once)</summary>
    public class Overscan : OptionsListComboBox<VideoOptionsManager.EOverscanMode>
    {
        static readonly VideoOptionsManager.EOverscanMode[] _Modes = { VideoOptionsManager.EOverscanMode.None, VideoOptionsManager.EOverscanMode.SD, VideoOptionsManager.EOverscanMode.All };

        public Overscan(BaseDlgPanel context)
            : base(context, TALSALIA.Loc.g.GetString("Overscan"), "Options_Overscan", _Modes) { CreateView(context); }
        protected override VideoOptionsManager.EOverscanMode Current { get { return VideoOptionsManager.OverscanMode; } }
        protected override string ToCaption(VideoOptionsManager.EOverscanMode v)
        {
            switch (v)
            {
                case VideoOptionsManager.EOverscanMode.SD: return "SD";
                case VideoOptionsManager.EOverscanMode.All: return TALSALIA.Loc.g.GetString("VOD_All");
                default: return TALSALIA.Loc.g.GetString("None");
            }
        }
        protected override EApplyDialogResult Store(VideoOptionsManager.EOverscanMode v)
        {
            VideoOptionsManager.OverscanMode = v;
            return EApplyDialogResult.ChangedNeedRefreshChannel;
        }
    }
}
