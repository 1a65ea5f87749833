namespace UIC.UIElementModels.ComboBox
{
    using UIC.Actions;
    using static TALSALIA.Loc;
    using UIC.DialogPanels;
    using UIC.DialogPanels.OptionsDlgPanels;

    /// <summary>
    /// Action of a short tap on the video: channel info first, or the channel list at once.
    /// </summary>
    internal class ShortClick : OptionsListComboBox<EAction>
    {
        public ShortClick(BaseDlgPanel context)
            : base(context, null, "Controls_ShortClick", new EAction[] { EAction.ChannelInfo, EAction.ChannelList })
        {
            CreateView(context);
        }

        protected override string ToCaption(EAction mode)
        { return ActionsManager._m.GetActionCaption(mode); }

        protected override EAction Current { get { return UIC.Managers.VideoTapMode.ShortClickAction; } }

        protected override string GetCaption()
        { return g.GetString("ShortClickAction"); }

        protected override EApplyDialogResult Store(EAction mode)
        {
            UIC.Managers.VideoTapMode.ShortClickAction = mode;
            return EApplyDialogResult.Changed;
        }
    }
}
