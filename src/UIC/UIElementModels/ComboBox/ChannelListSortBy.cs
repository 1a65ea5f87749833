/*
 * Combo box model for choosing the sort order of a channel list. The constructor picks one of two
 * mode sets, channel sorts or local-file sorts, and reads the current sort type from the tree
 * parameters. Captions from GetModeCaption fill the popup, and GetUIMode turns the chosen caption
 * back into a sort type. The result is read back by the caller, not written by this model.
 */
namespace UIC.UIElementModels.ComboBox {
    using ChList.Tree;

    class ChannelListSortBy : BaseModel {
        ESortType[] modes;
        ChListTreeParameters _Tree;

        /// <summary>
        /// Builds a new array on every read, so a caller that changes the returned array does not
        /// affect later reads.
        /// </summary>
        public static ESortType[] g_ChannelsSortType { get { return new ESortType[]{
			ESortType.Unsort,		//0
			ESortType.Caption,		//1
			ESortType.Number,		//2
			ESortType.Type,
			ESortType.Popularity,
			ESortType.AsInSource,
			};}
        }

        /// <summary>
        /// Sort set used when the tree shows only local files; unlike the channel set, it has no
        /// Unsort, Number or Type entries.
        /// </summary>
        public static ESortType[] g_FilesSortType { get { return new ESortType[]{
			ESortType.Caption,
			ESortType.Time,
			ESortType.Folder,
			ESortType.Genre,
			ESortType.Performers,
			ESortType.Album,
			ESortType.Popularity,
			ESortType.AsInSource,
			};}
        }

        public ChannelListSortBy(UIC.DialogPanels.BaseDlgPanel context, ChListTreeParameters treeParams, ChList.ChannelTree tree) : base(context) {
            // A null tree gets the channel set; only a tree whose parameters report local files
            // only gets the file set.
            modes = g_ChannelsSortType; if (tree != null && tree.Parameters.IsOnlyLocalFiles())
                modes = g_FilesSortType;
            _Tree = treeParams;
            CreateView(context, null);
        }

        protected override string GetValue() {
            // The current sort type gets a caption even if it is not in modes, but such a caption
            // then matches nothing in the popup.
            return GetModeCaption(_Tree.m_SortType);
        }

        protected override string GetValueName() {
            return "sort";
        }

        protected override string GetCaption() {
            return TALSALIA.Loc.g.GetString("Sort By");
        }

        /// <summary>
        /// Compares against the captions of the offered modes only, so a caption for a mode outside
        /// modes is not recognised.
        /// </summary>
        public ESortType GetUIMode() {
            string m = GetValueFromUI();
            foreach (ESortType mode in modes) {
                if (GetModeCaption(mode) == m) {
                    return mode;
                }
            }

            // Fallback when the UI text matches no offered caption.
            return ESortType.AsInSource;
        }

        public override void OpenPopupMenuHelper(string currentValue, System.Collections.Generic.List<string> list, ref int current) {
            foreach (ESortType mode in modes) {
                string capt = GetModeCaption(mode);
                if (capt == currentValue)
                    current = list.Count;
                list.Add(capt);
            }
        }

        /// <summary>
        /// Every sort type in either set has its own case; any other value is shown as the
        /// localized "None".
        /// </summary>
        public static string GetModeCaption(ESortType m) {
            switch (m) {
                case ESortType.Unsort:
                    return TALSALIA.Loc.g.GetString("SortBy_Unsorted");
                case ESortType.Caption:
                    return TALSALIA.Loc.g.GetString("SortBy_Name");
                case ESortType.Number:
                    return TALSALIA.Loc.g.GetString("SortBy_ByNumber");
                case ESortType.Type:
                    return TALSALIA.Loc.g.GetString("SortBy_ByTypeAndCaption");
                case ESortType.Popularity:
                    return TALSALIA.Loc.g.GetString("SortBy_ByPopularity");
                case ESortType.AsInSource:
                    return TALSALIA.Loc.g.GetString("SortBy_AsInSource");
                case ESortType.Time:
                    return TALSALIA.Loc.g.GetString("SortBy_ByTime");
                case ESortType.Genre:
                    return TALSALIA.Loc.g.GetString("Genres");
                case ESortType.Folder:
                    return TALSALIA.Loc.g.GetString("Folder");
                case ESortType.Performers:
                    return TALSALIA.Loc.g.GetString("Performers");
                case ESortType.Album:
                    return TALSALIA.Loc.g.GetString("Album");
                default:
                    return TALSALIA.Loc.g.GetString("None");
            }
        }
    }
}
