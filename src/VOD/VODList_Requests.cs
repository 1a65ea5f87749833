/*
 * Holds the parameters of a VOD list request and the client-side ordering of the results.
 * VodRequestParams keeps the navigation path as a root-first list of VodNode, along with sort,
 * filter and favourites settings. ApplyCurrentPath trims and extends that path when the user moves
 * to another node. Save and Load persist the path to the "VOD" config section: Load rebuilds genre
 * folders directly and passes channel-list folder IDs to ChListVodSource.DoRawPathIfNeed.
 * VodSortType.SortIfNeed picks one of the paired comparers by Type and IsInvert, unless the source
 * sorts on the server or the list holds genre folders.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using NoPCL;
using System.Web;
using static TALSALIA.Loc;

namespace VOD
{
    /// <summary>
    /// Optional index window for a films request; a RequestStartIndex of -1 means no window is set.
    /// </summary>
    public class VodAdditionRequestParams
    {
        public int RequestStartIndex = -1;
        public int RequestEndIndex = -1;

        /// <summary>
        /// Only the start index is checked, so a start of 0 with an end of -1 still counts as a
        /// by-index update.
        /// </summary>
        public bool IsRequestUpdateSomeFilmsByIndex => RequestStartIndex >= 0;
    }

    public class VodRequestParams
    {
        /// <summary>
        /// One-letter type tags returned by IRequestPathItem_GetItemID and saved under each path
        /// folder's "T" key. Load rebuilds only the Genre and ChListFolder tags, so folders with
        /// any other tag are dropped on reload.
        /// </summary>
        public class PathItemID
        {
            public const string Category = "C";
            public const string Genre = "G";
            public const string ChListFolder = "F";
            public const string UrlList = "U";
            public const string Next = "N";
            public const string Serials = "S"; 
        }
        public VodSortType SortType = new VodSortType(VodSortType.Types.None);
        /// <summary>
        /// Navigation path, root first; the last entry is the folder whose contents are being
        /// listed.
        /// </summary>
        public List<VodNode> Path2 = new List<VodNode>();
        public VodFilterParams FilterParams = new VodFilterParams();
        public VodPath VodPath = VodPath.Unknow;
        public bool bUseFavoritesList = false;

        /// <summary>
        /// Deepest path entry, or null when the path is empty.
        /// </summary>
        public VodNode LastItemInPathOrNull
        {
            get
            {
                if (Path2.Count > 0)
                {
                    return Path2[Path2.Count - 1];
                }
                return null;
            }
        }

        /// <summary>
        /// Scans from the deepest entry, so a genre nested under another genre wins. It never
        /// returns null: with no genre folder on the path it falls back to the root-level All
        /// genre.
        /// </summary>
        public VodGenre LastGenreInPath
        {
            get
            {
                for (int i = Path2.Count-1; i >= 0; i--)
                {
                    VodGenreFolder2 folder = Path2[i].Item as VodGenreFolder2;
                    if (folder != null)
                    {
                        return folder.Genre;
                    }
                }
                return VodGenre.All2(VodGenre.ELevel.Root);
            }
        }

        /// <summary>
        /// Unlike LastGenreInPath, this scans from the root and returns null when no genre folder
        /// is on the path.
        /// </summary>
        public VodGenre RootGenre
        {
            get
            {
                foreach (VodNode node in Path2)
                {
                    VodGenreFolder2 folder = node.Item as VodGenreFolder2;
                    if (folder != null)
                    {
                        return folder.Genre;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// The copy is shallow for the path and sort. The new Path2 is a separate list holding the
        /// same VodNode objects, and SortType is the same VodSortType instance, so changing Type or
        /// IsInvert on the copy also changes the original. VodPath and FilterParams go through
        /// their own Clone.
        /// </summary>
        public VodRequestParams Clone()
        {
            VodRequestParams result = new VodRequestParams();
            result.Path2.AddRange(Path2);
            result.SortType = SortType;
            result.VodPath = VodPath.Clone();
            result.FilterParams = FilterParams.Clone();
            result.bUseFavoritesList = bUseFavoritesList;
            return result;
        }

        /// <summary>
        /// Two requests match when their paths have equal length, every position has the same node
        /// ID and type tag, and their filters match. SortType, VodPath and bUseFavoritesList are
        /// not compared.
        /// </summary>
        public bool IsSame(VodRequestParams r)
        {
            if (r.Path2.Count != Path2.Count)
            {
                return false;
            }
            for (int i = 0; i < r.Path2.Count; i++)
            {
                if (Path2[i].ID != r.Path2[i].ID || Path2[i].IRequestPathItem_GetItemID() != r.Path2[i].IRequestPathItem_GetItemID())
                {
                    return false;
                }
            }
            return FilterParams.IsSame(r.FilterParams);
        }

        /// <summary>
        /// True if the source, or any single node on the path, asks for no caching; a null source
        /// is skipped.
        /// </summary>
        public bool IsPreventCaching(IVodSource vodSource)
        {
            if (vodSource != null && vodSource.IVodSource_IsPreventCaching())
            {
                return true;
            }
            foreach (VodNode node in Path2)
            {
                if (node.IsPreventCaching())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Relinks each entry's Parent to the entry before it; the first entry's Parent is left as
        /// it is.
        /// </summary>
        public void UpdateParent()
        {
            for (int i = 1; i < Path2.Count; i++)
            {
                Path2[i].Parent = Path2[i - 1];
            }
        }

        /// <summary>
        /// Check current path and remove parts to root if we are going backward.
        /// </summary>
        /// <param name="node"></param>
        /// <returns>"l" param for selecting item. If returns null then cur item selected.</returns>
        public VodNode ApplyCurrentPath(VodNode node)
        {
            // Folders met while climbing up from node that are not yet on the path, collected
            // deepest first.
            List<VodNode> addStack = new List<VodNode>();
            while (node != null)
            {
                // Only nodes with a Childs list, meaning folders, can match a path entry; plain
                // items are climbed past.
                if (node.Childs != null)
                {
                    // Searching from the deepest entry finds the nearest common ancestor. Example:
                    // Path2 = [A, B, C] and node is a film under folder D whose parent is B. D is
                    // stacked, B matches at index 1, C is removed, D is appended to give [A, B,
                    // D], and D is returned.
                    for (int i = Path2.Count - 1; i >= 0; i--)
                    {
                        if (Path2[i].IsSame(node))
                        {
                            // Everything deeper than the match is dropped before appending, so the
                            // path stays a single chain.
                            while (Path2.Count > i + 1)
                            {
                                Path2.RemoveAt(i + 1);
                            }
                            // addStack is deepest first, so walking it backwards appends the
                            // folders in root-first order.
                            for (int j = addStack.Count - 1; j >= 0; j--)
                            {
                                Path2.Add(addStack[j]);
                            }
                            // addStack[0] is the deepest newly added folder. When node itself
                            // matches (moving back up), nothing is added and null is returned.
                            if (addStack.Count > 0)
                            {
                                return addStack[0];
                            }
                            else
                            {
                                return null;
                            }
                        }
                    }
                    addStack.Add(node);
                }
                node = node.Parent;
            }
            // No ancestor is on the path, so Path2 is left unchanged.
            return null;
        }

        public void Save()
        {
            if (PEMain.st.peConfig != null)
            {
                PEMain.st.peConfig.WriteInt("VOD", "SortTypeID", (int)SortType.Type);
                PEMain.st.peConfig.WriteBool("VOD", "SortTypeInv", SortType.IsInvert);

                // Load reads only this many folders, so entries left over from a longer earlier
                // path are ignored.
                PEMain.st.peConfig.WriteInt("VOD", "FoldersCount", (int)Path2.Count);
                for (int i = 0; i < Path2.Count; i++)
                {
                    string it = "Folder" + i.ToString();
                    VodNode node = Path2[i];
                    PEMain.st.peConfig.WriteString("VOD", it + "T", node.IRequestPathItem_GetItemID());
                    PEMain.st.peConfig.WriteString("VOD", it + "I", node.ID);
                    PEMain.st.peConfig.WriteString("VOD", it + "C", node.GetCaption());
                    VodGenreFolder2 genre = node.Item as VodGenreFolder2;
                    if (genre != null)
                    {
                        PEMain.st.peConfig.WriteString("VOD", it + "A", genre.Genre.Alias2);
                        PEMain.st.peConfig.WriteInt("VOD", it + "L", (int)genre.Genre.Level);
                    }
                }

                PEMain.st.peConfig.WriteString("VOD", "SearchLine", FilterParams.Name);
                PEMain.st.peConfig.WriteBool("VOD", "SearchLineFromBegin", FilterParams.bSearchLineFromBegin);
                PEMain.st.peConfig.WriteBool("VOD", "SearchLineIncludeOriginal", FilterParams.bSearchLineIncludeOrigenal);
            }
        }

        public void Load()
        {
            // The default sort type is set first, so it holds even when the saved position is not
            // restored or peConfig is null.
            SortType.Type = TALSALIA.Customization.CpcEnginesCustomManager.Current.GetDefaultVodSortType();
            // With this customization flag set, the path and search line keep their current values
            // and only the default sort is applied.
            if (TALSALIA.Customization.CpcEnginesCustomManager.Current.GetDefault_BoolValue(TALSALIA.Customization.ECpcBool.BrariRoNotSaveVODPosition))
            {
                return;
            }
            if (PEMain.st.peConfig != null)
            {
                // Saved values override the defaults, and each read falls back to the value just
                // set when its key is missing.
                SortType.Type = (VodSortType.Types)PEMain.st.peConfig.ReadInt("VOD", "SortTypeID", (int)SortType.Type);
                SortType.IsInvert = PEMain.st.peConfig.ReadBool("VOD", "SortTypeInv", SortType.IsInvert);

                string sourceID = PEMain.st.peConfig.ReadString("VOD", "CategoryID", "");

                int numItems = PEMain.st.peConfig.ReadInt("VOD", "FoldersCount", 0);
                // The path is rebuilt from scratch, dropping any entries already present.
                Path2.Clear();

                List<string> rawPath = new List<string>();
                for (int i = 0; i < numItems; i++)
                {
                    string name = "Folder" + i.ToString();
                    string type = PEMain.st.peConfig.ReadString("VOD", name + "T", "");
                    // An empty type ends the read early, so a gap in the saved folders cuts the
                    // path off at that point.
                    if (type == "")
                    {
                        break;
                    }
                    sourceID = PEMain.st.peConfig.ReadString("VOD", name + "I", "");
                    string caption = PEMain.st.peConfig.ReadString("VOD", name + "C", "");

                    switch (type)
                    {
                        case PathItemID.ChListFolder:
                            // This continue moves on to the next saved folder, skipping a
                            // channel-list entry that has no ID.
                            if (string.IsNullOrEmpty(sourceID))
                            {
                                continue;
                            }
                            // Channel-list folders cannot be rebuilt here. Their IDs are collected
                            // and resolved against the live channel trees after the loop.
                            rawPath.Add(sourceID);
                            break;

                        case PathItemID.Genre:
                            // Genre folders are rebuilt from the saved ID, caption, level and
                            // alias; a missing level reads as 0.
                            int levelGenre = PEMain.st.peConfig.ReadInt("VOD", name + "L", (int)0);
                            VodGenre genre = new VodGenre(sourceID, caption, (VodGenre.ELevel)levelGenre);
                            genre.Alias2 = PEMain.st.peConfig.ReadString("VOD", name + "A", "");
                            Path2.Add(VodGenreFolder2.CreateNode(genre));
                            break;
                    }
                }
                // When any channel-list ID was collected, DoRawPathIfNeed clears Path2, which
                // drops the genre nodes just added, and rebuilds the path from the first collected
                // ID alone.
                VodSources.ChListVodSource.DoRawPathIfNeed(this, rawPath);
                // A fresh filter replaces the current one, so only the search fields below come
                // from saved state; every other filter setting returns to its default.
                FilterParams = new VodFilterParams();
                FilterParams.Name = PEMain.st.peConfig.ReadString("VOD", "SearchLine", FilterParams.Name);
                FilterParams.bSearchLineFromBegin = PEMain.st.peConfig.ReadBool("VOD", "SearchLineFromBegin", FilterParams.bSearchLineFromBegin);
                FilterParams.bSearchLineIncludeOrigenal = PEMain.st.peConfig.ReadBool("VOD", "SearchLineIncludeOriginal", FilterParams.bSearchLineIncludeOrigenal);
            }
        }
    }

    /// <summary>
    /// Sort choice for a VOD list: Type names the key, and IsInvert selects the other comparer set
    /// in SortIfNeed.
    /// </summary>
    public class VodSortType
    {
        public Types Type;
        public bool IsInvert = false;

        public enum Types
        {
            ByCaption,
            ByIMDb,
            ByKinoPoisk,
            ByYear2,
            ByDateInProviderBase,
            LastEpisod,
            None
        }

        /// <summary>
        /// For None and ByCaption, the non-inverted order counts as A to Z; for every other type,
        /// only the inverted order does.
        /// </summary>
        public bool IsA2ZSoftDirection
        {
            get
            {
                if (Type == Types.None || Type == Types.ByCaption)
                {
                    return !IsInvert;
                }
                return IsInvert;
            }
        }

        /// <summary>
        /// Localized label for the sort menu; None and any unlisted value share the
        /// Provider_NoSource string.
        /// </summary>
        public string Caption
        {
            get
            {
                switch (Type)
                {
                    case VodSortType.Types.ByCaption: return g.GetString("Vod_SortByCaption");
                    case VodSortType.Types.ByIMDb: return g.GetString("Vod_SortByIMDb");
                    case VodSortType.Types.ByKinoPoisk: return g.GetString("Vod_SortByKinoPoisk");
                    case VodSortType.Types.ByYear2: return g.GetString("Vod_SortByYear");
                    case VodSortType.Types.ByDateInProviderBase: return g.GetString("Vod_SortByDateInProviderBase");
                    case VodSortType.Types.LastEpisod: return "Vod_SortByLastEpisod";
                    default: return g.GetString("Provider_NoSource");
                }
            }
        }

        public VodSortType(Types id)
        {
            Type = id;
        }

        public bool IsSame(VodSortType g)
        {
            return Type == g.Type && g.IsInvert == IsInvert;
        }

        /// <summary>
        /// Folders come first, then captions ordered by string.CompareTo. A null caption makes the
        /// pair equal, and any exception during the comparison also yields 0. Example: folder
        /// against film gives 0 - 1 = -1, so the folder comes first.
        /// </summary>
        int CompareByCaption(VodNode a, VodNode b)
        {
            try
            {
                if ((a.Childs != null) != (b.Childs != null))
                {
                    // Folder < File, если a-folder, b-file, sorted часть VodFolderFilm2 попадает не наверх а внизу
                    return (b.Childs != null ? 1 : 0) - (a.Childs != null ? 1 : 0);
                }
                var cA = a.GetCaption();
                var cB = b.GetCaption();
                if (cA == null || cB == null)
                {
                    return 0;
                }
                return a.GetCaption().CompareTo(b.GetCaption());
            }
            catch
            {
            }
            return 0;
        }

        /// <summary>
        /// Folders come first. A node without FilmInfo sorts before one with it, and two nodes
        /// without FilmInfo fall back to caption order. Rated items go highest ImdbRate first,
        /// because ib is compared to ia.
        /// </summary>
        int CompareByIMDb(VodNode a, VodNode b)
        {
            if ((a.Childs != null) != (b.Childs != null))
            {
                // Folder < File, если a-folder, b-file, sorted часть VodFolderFilm2 попадает не наверх а внизу
                return (b.Childs != null ? 1 : 0) - (a.Childs != null ? 1 : 0);
            }
            FilmInfo ia = a.FilmInfo_Get();
            FilmInfo ib = b.FilmInfo_Get();
            if (ia == null && ib == null)
            {
                return a.GetCaption().CompareTo(b.GetCaption());
            }
            if (ia == null)
            {
                return -1;
            }
            if (ib == null)
            {
                return 1;
            }
            return ib.ImdbRate.CompareTo(ia.ImdbRate);
        }

        /// <summary>
        /// Same scheme as CompareByIMDb, using KinoPoiskRate: highest rating first.
        /// </summary>
        int CompareByKP(VodNode a, VodNode b)
        {
            if ((a.Childs != null) != (b.Childs != null))
            {
                // Folder < File, если a-folder, b-file, sorted часть VodFolderFilm2 попадает не наверх а внизу
                return (b.Childs != null ? 1 : 0) - (a.Childs != null ? 1 : 0);
            }
            FilmInfo ia = a.FilmInfo_Get();
            FilmInfo ib = b.FilmInfo_Get();
            if (ia == null && ib == null)
            {
                return a.GetCaption().CompareTo(b.GetCaption());
            }
            if (ia == null)
            {
                return -1;
            }
            if (ib == null)
            {
                return 1;
            }
            return ib.KinoPoiskRate.CompareTo(ia.KinoPoiskRate);
        }

        /// <summary>
        /// Same scheme, using Year: newest year first.
        /// </summary>
        int CompareByYear(VodNode a, VodNode b)
        {
            if ((a.Childs != null) != (b.Childs != null))
            {
                // Folder < File, если a-folder, b-file, sorted часть VodFolderFilm2 попадает не наверх а внизу
                return (b.Childs != null ? 1 : 0) - (a.Childs != null ? 1 : 0);
            }
            FilmInfo ia = a.FilmInfo_Get();
            FilmInfo ib = b.FilmInfo_Get();
            if (ia == null && ib == null)
            {
                return a.GetCaption().CompareTo(b.GetCaption());
            }
            if (ia == null)
            {
                return -1;
            }
            if (ib == null)
            {
                return 1;
            }
            return ib.Year.CompareTo(ia.Year);
        }

        /// <summary>
        /// Same scheme, but ia is compared to ib, so the earliest DateInProviderBase comes first.
        /// </summary>
        int CompareByDateInProviderBase(VodNode a, VodNode b)
        {
            if ((a.Childs != null) != (b.Childs != null))
            {
                // Folder < File, если a-folder, b-file, sorted часть VodFolderFilm2 попадает не наверх а внизу
                return (b.Childs != null ? 1 : 0) - (a.Childs != null ? 1 : 0);
            }
            FilmInfo ia = a.FilmInfo_Get();
            FilmInfo ib = b.FilmInfo_Get();
            if (ia == null && ib == null)
            {
                return a.GetCaption().CompareTo(b.GetCaption());
            }
            if (ia == null)
            {
                return -1;
            }
            if (ib == null)
            {
                return 1;
            }
            return ia.DateInProviderBase.CompareTo(ib.DateInProviderBase);
        }

        /// <summary>
        /// Plain ascending Index order; folders are not separated from items.
        /// </summary>
        int CompareByIndex(VodNode a, VodNode b)
        {
            return a.Index.CompareTo(b.Index);
        }

        /// <summary>
        /// Mirror of CompareByCaption: films before folders (folder against film gives 1 - 0 = 1),
        /// and captions in descending order.
        /// </summary>
        int InvertedCompareByCaption(VodNode a, VodNode b)
        {
            try
            {
                if ((a.Childs != null) != (b.Childs != null))
                {
                    // Folder < File, если a-folder, b-file, sorted часть VodFolderFilm2 попадает не наверх а внизу
                    return (a.Childs != null ? 1 : 0) - (b.Childs != null ? 1 : 0);
                }
                var cA = a.GetCaption();
                var cB = b.GetCaption();
                if (cA == null || cB == null)
                {
                    return 0;
                }
                return b.GetCaption().CompareTo(a.GetCaption());
            }
            catch
            {
            }
            return 0;
        }

        /// <summary>
        /// Mirror of CompareByIMDb: films before folders, nodes without FilmInfo last, two such
        /// nodes in descending caption order, and ratings lowest first.
        /// </summary>
        int InvertedCompareByIMDb(VodNode a, VodNode b)
        {
            if ((a.Childs != null) != (b.Childs != null))
            {
                // Folder < File, если a-folder, b-file, sorted часть VodFolderFilm2 попадает не наверх а внизу
                return (a.Childs != null ? 1 : 0) - (b.Childs != null ? 1 : 0);
            }
            FilmInfo ia = a.FilmInfo_Get();
            FilmInfo ib = b.FilmInfo_Get();
            if (ia == null && ib == null)
            {
                return b.GetCaption().CompareTo(a.GetCaption());
            }
            if (ia == null)
            {
                return 1;
            }
            if (ib == null)
            {
                return -1;
            }
            return ia.ImdbRate.CompareTo(ib.ImdbRate);
        }

        /// <summary>
        /// Mirror of CompareByKP: lowest KinoPoiskRate first, nodes without FilmInfo last.
        /// </summary>
        int InvertedCompareByKP(VodNode a, VodNode b)
        {
            if ((a.Childs != null) != (b.Childs != null))
            {
                // Folder < File, если a-folder, b-file, sorted часть VodFolderFilm2 попадает не наверх а внизу
                return (a.Childs != null ? 1 : 0) - (b.Childs != null ? 1 : 0);
            }
            FilmInfo ia = a.FilmInfo_Get();
            FilmInfo ib = b.FilmInfo_Get();
            if (ia == null && ib == null)
            {
                return b.GetCaption().CompareTo(a.GetCaption());
            }
            if (ia == null)
            {
                return 1;
            }
            if (ib == null)
            {
                return -1;
            }
            return ia.KinoPoiskRate.CompareTo(ib.KinoPoiskRate);
        }

        /// <summary>
        /// Mirror of CompareByYear: oldest year first, nodes without FilmInfo last.
        /// </summary>
        int InvertedCompareByYear(VodNode a, VodNode b)
        {
            if ((a.Childs != null) != (b.Childs != null))
            {
                // Folder < File, если a-folder, b-file, sorted часть VodFolderFilm2 попадает не наверх а внизу
                return (a.Childs != null ? 1 : 0) - (b.Childs != null ? 1 : 0);
            }
            FilmInfo ia = a.FilmInfo_Get();
            FilmInfo ib = b.FilmInfo_Get();
            if (ia == null && ib == null)
            {
                return b.GetCaption().CompareTo(a.GetCaption());
            }
            if (ia == null)
            {
                return 1;
            }
            if (ib == null)
            {
                return -1;
            }
            return ia.Year.CompareTo(ib.Year);
        }

        /// <summary>
        /// Mirror of CompareByDateInProviderBase: latest DateInProviderBase first.
        /// </summary>
        int InvertedCompareByDateInProviderBase(VodNode a, VodNode b)
        {
            if ((a.Childs != null) != (b.Childs != null))
            {
                // Folder < File, если a-folder, b-file, sorted часть VodFolderFilm2 попадает не наверх а внизу
                return (a.Childs != null ? 1 : 0) - (b.Childs != null ? 1 : 0);
            }
            FilmInfo ia = a.FilmInfo_Get();
            FilmInfo ib = b.FilmInfo_Get();
            if (ia == null && ib == null)
            {
                return b.GetCaption().CompareTo(a.GetCaption());
            }
            if (ia == null)
            {
                return 1;
            }
            if (ib == null)
            {
                return -1;
            }
            return ib.DateInProviderBase.CompareTo(ia.DateInProviderBase);
        }

        /// <summary>
        /// Descending Index order.
        /// </summary>
        int InvertedCompareByIndex(VodNode a, VodNode b)
        {
            return b.Index.CompareTo(a.Index);
        }


        /// <summary>
        /// Sorts the list in place with List.Sort, which is not stable, so entries that compare
        /// equal may change places.
        /// </summary>
        public void SortIfNeed(List<VodNode> list, IVodSource src)
        {
            // Sources flagged SortByServerSide deliver their lists already ordered.
            if (src != null && (src.IVodSource_VodSourceFlags() & EVodSourceFlags.SortByServerSide) != 0)
            {
                return;
            }
            if (list == null)
            {
                return;
            }
            if (list.Count == 0)
            {
                return;
            }
            // The first item decides the kind of the whole list, and a list starting with a genre
            // folder keeps its given order.
            if (list[0].Item is VodGenreFolder2)
            {
                return;
            }
            if (IsInvert)
            {
                // Source folders are always ordered by caption, whatever Type is.
                if (list[0].Item is VodSourceFolder)
                {
                    list.Sort(InvertedCompareByCaption);
                    return;
                }
                // With IsInvert set, the rating, year and date types use the plain comparers:
                // highest IMDb or KinoPoisk rating first, newest year first and earliest date
                // first. LastEpisod has no case in either branch, so such a list keeps its order.
                switch (Type)
                {
                    case VodSortType.Types.None:
                        list.Sort(InvertedCompareByIndex);
                        break;

                    case VodSortType.Types.ByCaption:
                        list.Sort(InvertedCompareByCaption);
                        break;

                    case VodSortType.Types.ByIMDb:
                        list.Sort(CompareByIMDb);
                        break;

                    case VodSortType.Types.ByKinoPoisk:
                        list.Sort(CompareByKP);
                        break;

                    case VodSortType.Types.ByYear2:
                        list.Sort(CompareByYear);
                        break;

                    case VodSortType.Types.ByDateInProviderBase:
                        list.Sort(CompareByDateInProviderBase);
                        break;
                }
            }
            else
            {
                if (list[0].Item is VodSourceFolder)
                {
                    list.Sort(CompareByCaption);
                    return;
                }
                // Without IsInvert, the rating, year and date types use the Inverted comparers:
                // lowest rating first, oldest year first and latest date first, with nodes lacking
                // FilmInfo at the end.
                switch (Type)
                {
                    case VodSortType.Types.None:
                        list.Sort(CompareByIndex);
                        break;

                    case VodSortType.Types.ByCaption:
                        list.Sort(CompareByCaption);
                        break;

                    case VodSortType.Types.ByIMDb:
                        list.Sort(InvertedCompareByIMDb);
                        break;

                    case VodSortType.Types.ByKinoPoisk:
                        list.Sort(InvertedCompareByKP);
                        break;

                    case VodSortType.Types.ByYear2:
                        list.Sort(InvertedCompareByYear);
                        break;

                    case VodSortType.Types.ByDateInProviderBase:
                        list.Sort(InvertedCompareByDateInProviderBase);
                        break;
                }
            }
        }
    }
}
