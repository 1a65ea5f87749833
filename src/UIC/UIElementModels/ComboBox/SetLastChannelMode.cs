namespace UIC.UIElementModels.ComboBox
{
    using static TALSALIA.Loc;
    using UIC.DialogPanels;
    using UIC.DialogPanels.OptionsDlgPanels;

    /// <summary>
    /// What the application shows on start: nothing, the last channel, the first channel of the
    /// list or the channel list (Options.SetLastChannelOnStartMode).
    /// </summary>
    internal class SetLastChannelMode : OptionsListComboBox<Options.ESetLastChannelMode>
    {
        public SetLastChannelMode(BaseDlgPanel context)
            : base(context, null, "Controls_SetLastChannel", new Options.ESetLastChannelMode[] {
                Options.ESetLastChannelMode.None, Options.ESetLastChannelMode.SetLastChannel,
                Options.ESetLastChannelMode.SetFirstChannelInList, Options.ESetLastChannelMode.ChannelList })
        {
            CreateView(context);
        }

        protected override string ToCaption(Options.ESetLastChannelMode m)
        {
            switch (m)
            {
                case Options.ESetLastChannelMode.SetLastChannel:
                    return g.GetString("Last channel");
                case Options.ESetLastChannelMode.SetFirstChannelInList:
                    return g.GetString("First channel in list");
                case Options.ESetLastChannelMode.ChannelList:
                    return g.GetString("Channel list");
                default:
                    return g.GetString("None");
            }
        }

        protected override Options.ESetLastChannelMode Current { get { return Options.SetLastChannelOnStartMode; } }

        protected override string GetCaption()
        { return g.GetString("On start"); }

        protected override EApplyDialogResult Store(Options.ESetLastChannelMode m)
        {
            Options.SetLastChannelOnStartMode = m;
            return EApplyDialogResult.Changed;
        }
    }
}
