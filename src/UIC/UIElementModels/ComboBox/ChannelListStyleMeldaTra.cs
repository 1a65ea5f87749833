/*
 * Combo box model for switching the channel tree between normal and compact layout. The shown
 * value comes from the CompactStyle bit in the tree flags, the popup lists both styles' captions,
 * and IsCompact reports whether the compact caption is selected in the UI.
 */
namespace UIC.UIElementModels.ComboBox {
    using ChList.Tree;
    using UIC.ChannelList;

    class ChannelListStyleMeldaTra : BaseModel {
        ChListTreeParameters _Tree;
        /// <summary>
        /// Fixed order of the popup entries: Normal at index 0, Compact at index 1.
        /// </summary>
        ETreeLayoutStyle[] styles = {
			ETreeLayoutStyle.Normal,		//0
			ETreeLayoutStyle.Compact,		//1
		};
        public ChannelListStyleMeldaTra(UIC.DialogPanels.BaseDlgPanel context, ChListTreeParameters tree) : base(context) {
            _Tree = tree; CreateView(context, null);
        }

        protected override string GetValue() {
            // Only the CompactStyle bit matters here; any other flags do not change the shown
            // style.
            return ChannelListStyles.GetCaption(((_Tree.m_TreeFlags & ETreeFlags.CompactStyle) == 0)
                                                ? ETreeLayoutStyle.Normal : ETreeLayoutStyle.Compact);
        }

        protected override string GetValueName() {
            return "Style";
        }

        protected override string GetCaption() {
            return TALSALIA.Loc.g.GetString("StyleOfChannelsWithLogoShort");
        }

        /// <summary>
        /// Any UI text other than the compact caption, including empty text, counts as normal.
        /// </summary>
        public bool IsCompact() {
            string m = GetValueFromUI();
            return m == ChannelListStyles.GetCaption(ETreeLayoutStyle.Compact);
        }

        public override void OpenPopupMenuHelper(string currentValue, System.Collections.Generic.List<string> list, ref int current) {
            foreach (ETreeLayoutStyle mode in styles) {
                string capt = ChannelListStyles.GetCaption(mode);
                if (capt == currentValue)
                    current = list.Count;
                list.Add(capt);
            }
        }
    }
}
