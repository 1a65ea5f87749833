/*
 * Holds the command to run after a scheduler task finishes, chosen among None, Exit2 and
 * StopChannel. Unlike the other combo box models here, it writes no global setting. The
 * constructor takes the starting command, OnOK stores the chosen one in _Value, and the caller
 * reads it back through Value after the dialog is applied.
 */
namespace UIC.UIElementModels.ComboBox
{
    using System.Collections.Generic;
    using TALSALIA.Scheduler;
    using UIC.DialogPanels;

    /// <summary>
    /// Model "Finish the job chose"
    /// </summary>
    internal class FinishAction : BaseModel
    {
        /// <summary>
        /// Starts as the constructor argument and changes only in OnOK.
        /// </summary>
        ESchedulerCommand _Value;
        public ESchedulerCommand Value { get { return _Value; } }

        private ESchedulerCommand[] commands = new ESchedulerCommand[] { ESchedulerCommand.None, ESchedulerCommand.Exit2, ESchedulerCommand.StopChannel };

        public FinishAction(BaseDlgPanel context, ESchedulerCommand v, IGroup group)
            : base(context)
        {
            _Value = v;
            CreateView(context, group);
        }

        protected override string GetValue()
        {
            return CommandAfterSchedulerTask.GetSchedulerCaption(_Value);
        }

        protected override string GetValueName()
        {
            return "AfterThat";
        }

        protected override string GetCaption()
        {
            return TALSALIA.Loc.g.GetString("After that");
        }

        public override EApplyDialogResult OnOK()
        {
            string valueInView = GetValueFromUI();

            foreach (var mode in commands)
            {
                // A matching caption is stored and reported as Changed without comparing it to the
                // previous _Value; text matching no caption leaves _Value as it was.
                if (valueInView == CommandAfterSchedulerTask.GetSchedulerCaption(mode))
                {
                    _Value = mode;
                    return EApplyDialogResult.Changed;
                }
            }
            return EApplyDialogResult.NoChanged;
        }

        public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
        {
            // Current becomes the index of the caption equal to currentValue, e.g. the StopChannel
            // caption gives 2.
            foreach (var mode in commands)
            {
                string caption = CommandAfterSchedulerTask.GetSchedulerCaption(mode);
                if (caption == currentValue)
                {
                    current = list.Count;
                }
                list.Add(caption);
            }
        }
    }
}
