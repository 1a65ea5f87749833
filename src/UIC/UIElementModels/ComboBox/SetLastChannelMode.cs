namespace UIC.UIElementModels.ComboBox
{
    using static TALSALIA.Loc;
    using System.Collections.Generic;
    using UIC.DialogPanels;

    /// <summary>
    /// What the application shows on start: nothing, the last channel, the first channel of the
    /// list or the channel list (Options.SetLastChannelOnStartMode).
    /// </summary>
    internal class SetLastChannelMode : BaseModel
    {
        Options.ESetLastChannelMode[] _Modes = new Options.ESetLastChannelMode[] {
            Options.ESetLastChannelMode.None, Options.ESetLastChannelMode.SetLastChannel,
            Options.ESetLastChannelMode.SetFirstChannelInList, Options.ESetLastChannelMode.ChannelList };

        public SetLastChannelMode(BaseDlgPanel context)
            : base(context)
        {
            CreateView(context);
        }

        static string GetModeCaption(Options.ESetLastChannelMode m)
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

        protected override string GetValue()
        { return GetModeCaption(Options.SetLastChannelOnStartMode); }

        protected override string GetValueName()
        { return "Controls_SetLastChannel"; }

        protected override string GetCaption()
        { return g.GetString("On start"); }

        public override EApplyDialogResult OnOK()
        {
            string v = GetValueFromUI();
            foreach (var m in _Modes)
            {
                if (v == GetModeCaption(m))
                {
                    if (Options.SetLastChannelOnStartMode == m)
                        break;
                    Options.SetLastChannelOnStartMode = m;
                    return EApplyDialogResult.Changed;
                }
            }
            return EApplyDialogResult.NoChanged;
        }

        public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
        {
            foreach (var m in _Modes)
            {
                string c = GetModeCaption(m);
                if (c == currentValue)
                    current = list.Count;
                list.Add(c);
            }
        }
    }
}
