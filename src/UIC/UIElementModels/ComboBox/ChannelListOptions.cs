/*
 * Holds two combo box models for channel list settings that share one cycle: a fixed array of enum
 * modes is turned into localized captions for the popup and for the displayed value. On OK the
 * caption in the view is matched back to its mode, which is written only if it differs from the
 * current setting. ChNumberStrategy reads ChListOptions._m and applies its choice through
 * SetChNumberStrategyAndUpdateLists. ChListStyleForLogos keeps its value in
 * Options.ChListStyleForLogos and takes its mode list and captions from ChannelListStyles.
 */
namespace UIC.UIElementModels.ComboBox
{
    using System.Collections.Generic;
    using ChList;
    using UIC.DialogPanels;
    using ChList.Tree;
    using static TALSALIA.Loc;
    using UIC.ChannelList;

    /// <summary>
    /// Model "Channel number options"
    /// </summary>
    internal class ChNumberStrategy : BaseModel
    {
        /// <summary>
        /// Array order is popup order, and OnOK accepts only the captions of these three modes.
        /// </summary>
        private ChListOptions.EChNumberStrategy[] _Modes = new ChListOptions.EChNumberStrategy[]
        {
            ChListOptions.EChNumberStrategy.NoNumbers,
            ChListOptions.EChNumberStrategy.Source,
            ChListOptions.EChNumberStrategy.Force
        };

        public ChNumberStrategy(BaseDlgPanel context)
            : base(context)
        {
            CreateView(context);
        }

        protected override string GetValue()
        { return GetCaption(ChListOptions._m.m_ChNumberStrategy); }

        protected override string GetValueName()
        { return "ChannelList_ChNumbers"; }

        protected override string GetCaption()
        { return g.GetString("Channel_numbers_options"); }

        public override EApplyDialogResult OnOK()
        {
            string valueInView = GetValueFromUI();

            foreach (var mode in _Modes)
            {
                if (valueInView == GetCaption(mode))
                {
                    // The check compares captions, since GetValue renders the current strategy;
                    // picking the strategy already active reaches the break below without updating
                    // the lists.
                    if (valueInView != GetValue())
                    {
                        ChListOptions._m.SetChNumberStrategyAndUpdateLists(mode);
                        return EApplyDialogResult.Changed;
                    }
                    break;
                }
            }
            return EApplyDialogResult.NoChanged;
        }

        /// <summary>
        /// Adds one caption per mode, and current becomes the index of the caption equal to
        /// currentValue, e.g. the Source caption gives 1; if no caption matches, current stays as
        /// passed in.
        /// </summary>
        public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
        {
            foreach (var mode in _Modes)
            {
                string caption = GetCaption(mode);
                if (caption == currentValue)
                {
                    current = list.Count;
                }
                list.Add(caption);
            }
        }

        private static string GetCaption(ChListOptions.EChNumberStrategy v)
        {
            switch (v)
            {
                case ChListOptions.EChNumberStrategy.NoNumbers: return g.GetString("None");
                case ChListOptions.EChNumberStrategy.Source: return g.GetString("Channel_numbers_From source");
                case ChListOptions.EChNumberStrategy.Force: return g.GetString("All channels");
            }
            return "";
        }
    }

    internal class ChListStyleForLogos : BaseModel
    {
        /// <summary>
        /// The possible styles are fixed when the model is built, so a later change to
        /// ChannelListStyles is only offered by a new instance.
        /// </summary>
        private ETreeLayoutStyle[] _Modes = ChannelListStyles.GetPossibleStyles().ToArray();

        public ChListStyleForLogos(BaseDlgPanel context)
            : base(context)
        {
            CreateView(context);
        }

        protected override string GetValue()
        { return ChannelListStyles.GetCaption(Options.ChListStyleForLogos); }

        protected override string GetValueName()
        { return "ChannelList_ChLogosMode"; }

        protected override string GetCaption()
        { return g.GetString("StyleOfChannelsWithLogo"); }

        public override EApplyDialogResult OnOK()
        {
            string valueInView = GetValueFromUI();

            foreach (var mode in _Modes)
            {
                if (valueInView == ChannelListStyles.GetCaption(mode))
                {
                    // Compares the enum values directly rather than captions, unlike
                    // ChNumberStrategy.
                    if (Options.ChListStyleForLogos != mode)
                    {
                        Options.ChListStyleForLogos = mode;
                        return EApplyDialogResult.Changed;
                    }
                    break;
                }
            }
            return EApplyDialogResult.NoChanged;
        }

        public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
        {
            // Current is set to the index of the caption equal to currentValue and keeps its
            // incoming value when none matches.
            foreach (var mode in _Modes)
            {
                string caption = ChannelListStyles.GetCaption(mode);
                if (caption == currentValue)
                {
                    current = list.Count;
                }
                list.Add(caption);
            }
        }
    }
}
