// Part of the stand-ins for the servers the program talks to (see Program.cs): an Xtream-like panel, as the
// program's Providers/XtreamCodes commands call it: {server}/player_api.php?username=&password=&action=
// (get_live_categories, get_live_streams, get_vod_categories, get_vod_streams, get_vod_info,
// get_series_categories, get_series, get_series_info) and the streams {server}/live|movie|series/LOGIN/
// PASSWORD/ID.ext and {server}/timeshift/LOGIN/PASSWORD/MINUTES/START/ID.ext. Accounts, channels, films and
// series come from the folder (Folder.cs); an unknown login or a wrong password gets the panel's refusal
// (user_info.auth 0; 401 for a stream).
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace Servers
{
    static class Xtream
    {
        public static readonly JsonSerializerOptions Options = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static Response Json(object o) => Response.Json(JsonSerializer.Serialize(o, Options));

        public static Response Answer(Request q, Folder f)
        {
            // (a web server merges doubled slashes)
            string path = Regex.Replace(q.Path, "/+", "/");
            if (path.EndsWith("/player_api.php"))
                return Api(q, f);
            if (f.FileOf(path) != null)
                return null;
            var m = Regex.Match(path, @"^/(live|movie|series)/([^/]+)/([^/]+)/(\d+)(\.\w+)?$");
            var t = Regex.Match(path, @"^/timeshift/([^/]+)/([^/]+)/\d+/[^/]+/(\d+)(\.\w+)?$");
            if (!m.Success && !t.Success)
                return null;
            string kind = m.Success ? m.Groups[1].Value : "live";
            var g = m.Success ? new[] { m.Groups[2].Value, m.Groups[3].Value, m.Groups[4].Value } : new[] { t.Groups[1].Value, t.Groups[2].Value, t.Groups[3].Value };
            if (!f.IsAccount(g[0], g[1]))
                return Response.Fail(401);
            int id = int.Parse(g[2]);
            if (kind == "live")
            {
                var ch = f.Channels().FirstOrDefault(c => c.Id == id);
                return ch == null ? Response.Fail(404) : Files.Stream(ch.Url, f);
            }
            var film = f.Films(kind == "movie" ? "vod" : "series").FirstOrDefault(x => x.Id == id);
            return film == null ? Response.Fail(404) : Files.Serve(film.File, f);
        }

        static Response Api(Request q, Folder f)
        {
            string user = q.Q("username"), pass = q.Q("password");
            if (!f.IsAccount(user, pass))
                return Json(new { user_info = new { auth = 0 } });
            string cat = q.Q("category_id");
            switch (q.Q("action"))
            {
                case "":
                    var port = new Uri(f.Root).Port.ToString();
                    return Json(new
                    {
                        user_info = new { username = user, password = pass, auth = 1, status = "Active", exp_date = (string)null, max_connections = "1", active_cons = "0" },
                        server_info = new { url = "127.0.0.1", port, server_protocol = "http", timestamp_now = DateTimeOffset.UtcNow.ToUnixTimeSeconds() },
                    });
                case "get_live_categories":
                    return Json(Groups(f.Channels()).Select((n, i) => new { category_id = (i + 1).ToString(), category_name = n, parent_id = 0 }));
                case "get_live_streams":
                    var chs = f.Channels();
                    var groups = Groups(chs);
                    return Json(chs.Select(c => new
                    {
                        num = c.Id, name = c.Name, stream_type = "live", stream_id = c.Id, stream_icon = c.Logo, epg_channel_id = c.TvgId,
                        category_id = c.Group == "" ? "" : (groups.IndexOf(c.Group) + 1).ToString(),
                        tv_archive = c.ArchiveDays > 0 ? 1 : 0, tv_archive_duration = c.ArchiveDays,
                    }).Where(c => cat == "" || c.category_id == cat));
                case "get_vod_categories":
                case "get_series_categories":
                    return Json(f.Categories(q.Q("action") == "get_vod_categories" ? "vod" : "series").Select((n, i) => new { category_id = (i + 1).ToString(), category_name = n, parent_id = 0 }));
                case "get_vod_streams":
                    return Json(f.Films("vod").Where(x => cat == "" || x.CategoryId.ToString() == cat).Select(x => new
                    {
                        num = x.Id, name = x.Name, stream_type = "movie", stream_id = x.Id, stream_icon = x.Poster, rating = x.I("rating"),
                        plot = x.I("plot"), category_id = x.CategoryId.ToString(), container_extension = x.Ext,
                    }));
                case "get_vod_info":
                    var film = f.Films("vod").FirstOrDefault(x => x.Id.ToString() == q.Q("vod_id"));
                    if (film == null)
                        return Response.Json("{\"info\":[],\"movie_data\":[]}");
                    return Json(new
                    {
                        info = new { name = film.Name, plot = film.I("plot"), releasedate = film.I("year"), duration_secs = int.TryParse(film.I("duration"), out int d) ? d : 0, rating = film.I("rating"), movie_image = film.Poster },
                        movie_data = new { stream_id = film.Id, name = film.Name, category_id = film.CategoryId.ToString(), container_extension = film.Ext },
                    });
                case "get_series":
                    return Json(Series(f).Where(s => cat == "" || s[0].CategoryId.ToString() == cat).Select((s, i) => new
                    {
                        num = i + 1, name = s[0].Series, series_id = SeriesId(f, s[0]), cover = s[0].Poster, plot = s[0].I("plot"),
                        rating = s[0].I("rating"), category_id = s[0].CategoryId.ToString(),
                    }));
                case "get_series_info":
                    var one = Series(f).FirstOrDefault(s => SeriesId(f, s[0]).ToString() == q.Q("series_id"));
                    if (one == null)
                        return Response.Json("{\"seasons\":[],\"info\":[],\"episodes\":[]}");
                    return Json(new
                    {
                        seasons = one.Select(e => e.Season).Distinct().Select(n => new { season_number = n, name = "Season " + n }),
                        info = new { name = one[0].Series, plot = one[0].I("plot"), cast = one[0].I("cast"), cover = one[0].Poster, category_id = one[0].CategoryId.ToString() },
                        episodes = one.GroupBy(e => e.Season).ToDictionary(s => s.Key.ToString(), s => s.Select(e => new
                        {
                            id = e.Id.ToString(), episode_num = e.Episode, title = e.Name, container_extension = e.Ext, season = e.Season,
                            info = new { plot = e.I("plot"), duration_secs = int.TryParse(e.I("duration"), out int ed) ? ed : 0 },
                        })),
                    });
            }
            return Response.Json("[]");
        }

        public static List<string> Groups(List<Channel> channels) => channels.Select(c => c.Group).Where(g => g != "").Distinct().ToList();

        public static List<List<Film>> Series(Folder f) => f.Films("series").GroupBy(e => (e.CategoryId, e.Series)).Select(g => g.ToList()).ToList();

        static int SeriesId(Folder f, Film first) => Series(f).FindIndex(s => s[0] == first || s[0].Id == first.Id) + 1;
    }
}
