// Part of the stand-ins for the servers the program talks to (see Program.cs): the Kartina-like XML API, as
// the program's Providers/KartinaTV/API commands (and Providers/SovokTV/API, which share it) call it:
// {api}/xml/login?login=&pass=, then with the session id (MW_SSID=...): channel_list, get_url?cid=,
// archive_next2?cid=&time=, vod_geturl?fileid=, epg?cid=&day=, settings, streamers, settings_set?query=
// set_settings&streamer=|buffer=|timezone=, logout. Accounts, channels, guide and films come from the folder
// (Folder.cs); the account settings start from settings.txt (streamer=, timezone=, buffer= lines) and
// streamers.txt lists the streaming servers ("ID NAME" a line); settings_set changes them for the account
// while the server runs. A wrong login or session gets the API's <error>.
using System.Security;
using System.Text;

namespace Servers
{
    sealed class Kartina
    {
        const string SidName = "MW_SSID";
        private readonly Dictionary<string, Dictionary<string, string>> m_Settings = new Dictionary<string, Dictionary<string, string>>();

        static Response Xml(string inner) => Response.Xml("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<response>" + inner + "</response>");
        static Response Error(string message, int code) => Xml("<error><message>" + message + "</message><code>" + code + "</code></error>");
        static string E(string s) => SecurityElement.Escape(s ?? "");
        static string Sid(string login) => "S" + Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(Encoding.UTF8.GetBytes(login.ToLowerInvariant()))).Substring(0, 16);

        public Response Answer(Request q, Folder f)
        {
            int x = q.Path.LastIndexOf("/xml/");
            if (x < 0)
                return null;
            string cmd = q.Path.Substring(x + 5);
            if (cmd == "login")
                return f.IsAccount(q.Q("login"), q.Q("pass"))
                    ? Xml("<sid>" + Sid(q.Q("login")) + "</sid><sid_name>" + SidName + "</sid_name><account><login>" + E(q.Q("login")) + "</login></account>")
                    : Error("Incorrect login or password", 4);
            string login = Logins(f).FirstOrDefault(l => Sid(l) == q.Q(SidName));
            if (login == null)
                return cmd is "channel_list" or "get_url" or "archive_next2" or "vod_geturl" or "epg" or "settings" or "streamers" or "settings_set" or "logout"
                    ? Error("Session is not valid", 12) : null;
            var channels = f.Channels();
            var settings = Settings(f, login);
            switch (cmd)
            {
                case "logout":
                    return Xml("");
                case "channel_list":
                    var sb = new StringBuilder("<groups>");
                    foreach (var g in channels.GroupBy(c => c.Group))
                    {
                        sb.Append("<item><id>" + (Xtream.Groups(channels).IndexOf(g.Key) + 1) + "</id><name>" + E(g.Key) + "</name><channels>");
                        foreach (var c in g)
                            sb.Append("<item><id>" + c.Id + "</id><name>" + E(c.Name) + "</name><is_video>1</is_video><icon>" + E(c.Logo) + "</icon><have_archive>" + (c.ArchiveDays > 0 ? 1 : 0) + "</have_archive><protected>0</protected></item>");
                        sb.Append("</channels></item>");
                    }
                    return Xml(sb.Append("</groups>").ToString());
                case "get_url":
                case "archive_next2":
                    var ch = channels.FirstOrDefault(c => c.Id.ToString() == q.Q("cid"));
                    // (a stream in the API's form "http/ts://host/path", followed by its options)
                    return ch == null ? Error("Channel not found", 17) : Xml("<url>" + E(System.Text.RegularExpressions.Regex.Replace(ch.Url, "^http://", "http/ts://")) + " :http-caching=1000</url>");
                case "vod_geturl":
                    var film = f.Films("vod").FirstOrDefault(v => v.Id.ToString() == q.Q("fileid"));
                    return film == null ? Error("File not found", 17) : Xml("<url>" + E(f.UrlOf(film.File)) + "</url>");
                case "epg":
                    var one = channels.FirstOrDefault(c => c.Id.ToString() == q.Q("cid"));
                    if (one == null)
                        return Error("Channel not found", 17);
                    var day = DateTime.TryParseExact(q.Q("day"), "ddMMyy", null, System.Globalization.DateTimeStyles.AssumeUniversal | System.Globalization.DateTimeStyles.AdjustToUniversal, out var d) ? d : DateTime.UtcNow.Date;
                    var items = f.Guide(one).Where(e => e.Start.Date == day.Date).Select(e =>
                        "<item><ut_start>" + (long)(e.Start - DateTime.UnixEpoch).TotalSeconds + "</ut_start><progname>" + E(e.Desc == "" ? e.Title : e.Title + "\n" + e.Desc) + "</progname></item>");
                    return Xml("<epg>" + string.Concat(items) + "</epg>");
                case "settings":
                    lock (settings)
                        return Xml("<settings>" + string.Concat(settings.Select(kv => "<" + kv.Key + ">" + E(kv.Value) + "</" + kv.Key + ">")) + "</settings>");
                case "streamers":
                    string file = Path.Combine(f.Dir, "streamers.txt");
                    var lines = File.Exists(file) ? File.ReadAllLines(file).Where(l => l.Trim().Length > 0 && !l.StartsWith("#")) : Enumerable.Empty<string>();
                    return Xml("<streamers>" + string.Concat(lines.Select(l => l.Trim().Split(' ', 2)).Select(p => "<item><id>" + E(p[0]) + "</id><name>" + E(p.Length > 1 ? p[1] : p[0]) + "</name></item>")) + "</streamers>");
                case "settings_set":
                    if (q.Q("query") != "set_settings")
                        return Error("Unknown query", 2);
                    lock (settings)
                    {
                        foreach (var k in new[] { "streamer", "buffer" })
                            if (q.Has(k))
                                settings[k] = q.Q(k);
                        if (q.Has("timezone"))
                            settings["timezone"] = int.Parse(q.Q("timezone").Split(':')[0].Replace(" ", "+")).ToString();
                        return Xml("<settings>" + string.Concat(settings.Select(kv => "<" + kv.Key + ">" + E(kv.Value) + "</" + kv.Key + ">")) + "</settings>");
                    }
            }
            return null;
        }

        static IEnumerable<string> Logins(Folder f)
        {
            string file = Path.Combine(f.Dir, "accounts.txt");
            return File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Trim()).Where(l => l.Length > 0 && !l.StartsWith("#")).Select(l => l.Split(' ')[0]) : Enumerable.Empty<string>();
        }

        Dictionary<string, string> Settings(Folder f, string login)
        {
            lock (m_Settings)
            {
                if (!m_Settings.TryGetValue(login, out var s))
                {
                    s = new Dictionary<string, string>();
                    string file = Path.Combine(f.Dir, "settings.txt");
                    if (File.Exists(file))
                        foreach (var l in File.ReadAllLines(file))
                            if (l.IndexOf('=') is int e && e > 0)
                                s[l.Substring(0, e).Trim()] = l.Substring(e + 1).Trim();
                    m_Settings[login] = s;
                }
                return s;
            }
        }
    }
}
