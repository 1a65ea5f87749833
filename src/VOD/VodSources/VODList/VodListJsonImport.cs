/*
 * Turns a JSON playlist into a tree of VOD nodes. Import accepts either a top-level array or an
 * object holding one under films, movies, items or list, and passes each element to AddItem.
 * AddItem makes a serial folder for an element carrying seasons, series or episodes and recurses
 * into them, or makes a film for an element with a stream URL. FillInfo and Str read the
 * descriptive fields by trying alternative property names in order.
 */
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
        /// Films read from JSON carry all their data up front, so they are marked fully present.
        /// </summary>
        static VodFilm CreateItem()
        {
            VodFilm result = new VodFilm();
            result.PresentFlags = VodBaseItem.EPresentFlags.AllREADY;
            return result;
        }


        public static List<VodNode> Import(string text)
        {
            List<VodNode> result = new List<VodNode>();
            // Malformed text makes JsonDocument.Parse throw. A root that is neither an array nor
            // an object holding one of the listed arrays gives an empty list.
            using var doc = System.Text.Json.JsonDocument.Parse(text);
            var root = doc.RootElement;
            if (root.ValueKind == System.Text.Json.JsonValueKind.Object)
                root = FirstArray(root, "films", "movies", "items", "list") ?? root;
            if (root.ValueKind == System.Text.Json.JsonValueKind.Array)
                foreach (var e in root.EnumerateArray())
                    AddItem(result, e, null, ELevel.Root);
            return result;
        }

        /// <summary>
        /// A property that exists but is not an array is passed over in favour of the next name.
        /// </summary>
        static System.Text.Json.JsonElement? FirstArray(System.Text.Json.JsonElement e, params string[] names)
        {
            foreach (var n in names)
                if (e.TryGetProperty(n, out var v) && v.ValueKind == System.Text.Json.JsonValueKind.Array)
                    return v;
            return null;
        }

        /// <summary>
        /// The first name present wins even if its value is empty. Non-string values are rendered
        /// with ToString, so the number 2010 becomes the text 2010.
        /// </summary>
        static string Str(System.Text.Json.JsonElement e, params string[] names)
        {
            foreach (var n in names)
                if (e.TryGetProperty(n, out var v))
                    return v.ValueKind == System.Text.Json.JsonValueKind.String ? v.GetString() : v.ToString();
            return "";
        }

        static void FillInfo(FilmInfo fi, System.Text.Json.JsonElement e)
        {
            // Fields nested in an info object take precedence over the element's own fields.
            if (e.TryGetProperty("info", out var info) && info.ValueKind == System.Text.Json.JsonValueKind.Object)
                e = info;
            fi._Caption = Str(e, "name", "title", "caption");
            fi.OrigenalCaption = Str(e, "original_name", "original_title");
            fi.ShortDescription = Str(e, "description", "plot");
            fi.SmallLogoUrl = Str(e, "logo", "poster", "image", "icon");
            fi.BigLogoUrl = Str(e, "big_logo", "backdrop");
            fi.TextGenres = Str(e, "genre", "genres");
            fi.Country = Str(e, "country");
            fi.Director = Str(e, "director");
            fi.Actors = Str(e, "actors", "cast");
            // A year that does not parse, such as empty text, leaves Year at 0.
            int.TryParse(Str(e, "year"), out fi.Year);
        }

        /// <summary>A film (with its url), a serial (its seasons) or a season (its series); a serial's seasons and series become child nodes.</summary>
        static void AddItem(List<VodNode> list, System.Text.Json.JsonElement e, VodNode parent, ELevel level)
        {
            if (e.ValueKind != System.Text.Json.JsonValueKind.Object) return;
            // seasons is checked first, so an element carrying both seasons and episodes uses
            // seasons.
            var childs = FirstArray(e, "seasons") ?? FirstArray(e, "series", "episodes");
            if (childs != null)
            {
                VodSerialFolder sf = new VodSerialFolder();
                sf.PresentFlags = VodBaseItem.EPresentFlags.AllREADY | VodBaseItem.EPresentFlags.Serials;
                FillInfo(sf.FilmInfo, e);
                // The node ID is the element's id, or its caption when id is missing or empty.
                var node = new VodNode(Str(e, "id") is string id && id != "" ? id : sf.FilmInfo._Caption, sf, parent);
                foreach (var c in childs.Value.EnumerateArray())
                    AddItem(node.Childs, c, node, level == ELevel.Root ? ELevel.Season : ELevel.Seria);
                list.Add(node);
                return;
            }
            string url = Str(e, "url", "file", "link", "stream");
            // An element with neither children nor a stream URL is dropped.
            if (url == "") return;
            VodFilm film = CreateItem();
            FillInfo(film.FilmInfo, e);
            film.SubStreams.Add(new VodFilmFile(url));
            list.Add(new VodNode(Str(e, "id") is string fid && fid != "" ? fid : url, film, parent));
        }
    }
}
