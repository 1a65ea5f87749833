// Part of the stand-ins for the servers the program talks to (see Program.cs): a Stalker-like portal, as the
// program's Providers/Stalker/API commands call it: {portal}server/load.php or, for an older portal,
// {portal}portal.php, with ?type=&action= (stb: handshake, get_profile, do_auth; itv: get_genres,
// get_all_channels, get_ordered_list, get_epg_info, create_link; vod: get_categories,
// get_genres_by_category_alias, get_ordered_list, create_link). The portal answers where the folder holds
// that script's file (e.g. stalker_portal/server/load.php, empty). The box's MAC comes in the cookie; the
// handshake gives it a token that every other request must bring as its bearer; a box whose MAC is not an
// account of accounts.txt is refused ("Device is not registered"). Channels, guide and films come from the
// folder (Folder.cs); so do the series (type=series: get_categories, get_ordered_list: the series of a
// category or, by movie_id, its seasons with their episodes; a season's cmd with &series= gives an episode's
// link through vod create_link).
using System.Text.RegularExpressions;

namespace Servers
{
    static class Stalker
    {
        const int PageItems = 14;

        static Response Js(object js) => Xtream.Json(new { js });

        public static Response Answer(Request q, Folder f)
        {
            if (!(q.Path.EndsWith("/server/load.php") || q.Path.EndsWith("/portal.php")) || f.FileOf(q.Path) == null)
                return null;
            var m = Regex.Match(q.Header("Cookie"), @"(?:^|;\s*)mac=([^;]*)");
            string mac = m.Success ? Uri.UnescapeDataString(m.Groups[1].Value) : "";
            string token = "T" + mac.Replace(":", "").ToUpperInvariant();
            string action = q.Q("type") + "." + q.Q("action");
            if (action == "stb.handshake")
                return Js(new { token });
            if (q.Header("Authorization") != "Bearer " + token)
                return Js(new { error = "Authorization failed." });
            if (action == "stb.do_auth")
                return f.IsAccount(q.Q("login"), q.Q("password")) ? Js(new { token }) : Js(new { error = "Wrong login or password" });
            bool registered = f.Password(mac) != null;
            if (action == "stb.get_profile")
                return registered ? Js(new { id = token, name = mac, status = 0, token }) : Js(new { block_msg = "Device is not registered", status = 1 });
            if (!registered)
                return Js(new { error = "Authorization failed." });
            var channels = f.Channels();
            var groups = Xtream.Groups(channels);
            string GenreId(Channel c) => c.Group == "" ? "" : (groups.IndexOf(c.Group) + 1).ToString();
            object Ch(Channel c) => new
            {
                id = c.Id.ToString(), name = c.Name, number = c.Id.ToString(), tv_genre_id = GenreId(c), logo = c.Logo, censored = 0,
                cmd = "ffmpeg " + c.Url, cmds = new[] { new { id = c.Id.ToString(), url = "ffmpeg " + c.Url } },
                tv_archive_duration = c.ArchiveDays * 24, enable_tv_archive = c.ArchiveDays > 0 ? 1 : 0,
            };
            int page = Math.Max(1, int.TryParse(q.Q("p"), out int p) ? p : 1);
            object Page<T>(List<T> all, Func<T, object> item) => new
            {
                total_items = all.Count, max_page_items = PageItems, selected_item = 0, cur_page = page,
                data = all.Skip((page - 1) * PageItems).Take(PageItems).Select(item),
            };
            // the series: series/CATEGORY/SERIES/[SEASON/]EPISODE.ext, read when asked for
            List<List<Film>> series = null;
            List<List<Film>> AllSeries() => series ??= Xtream.Series(f);
            string Sid(List<Film> s) => (AllSeries().IndexOf(s) + 1).ToString();
            switch (action)
            {
                case "itv.get_genres":
                    return Js(new[] { new { id = "*", title = "All", alias = "*", censored = 0 } }.Concat(groups.Select((g, i) => new { id = (i + 1).ToString(), title = g, alias = g.ToLowerInvariant(), censored = 0 })));
                case "itv.get_all_channels":
                    return Js(new { total_items = channels.Count, data = channels.Select(Ch) });
                case "itv.get_ordered_list":
                    return Js(Page(channels.Where(c => q.Q("genre") is var g && (g == "" || g == "*" || GenreId(c) == g)).ToList(), Ch));
                case "itv.get_epg_info":
                    var now = DateTime.UtcNow;
                    var until = now.AddHours(int.TryParse(q.Q("period"), out int h) ? h : 24);
                    var data = new Dictionary<string, object>();
                    foreach (var c in channels)
                        data[c.Id.ToString()] = f.Guide(c).Where(e => e.Stop > now && e.Start < until).Select((e, i) => new
                        {
                            id = c.Id * 100000 + i, ch_id = c.Id.ToString(), name = e.Title, descr = e.Desc, t_time = e.Start.ToString("HH:mm"),
                            start_timestamp = Unix(e.Start), stop_timestamp = Unix(e.Stop), duration = (long)(e.Stop - e.Start).TotalSeconds,
                            mark_archive = c.ArchiveDays > 0 && e.Stop <= now ? 1 : 0,
                        });
                    return Js(new { data });
                case "itv.create_link":
                    var link = channels.FirstOrDefault(c => "ffmpeg " + c.Url == q.Q("cmd") || c.Url == q.Q("cmd"));
                    return link == null ? Js(new { error = "Channel not found" }) : Js(new { id = link.Id.ToString(), cmd = "ffmpeg " + Token(link.Url, token) });
                case "vod.get_categories":
                case "series.get_categories":
                    return Js(new[] { new { id = "*", title = "All", alias = "*" } }.Concat(f.Categories(action.Split('.')[0]).Select((n, i) => new { id = (i + 1).ToString(), title = n, alias = n.ToLowerInvariant() })));
                case "vod.get_genres_by_category_alias":
                    return Js(new[] { new { id = "*", title = "All" } }.Concat(FilmGenres(f, q.Q("cat_alias")).Select(g => new { id = g.Id, title = g.Name })));
                case "vod.get_ordered_list":
                    string cat = q.Q("category"), gq = q.Q("genre");
                    string genre = gq == "" || gq == "*" ? null : FilmGenres(f, "*").FirstOrDefault(g => g.Id == gq).Name;
                    var films = f.Films("vod").Where(x => (cat == "" || cat == "*" || x.CategoryId.ToString() == cat) && (q.Q("movie_id") == "" || x.Id.ToString() == q.Q("movie_id"))
                        && (genre == null || genre == x.I("genre"))).ToList();
                    return Js(Page(films, x => new
                    {
                        id = x.Id.ToString(), name = x.Name, o_name = x.Name, description = x.I("plot"), year = x.I("year"), rating_imdb = x.I("rating"),
                        director = x.I("director"), actors = x.I("actors"), screenshot_uri = x.Poster, category_id = x.CategoryId.ToString(),
                        cmd = "/media/file_" + x.Id + ".mpg",
                    }));
                case "series.get_ordered_list" when q.Q("movie_id") != "":
                    // the seasons of a series: each with its episodes' numbers and its link
                    var one = AllSeries().FirstOrDefault(s => Sid(s) == q.Q("movie_id").Split(':')[0]);
                    var seasons = one == null ? new List<IGrouping<int, Film>>() : one.GroupBy(e => e.Season).ToList();
                    return Js(new
                    {
                        total_items = seasons.Count, max_page_items = seasons.Count, selected_item = 0, cur_page = 1,
                        data = seasons.Select(g => new
                        {
                            id = Sid(one) + ":" + g.Key, name = "Season " + g.Key, o_name = "Season " + g.Key, description = one[0].I("plot"),
                            screenshot_uri = one[0].Poster, series = g.Select((e, i) => i + 1), cmd = "/media/series_" + Sid(one) + "_" + g.Key + ".mpg",
                        }),
                    });
                case "series.get_ordered_list":
                    string scat = q.Q("category");
                    return Js(Page(AllSeries().Where(s => scat == "" || scat == "*" || s[0].CategoryId.ToString() == scat).ToList(), s => new
                    {
                        id = Sid(s), name = s[0].Series, o_name = s[0].Series, description = s[0].I("plot"), year = s[0].I("year"),
                        rating_imdb = s[0].I("rating"), actors = s[0].I("cast"), screenshot_uri = s[0].Poster, category_id = s[0].CategoryId.ToString(),
                    }));
                case "vod.create_link" when Regex.Match(q.Q("cmd"), @"/media/series_(\d+)_(\d+)\.mpg") is var sm && sm.Success:
                    var episode = AllSeries().FirstOrDefault(s => Sid(s) == sm.Groups[1].Value)?.Where(e => e.Season.ToString() == sm.Groups[2].Value)
                        .ElementAtOrDefault((int.TryParse(q.Q("series"), out int n) ? n : 1) - 1);
                    return episode == null ? Js(new { error = "Video not found" }) : Js(new { id = episode.Id.ToString(), cmd = "ffmpeg " + Token(f.UrlOf(episode.File), token) });
                case "vod.create_link":
                    var fm = Regex.Match(q.Q("cmd"), @"/media/file_(\d+)\.mpg");
                    var film = fm.Success ? f.Films("vod").FirstOrDefault(x => x.Id.ToString() == fm.Groups[1].Value) : null;
                    return film == null ? Js(new { error = "Video not found" }) : Js(new { id = film.Id.ToString(), cmd = "ffmpeg " + Token(f.UrlOf(film.File), token) });
            }
            return Js(Array.Empty<object>());
        }

        /// <summary>The genres (FILM.txt's genre=) of the films of a category (by its alias, "*": all), ID 1, 2, ... over all the films.</summary>
        static IEnumerable<(string Id, string Name)> FilmGenres(Folder f, string alias)
        {
            var films = f.Films("vod");
            var all = films.Select(x => x.I("genre")).Where(g => g != "").Distinct().OrderBy(g => g, StringComparer.Ordinal).ToList();
            return all.Select((g, i) => ((i + 1).ToString(), g))
                .Where(g => films.Any(x => x.I("genre") == g.Item2 && (alias == "*" || x.Category.ToLowerInvariant() == alias)));
        }

        static string Token(string url, string token) => url + (url.Contains('?') ? "&" : "?") + "play_token=" + token;

        static long Unix(DateTime t) => (long)(t - DateTime.UnixEpoch).TotalSeconds;
    }
}
