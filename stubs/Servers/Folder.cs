// Part of the stand-ins for the servers the program talks to (see Program.cs): what the served folder holds,
// read again for each request, so that every answer follows the folder's content:
// - accounts.txt: one account a line, "LOGIN PASSWORD" (a set-top box of the Stalker-like portal: its MAC as
//   the login, no password); lines starting with # are left out;
// - *.m3u at the top: the channels of every API, in file and line order (ID 1, 2, ...), with their group,
//   tvg-id, tvg-logo and catch-up attributes;
// - *.xml at the top holding an XMLTV <tv>: the guide of those channels (by tvg-id, else by name);
// - vod/CATEGORY/FILM.ext: films (FILM.txt beside it: plot=, year=, duration= seconds, rating= lines;
//   FILM.png or .jpg: its poster); series/CATEGORY/SERIES/[SEASON/]EPISODE.ext: series;
// - in text files (.m3u, .xml, .json, .txt, ...) {ROOT} stands for this server's address and {TODAY} for
//   today's date (yyyyMMdd, UTC), so that a list names this server and a guide holds today's events.
using System.Globalization;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Servers
{
    public sealed class Channel
    {
        public int Id;
        public string Name, Group = "", TvgId = "", Logo = "", Url = "", Catchup = "";
        public int ArchiveDays;
    }

    public sealed class Programme
    {
        public DateTime Start, Stop;
        public string Title, Desc = "";
    }

    public sealed class Film
    {
        public int Id, CategoryId;
        public string Name, Category, File, Poster = "", Series = "";
        public int Season = 1, Episode;
        public readonly Dictionary<string, string> Info = new Dictionary<string, string>();
        public string Ext => Path.GetExtension(File).TrimStart('.');
        public string I(string key) => Info.TryGetValue(key, out var v) ? v : "";
    }

    public sealed class Folder
    {
        static readonly string[] TextExts = { ".m3u", ".m3u8", ".xml", ".json", ".txt", ".ini", ".tvst", ".html", ".php" };
        static readonly string[] NotMedia = { ".txt", ".png", ".jpg", ".jpeg", ".nfo" };
        public readonly string Dir, Root;

        public Folder(string dir, string root)
        {
            Dir = dir;
            Root = root;
        }

        public static bool IsText(string file) => TextExts.Contains(Path.GetExtension(file).ToLowerInvariant());

        /// <summary>A text file of the folder with {ROOT} and {TODAY} put in.</summary>
        public string ReadText(string file) => File.ReadAllText(file)
            .Replace("{ROOT}", Root).Replace("{TODAY}", DateTime.UtcNow.ToString("yyyyMMdd"));

        /// <summary>The file of the folder that a path names (null: none, or outside the folder).</summary>
        public string FileOf(string path)
        {
            string full = Path.GetFullPath(Path.Combine(Dir, path.TrimStart('/')));
            return full.StartsWith(Dir + Path.DirectorySeparatorChar) && File.Exists(full) ? full : null;
        }

        /// <summary>The file of the folder that a URL of this server names.</summary>
        public string FileOfUrl(string url)
        {
            if (!url.StartsWith(Root + "/"))
                return null;
            string path = url.Substring(Root.Length);
            int q = path.IndexOf('?');
            return FileOf(Uri.UnescapeDataString(q < 0 ? path : path.Substring(0, q)));
        }

        /// <summary>The password of an account (null: no such account).</summary>
        public string Password(string login)
        {
            string file = Path.Combine(Dir, "accounts.txt");
            if (!File.Exists(file) || login == "")
                return null;
            foreach (var line in File.ReadAllLines(file))
            {
                var t = line.Trim();
                if (t.Length == 0 || t.StartsWith("#"))
                    continue;
                int sp = t.IndexOf(' ');
                string l = sp < 0 ? t : t.Substring(0, sp);
                if (string.Equals(l, login, StringComparison.OrdinalIgnoreCase))
                    return sp < 0 ? "" : t.Substring(sp + 1).Trim();
            }
            return null;
        }

        public bool IsAccount(string login, string password) => Password(login) is string p && p == password;

        public List<Channel> Channels()
        {
            var list = new List<Channel>();
            foreach (var file in Directory.GetFiles(Dir, "*.m3u").OrderBy(f => f, StringComparer.Ordinal))
            {
                Channel ch = null;
                foreach (var raw in ReadText(file).Split('\n'))
                {
                    string line = raw.Trim();
                    if (line.StartsWith("#EXTINF", StringComparison.OrdinalIgnoreCase))
                    {
                        ch = new Channel { Id = list.Count + 1 };
                        int comma = FirstCommaOutsideQuotes(line);
                        ch.Name = comma < 0 ? "" : line.Substring(comma + 1).Trim();
                        string Attr(string name) { var m = Regex.Match(line, "\\s" + name + "=\"([^\"]*)\""); return m.Success ? m.Groups[1].Value : ""; }
                        ch.Group = Attr("group-title");
                        ch.TvgId = Attr("tvg-id");
                        ch.Logo = Attr("tvg-logo");
                        ch.Catchup = Attr("catchup");
                        int.TryParse(Attr("catchup-days") is var d && d.Length > 0 ? d : Attr("tvg-rec"), out ch.ArchiveDays);
                        if (ch.ArchiveDays == 0 && ch.Catchup.Length > 0)
                            ch.ArchiveDays = 1;
                    }
                    else if (ch != null && line.Length > 0 && !line.StartsWith("#"))
                    {
                        ch.Url = line;
                        list.Add(ch);
                        ch = null;
                    }
                }
            }
            return list;
        }

        static int FirstCommaOutsideQuotes(string line)
        {
            bool inQ = false;
            int first = -1;
            for (int i = 0; i < line.Length; i++)
                if (line[i] == '"') inQ = !inQ;
                else if (line[i] == ',' && !inQ) { first = i; break; }
            return first;
        }

        /// <summary>The guide of a channel, from the XMLTV files of the folder, in time order.</summary>
        public List<Programme> Guide(Channel ch)
        {
            var list = new List<Programme>();
            foreach (var file in Directory.GetFiles(Dir, "*.xml"))
            {
                XDocument doc;
                try { doc = XDocument.Parse(ReadText(file)); } catch { continue; }
                if (doc.Root?.Name != "tv")
                    continue;
                var ids = doc.Root.Elements("channel")
                    .Where(c => (string)c.Attribute("id") == ch.TvgId && ch.TvgId != "" || c.Elements("display-name").Any(n => n.Value == ch.Name))
                    .Select(c => (string)c.Attribute("id")).ToHashSet();
                if (ch.TvgId != "")
                    ids.Add(ch.TvgId);
                foreach (var p in doc.Root.Elements("programme").Where(p => ids.Contains((string)p.Attribute("channel"))))
                    list.Add(new Programme { Start = Time((string)p.Attribute("start")), Stop = Time((string)p.Attribute("stop")), Title = (string)p.Element("title") ?? "", Desc = (string)p.Element("desc") ?? "" });
            }
            return list.OrderBy(p => p.Start).ToList();
        }

        static DateTime Time(string xmltv)
        {
            var m = Regex.Match(xmltv ?? "", @"^(\d{14})\s*([+-]\d{4})?");
            if (!m.Success)
                return DateTime.MinValue;
            var t = DateTime.ParseExact(m.Groups[1].Value, "yyyyMMddHHmmss", CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal);
            if (m.Groups[2].Success)
            {
                string z = m.Groups[2].Value;
                var off = new TimeSpan(int.Parse(z.Substring(1, 2)), int.Parse(z.Substring(3, 2)), 0);
                t = z[0] == '+' ? t - off : t + off;
            }
            return t;
        }

        /// <summary>The categories (sub-folders) of vod/ or series/, ID 1, 2, ...</summary>
        public List<string> Categories(string kind)
        {
            string d = Path.Combine(Dir, kind);
            return Directory.Exists(d) ? Directory.GetDirectories(d).Select(Path.GetFileName).OrderBy(x => x, StringComparer.Ordinal).ToList() : new List<string>();
        }

        /// <summary>The films of vod/, or the episodes of series/ (Series: the series' name), ID 1, 2, ...</summary>
        public List<Film> Films(string kind)
        {
            var list = new List<Film>();
            var cats = Categories(kind);
            for (int c = 0; c < cats.Count; c++)
            {
                string cd = Path.Combine(Dir, kind, cats[c]);
                if (kind == "vod")
                    Add(list, cd, cats[c], c + 1, "", 1);
                else
                    foreach (var sd in Directory.GetDirectories(cd).OrderBy(x => x, StringComparer.Ordinal))
                    {
                        Add(list, sd, cats[c], c + 1, Path.GetFileName(sd), 1);
                        foreach (var season in Directory.GetDirectories(sd).OrderBy(x => x, StringComparer.Ordinal))
                            Add(list, season, cats[c], c + 1, Path.GetFileName(sd), int.TryParse(Regex.Match(Path.GetFileName(season), @"\d+").Value, out int n) ? n : 1);
                    }
            }
            return list;
        }

        void Add(List<Film> list, string dir, string cat, int catId, string series, int season)
        {
            int episode = 0;
            foreach (var f in Directory.GetFiles(dir).Where(f => !NotMedia.Contains(Path.GetExtension(f).ToLowerInvariant())).OrderBy(x => x, StringComparer.Ordinal))
            {
                var film = new Film { Id = list.Count + 1, Name = Path.GetFileNameWithoutExtension(f), Category = cat, CategoryId = catId, File = f, Series = series, Season = season, Episode = ++episode };
                string stem = Path.Combine(dir, film.Name);
                if (File.Exists(stem + ".txt"))
                    foreach (var line in ReadText(stem + ".txt").Split('\n'))
                        if (line.IndexOf('=') is int e && e > 0)
                            film.Info[line.Substring(0, e).Trim()] = line.Substring(e + 1).Trim();
                foreach (var ext in new[] { ".png", ".jpg" })
                    if (File.Exists(stem + ext))
                        film.Poster = UrlOf(stem + ext);
                list.Add(film);
            }
        }

        /// <summary>The address of a file of the folder on this server.</summary>
        public string UrlOf(string file) =>
            Root + "/" + string.Join("/", Path.GetRelativePath(Dir, file).Split(Path.DirectorySeparatorChar).Select(Uri.EscapeDataString));
    }
}
