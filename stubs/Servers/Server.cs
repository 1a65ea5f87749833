// Part of the stand-ins for the servers the program talks to (see Program.cs): a plain HTTP/1.1 server on
// 127.0.0.1 that answers each request from the folder it serves. A request comes as a server's (GET /path)
// or, when the program's proxy setting points here, as a proxy's (GET http://host/path): both are answered
// by the path, so the program's fixed service addresses reach this folder too. The APIs come first
// (Xtream.cs, Stalker.cs, Kartina.cs), then the folder's files (Files.cs).
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Servers
{
    /// <summary>One request as it came: method, target, path (of either form), query, headers, body.</summary>
    public sealed class Request
    {
        public string Method, Target, Path, Body = "";
        public readonly Dictionary<string, string> Query = new Dictionary<string, string>();
        public readonly Dictionary<string, string> Headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public string Q(string key) => Query.TryGetValue(key, out var v) ? v : "";
        public bool Has(string key) => Query.ContainsKey(key);
        public bool IsProxied => Target.Contains("://");
        public string Header(string key) => Headers.TryGetValue(key, out var v) ? v : "";
    }

    /// <summary>An answer: a status with a text or a file (of which a range may be asked for).</summary>
    public sealed class Response
    {
        public int Status = 200;
        public string ContentType = "text/plain; charset=utf-8", FilePath, Location;
        public byte[] Body = Array.Empty<byte>();
        public readonly Dictionary<string, string> Headers = new Dictionary<string, string>();

        public static Response Text(string text, string type, int status = 200) =>
            new Response { Status = status, ContentType = type, Body = Encoding.UTF8.GetBytes(text) };
        public static Response Json(string json) => Text(json, "application/json");
        public static Response Xml(string xml) => Text(xml, "text/xml; charset=utf-8");
        public static Response Fail(int status) => Text(status + "\n", "text/plain", status);
    }

    /// <summary>
    /// The server: Start(dir, port) listens on 127.0.0.1 (port 0: a free one), Root is its address
    /// (http://127.0.0.1:port, no slash), Requests the request lines it got ("GET /path?query", a POST's
    /// body after a space; a proxy's request "GET http://host/path"), Received those requests whole,
    /// Dispose stops it.
    /// </summary>
    public sealed class Server : IDisposable
    {
        public readonly string Dir;
        public readonly string Root;
        public readonly List<string> Requests = new List<string>();
        public readonly List<Request> Received = new List<Request>();
        /// <summary>Where each request line and its answer's status are written (the console program's output).</summary>
        public TextWriter Log;
        private readonly TcpListener m_Listener;
        private readonly Kartina m_Kartina = new Kartina();

        private Server(string dir, int port)
        {
            Dir = System.IO.Path.GetFullPath(dir);
            m_Listener = new TcpListener(IPAddress.Loopback, port);
            m_Listener.Start();
            Root = "http://127.0.0.1:" + ((IPEndPoint)m_Listener.LocalEndpoint).Port;
            new Thread(Accept) { IsBackground = true, Name = "Servers" }.Start();
        }

        public static Server Start(string dir, int port = 0) => new Server(dir, port);

        public void Dispose()
        {
            try { m_Listener.Stop(); } catch { }
        }

        private void Accept()
        {
            while (true)
            {
                TcpClient c;
                try { c = m_Listener.AcceptTcpClient(); } catch { return; }
                new Thread(() => { using (c) try { Serve(c.GetStream()); } catch { } }) { IsBackground = true }.Start();
            }
        }

        private void Serve(NetworkStream s)
        {
            var q = Read(s);
            if (q == null)
                return;
            lock (Requests)
            {
                Requests.Add(q.Method + " " + q.Target + (q.Body.Length > 0 ? " " + q.Body : ""));
                Received.Add(q);
            }
            Response r;
            try
            {
                var f = new Folder(Dir, Root);
                r = q.Method == "CONNECT" ? Response.Fail(405)
                    : Files.Refuse(q, f) ?? Xtream.Answer(q, f) ?? Stalker.Answer(q, f) ?? m_Kartina.Answer(q, f) ?? Files.Answer(q, f);
            }
            catch (Exception e)
            {
                r = Response.Text(e.Message, "text/plain", 500);
            }
            Log?.WriteLine(q.Method + " " + q.Target + " -> " + r.Status);
            Write(s, q, r);
        }

        private static Request Read(NetworkStream s)
        {
            var head = new List<byte>();
            int b;
            while ((b = s.ReadByte()) >= 0)
            {
                head.Add((byte)b);
                int n = head.Count;
                if (n >= 4 && head[n - 1] == '\n' && head[n - 2] == '\r' && head[n - 3] == '\n' && head[n - 4] == '\r')
                    break;
            }
            var lines = Encoding.UTF8.GetString(head.ToArray()).Split("\r\n");
            var first = lines[0].Split(' ');
            if (first.Length < 3)
                return null;
            var q = new Request { Method = first[0].ToUpperInvariant(), Target = first[1] };
            foreach (var l in lines.Skip(1))
            {
                int c = l.IndexOf(':');
                if (c > 0)
                    q.Headers[l.Substring(0, c).Trim()] = l.Substring(c + 1).Trim();
            }
            string target = q.Target;
            if (target.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || target.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
            {
                int p = target.IndexOf('/', target.IndexOf("//") + 2);
                target = p < 0 ? "/" : target.Substring(p);
            }
            int qm = target.IndexOf('?');
            q.Path = Uri.UnescapeDataString(qm < 0 ? target : target.Substring(0, qm));
            if (qm >= 0)
                Parse(target.Substring(qm + 1), q.Query);
            if (int.TryParse(q.Header("Content-Length"), out int len) && len > 0)
            {
                var body = new byte[len];
                int got = 0, n;
                while (got < len && (n = s.Read(body, got, len - got)) > 0)
                    got += n;
                q.Body = Encoding.UTF8.GetString(body, 0, got);
                if (q.Header("Content-Type").StartsWith("application/x-www-form-urlencoded"))
                    Parse(q.Body, q.Query);
            }
            return q;
        }

        private static void Parse(string query, Dictionary<string, string> into)
        {
            foreach (var kv in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                int e = kv.IndexOf('=');
                string k = Uri.UnescapeDataString((e < 0 ? kv : kv.Substring(0, e)).Replace('+', ' '));
                into.TryAdd(k, e < 0 ? "" : Uri.UnescapeDataString(kv.Substring(e + 1).Replace('+', ' ')));
            }
        }

        private static void Write(NetworkStream s, Request q, Response r)
        {
            var head = new StringBuilder();
            long start = 0, length = r.Body.Length, total = length;
            FileStream file = null;
            if (r.FilePath != null)
            {
                file = File.OpenRead(r.FilePath);
                total = length = file.Length;
                var range = System.Text.RegularExpressions.Regex.Match(q.Header("Range"), @"^bytes=(\d*)-(\d*)$");
                if (range.Success && (range.Groups[1].Length > 0 || range.Groups[2].Length > 0))
                {
                    long a = range.Groups[1].Length > 0 ? long.Parse(range.Groups[1].Value) : Math.Max(0, total - long.Parse(range.Groups[2].Value));
                    long z = range.Groups[1].Length > 0 && range.Groups[2].Length > 0 ? Math.Min(long.Parse(range.Groups[2].Value), total - 1) : total - 1;
                    if (a >= total || a > z)
                    {
                        file.Dispose();
                        file = null;
                        r = Response.Fail(416);
                        length = r.Body.Length;
                        head.Append("Content-Range: bytes */" + total + "\r\n");
                    }
                    else
                    {
                        r.Status = 206;
                        start = a;
                        length = z - a + 1;
                        head.Append("Content-Range: bytes " + a + "-" + z + "/" + total + "\r\n");
                    }
                }
                if (file != null)
                    head.Append("Accept-Ranges: bytes\r\n");
            }
            foreach (var kv in r.Headers)
                head.Append(kv.Key + ": " + kv.Value + "\r\n");
            if (r.Location != null)
                head.Append("Location: " + r.Location + "\r\n");
            string status = r.Status + " " + (r.Status switch { 200 => "OK", 206 => "Partial Content", 302 => "Found", 401 => "Unauthorized", 407 => "Proxy Authentication Required", 403 => "Forbidden", 404 => "Not Found", 416 => "Range Not Satisfiable", _ => "Error" });
            var h = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: " + r.ContentType + "\r\nContent-Length: " + length + "\r\n" + head + "Connection: close\r\n\r\n");
            s.Write(h, 0, h.Length);
            if (q.Method == "HEAD")
                return;
            if (file == null)
            {
                s.Write(r.Body, 0, r.Body.Length);
                return;
            }
            using (file)
            {
                file.Position = start;
                var buf = new byte[65536];
                while (length > 0)
                {
                    int n = file.Read(buf, 0, (int)Math.Min(buf.Length, length));
                    if (n <= 0)
                        break;
                    s.Write(buf, 0, n);
                    length -= n;
                }
            }
        }
    }
}
