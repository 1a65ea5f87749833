/*
 * Chooses the action a long press runs in TV mode, among context menu, channel list and guide,
 * stored in UIC.Managers.VideoTapMode.LongPressAction. Captions come from
 * ActionsManager._m.GetActionCaption, both for display and for matching the view text back to an
 * action in OnOK. OnOK writes the setting only when the action differs.
 */
namespace UIC.UIElementModels.ComboBox
{
    using UIC.Actions;
    using static TALSALIA.Loc;
    using System.Collections.Generic;
    using UIC.DialogPanels;

    /// <summary>
    /// Model "LongPressInTvMode"
    /// </summary>
    internal class LongPressInTvModeControl : BaseModel
    {
        /// <summary>
        /// Only these three actions are offered; GetValue can caption any stored action, so an
        /// action outside this list is shown but has no popup entry.
        /// </summary>
        EAction[] _Actions = new EAction[] { EAction.ContextMenu, EAction.ChannelList, EAction.Guide };

        public LongPressInTvModeControl(BaseDlgPanel context)
            : base(context)
        {
            CreateView(context);
        }

        protected override string GetValue()
        { return ActionsManager._m.GetActionCaption(UIC.Managers.VideoTapMode.LongPressAction); }

        protected override string GetValueName()
        { return "Controls_LongPress"; }

        protected override string GetCaption()
        { return g.GetString("LongPressAction"); }

        public override EApplyDialogResult OnOK()
        {
            string valueInView = GetValueFromUI();

            foreach (var mode in _Actions)
            {
                if (valueInView == ActionsManager._m.GetActionCaption(mode))
                {
                    if (UIC.Managers.VideoTapMode.LongPressAction != mode)
                    {
                        UIC.Managers.VideoTapMode.LongPressAction = mode;
                        return EApplyDialogResult.Changed;
                    }
                    break;
                }
            }
            return EApplyDialogResult.NoChanged;
        }

        public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
        {
            foreach (var mode in _Actions)
            {
                // The index of the caption equal to currentValue becomes current; otherwise
                // current keeps its incoming value.
                if (ActionsManager._m.GetActionCaption(mode) == currentValue)
                {
                    current = list.Count;
                }
                list.Add(ActionsManager._m.GetActionCaption(mode));
            }
        }
    }
}
