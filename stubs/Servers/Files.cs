// Part of the stand-ins for the servers the program talks to (see Program.cs): the playlist, guide, logo,
// media, VOD list and update hosts: the folder's files by their path (text files with {ROOT} and {TODAY} put
// in; media with ranges). An archive (catch-up) request is answered by the file it names: the address of a
// file with the catch-up part that the program adds (".../timeshift_abs/START.ts" after the channel's path,
// "NAME-START-DURATION.ext" for "NAME.ext", or "utc=" and the like in the query, which files leave aside).
// A file stored as FILE.gz is sent packed (Content-Encoding: gzip). Files under private/ ask for an account of
// accounts.txt (HTTP Basic); when the folder holds password.txt, every request asks for that password (HTTP
// Basic, any login) as a media server does, whose list is at its address (a folder's address gives its
// index.m3u) and names its addresses ({ROOT}) with the login and password it was asked with, so that its
// channels play; when the folder holds proxy.txt ("LOGIN PASSWORD" lines), a proxy's request must bring one of
// those (Proxy-Authorization, else 407).
using System.Text.RegularExpressions;

namespace Servers
{
    static class Files
    {
        public static Response Answer(Request q, Folder f)
        {
            // (a folder's address gives its index.m3u: a media server's list at its address)
            string file = f.FileOf(q.Path.EndsWith("/") ? q.Path + "index.m3u" : q.Path) ?? Archive(q.Path, f);
            if (file == null && f.FileOf(q.Path + ".gz") is string gz)
            {
                var r = new Response { ContentType = TypeOf(q.Path), FilePath = gz };
                r.Headers["Content-Encoding"] = "gzip";
                return r;
            }
            // a media server's list (and any text it serves) names its addresses with the authorization it was asked with
            if (File.Exists(Path.Combine(f.Dir, "password.txt")) && Basic(q.Header("Authorization")).Split(' ', 2) is { Length: 2 } a)
                f = new Folder(f.Dir, f.Root.Replace("://", "://" + Uri.EscapeDataString(a[0]) + ":" + Uri.EscapeDataString(a[1]) + "@"));
            return file == null ? Response.Fail(404) : Serve(file, f);
        }

        /// <summary>The refusal of a request that lacks the login it needs (null: it may pass).</summary>
        public static Response Refuse(Request q, Folder f)
        {
            string proxy = Path.Combine(f.Dir, "proxy.txt");
            if (q.IsProxied && File.Exists(proxy) && !File.ReadAllLines(proxy).Contains(Basic(q.Header("Proxy-Authorization"))))
                return Challenge(407, "Proxy-Authenticate");
            var a = Basic(q.Header("Authorization")).Split(' ', 2);
            if (q.Path.StartsWith("/private/") && !(a.Length == 2 && f.IsAccount(a[0], a[1])))
                return Challenge(401, "WWW-Authenticate");
            string password = Path.Combine(f.Dir, "password.txt");
            if (File.Exists(password) && !(a.Length == 2 && a[1] == File.ReadAllText(password).Trim()))
                return Challenge(401, "WWW-Authenticate");
            return null;
        }

        static Response Challenge(int status, string header)
        {
            var r = Response.Fail(status);
            r.Headers[header] = "Basic realm=\"Servers\"";
            return r;
        }

        /// <summary>"LOGIN PASSWORD" of a Basic authorization header ("" if none).</summary>
        static string Basic(string header)
        {
            if (!header.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase))
                return "";
            try
            {
                string up = System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(header.Substring(6).Trim()));
                int c = up.IndexOf(':');
                return c < 0 ? up : up.Substring(0, c) + " " + up.Substring(c + 1);
            }
            catch (FormatException) { return ""; }
        }

        static string Archive(string path, Folder f)
        {
            var m = Regex.Match(path, @"^(.*)/timeshift_(abs|rel)/\d+(\.\w+)?$");
            if (m.Success)
                return f.FileOf(m.Groups[1].Value) ?? First(f, m.Groups[1].Value);
            m = Regex.Match(path, @"^(.*)-\d+-\d+(\.\w+)$");
            return m.Success ? f.FileOf(m.Groups[1].Value + m.Groups[2].Value) : null;
        }

        /// <summary>The first file of a folder (a channel whose address is a folder, e.g. ".../mpegts").</summary>
        static string First(Folder f, string path)
        {
            string d = Path.GetFullPath(Path.Combine(f.Dir, path.TrimStart('/')));
            return d.StartsWith(f.Dir) && Directory.Exists(d) ? Directory.GetFiles(d).OrderBy(x => x, StringComparer.Ordinal).FirstOrDefault() : null;
        }

        public static Response Serve(string file, Folder f)
        {
            string type = TypeOf(file);
            return Folder.IsText(file) ? Response.Text(f.ReadText(file), type) : new Response { ContentType = type, FilePath = file };
        }

        static string TypeOf(string file)
        {
            return Path.GetExtension(file).ToLowerInvariant() switch
            {
                ".m3u" or ".m3u8" => "audio/x-mpegurl",
                ".xml" => "text/xml; charset=utf-8",
                ".json" => "application/json",
                ".txt" or ".ini" or ".tvst" => "text/plain; charset=utf-8",
                ".png" => "image/png",
                ".jpg" or ".jpeg" => "image/jpeg",
                ".ts" => "video/mp2t",
                ".mp4" => "video/mp4",
                ".wav" => "audio/wav",
                ".mp3" => "audio/mpeg",
                _ => "application/octet-stream",
            };
        }

        /// <summary>A stream: its file when the address is one of this server's, else a redirect to it.</summary>
        public static Response Stream(string url, Folder f)
        {
            if (!url.StartsWith(f.Root + "/"))
                return new Response { Status = 302, Location = url };
            string file = f.FileOfUrl(url) ?? Archive(Uri.UnescapeDataString(new Uri(url).AbsolutePath), f);
            return file != null ? Serve(file, f) : Response.Fail(404);
        }
    }
}
