using System.Collections.Generic;
using VOD;

namespace VOD.VodSources.VODList
{
    class VodListJsonImport
    {
        private enum ELevel
        {
            Root,
            SeasonList,
            Season,
            Seria,
            Film,
            InfoOfFilm,
            InfoOfSeason,
            Genre,
            country,
        }
        /// <summary>
        /// Items are created already marked as fully present, so no further detail requests are
        /// expected for them.
        /// </summary>
        static VodFilm CreateItem()
        {
            VodFilm result = new VodFilm();
            result.PresentFlags = VodBaseItem.EPresentFlags.AllREADY;
            return result;
        }


        /// <summary>
        /// Returns a new list on every call; an empty input gives an empty list.
        /// </summary>
        public static List<VodNode> Import(string text)
        {
            List<VodNode> result = new List<VodNode>();
            return result;
        }
    }
}
