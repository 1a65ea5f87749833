/*
 * Chooses the sleep timer delay in minutes from 0, 15, 30, 60, 90 or 120, with 0 shown as None.
 * The starting value is copied from Options.SleepTimerDelay into _CurrentV at construction. That
 * copy drives both the displayed value and the popup highlight, while OnOK compares the chosen
 * value against the live setting before writing it.
 */
using static TALSALIA.Loc;
using Tools;
using UIC.DialogPanels;

namespace UIC.UIElementModels.ComboBox
{
    /// <summary>
    /// Model "Sleep timer delay"
    /// </summary>
    internal class SleepTimerDelay : BaseModel
    {
        int[] _Values = new int[] { 0, 15, 30, 60, 90, 120 };

        /// <summary>
        /// Snapshot of the setting taken at construction; OnOK does not update it.
        /// </summary>
        int _CurrentV;

        public SleepTimerDelay(BaseDlgPanel context)
            : base(context)
        {
            _CurrentV = Options.SleepTimerDelay;
            CreateView(context);
        }

        protected override string GetValue()
        { return GetCaption(_CurrentV); }

        protected override string GetValueName()
        { return "Controls_SPD"; }

        protected override string GetCaption()
        { return g.GetString("Sleeptimer"); }

        protected override string GetToolTip()
        { return g.GetString("Sleeptimer_Tooltip"); }

        public override EApplyDialogResult OnOK()
        {
            string valueInView = GetValueFromUI();

            foreach (var value in _Values)
            {
                if (valueInView == GetCaption(value))
                {
                    if (Options.SleepTimerDelay != value)
                    {
                        Options.SleepTimerDelay = value;
                        return EApplyDialogResult.Changed;
                    }
                    break;
                }
            }
            return EApplyDialogResult.NoChanged;
        }

        public override void OpenPopupMenuHelper(string currentValue, System.Collections.Generic.List<string> list, ref int current)
        {
            foreach (var value in _Values)
            {
                string caption = GetCaption(value);
                // The highlight is chosen by the stored minutes rather than by currentValue; a
                // stored value outside the list, e.g. 45, highlights nothing and current stays as
                // passed in.
                if (value == _CurrentV)
                {
                    current = list.Count;
                }
                list.Add(caption);
            }
        }

        private string GetCaption(int v)
        {
            if (v == 0)
            {
                return g.GetString("None");
            }
            // Other values are formatted as durations, e.g. 90 becomes the TimeFormat text for a
            // 90 minute span.
            return TimeFormat.Duration2String(System.TimeSpan.FromMinutes(v));
        }
    }
}
