namespace UIC.UIElementModels.ComboBox
{
    using UIC.Actions;
    using static TALSALIA.Loc;
    using System.Collections.Generic;
    using UIC.DialogPanels;

    /// <summary>
    /// Action of a short tap on the video: channel info first, or the channel list at once.
    /// </summary>
    internal class ShortClick : BaseModel
    {
        EAction[] _Actions = new EAction[] { EAction.ChannelInfo, EAction.ChannelList };

        public ShortClick(BaseDlgPanel context)
            : base(context)
        {
            CreateView(context);
        }

        protected override string GetValue()
        { return ActionsManager._m.GetActionCaption(UIC.Managers.VideoTapMode.ShortClickAction); }

        protected override string GetValueName()
        { return "Controls_ShortClick"; }

        protected override string GetCaption()
        { return g.GetString("ShortClickAction"); }

        public override EApplyDialogResult OnOK()
        {
            string valueInView = GetValueFromUI();
            foreach (var mode in _Actions)
            {
                if (valueInView == ActionsManager._m.GetActionCaption(mode))
                {
                    if (UIC.Managers.VideoTapMode.ShortClickAction == mode)
                        break;
                    UIC.Managers.VideoTapMode.ShortClickAction = mode;
                    return EApplyDialogResult.Changed;
                }
            }
            return EApplyDialogResult.NoChanged;
        }

        public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
        {
            foreach (var mode in _Actions)
            {
                string c = ActionsManager._m.GetActionCaption(mode);
                if (c == currentValue)
                    current = list.Count;
                list.Add(c);
            }
        }
    }
}
