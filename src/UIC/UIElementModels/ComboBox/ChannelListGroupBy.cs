/*
 * Combo box model for choosing how the channel tree is grouped. The constructor takes the offered
 * modes from the tree and shows the tree's current grouping as its caption. GetUIMode maps the
 * caption picked in the UI back to a mode by comparing captions, and returns EGroupType.None when
 * nothing matches.
 */
namespace UIC.UIElementModels.ComboBox {
    using ChList.Tree;

    class ChannelListGroupBy : BaseModel {
        EGroupType[] modes;
        ChList.ChannelTree _Tree;
        public ChannelListGroupBy(UIC.DialogPanels.BaseDlgPanel context, ChList.ChannelTree tree) : base(context) {
            // The offered modes are read once here, so later changes to the tree do not change the
            // list.
            modes = tree.Info_CollectGroupsFromTree();
            _Tree = tree;
            CreateView(context, null);
        }

        protected override string GetValue() {
            return GroupingOfChannels.GetModeCaption(_Tree.Parameters.m_GroupType);
        }

        protected override string GetValueName() {
            return "group";
        }

        protected override string GetCaption() {
            return TALSALIA.Loc.g.GetString("GroupBy");
        }

        /// <summary>
        /// Captions are the only link between UI text and mode, so if two modes share a caption,
        /// the first one in modes wins.
        /// </summary>
        public EGroupType GetUIMode() {
            string m = GetValueFromUI();
            foreach (EGroupType mode in modes) {
                if (GroupingOfChannels.GetModeCaption(mode) == m) {
                    return mode;
                }
            }

            return EGroupType.None;
        }

        /// <summary>
        /// Adds captions in modes order and sets current to the index of the entry equal to the
        /// shown value; if none is equal, current keeps the caller's value.
        /// </summary>
        public override void OpenPopupMenuHelper(string currentValue, System.Collections.Generic.List<string> list, ref int current) {
            foreach (EGroupType mode in modes) {
                string capt = GroupingOfChannels.GetModeCaption(mode);
                if (capt == currentValue)
                    current = list.Count;
                list.Add(capt);
            }
        }
    }
}
