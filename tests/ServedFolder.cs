using System.Text;

namespace Tests
{
    /// <summary>
    /// The stand-in servers (stubs/Servers) started in this process over a fresh folder that the test fills:
    /// Put writes a file of it (text with {ROOT} for the server's address), Root is the address (no slash),
    /// Requests the request lines the server got.
    /// </summary>
    sealed class ServedFolder : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "served-" + Path.GetRandomFileName());
        public readonly Servers.Server Server;
        public string Root => Server.Root;
        public List<string> Requests => Server.Requests;

        /// <summary>Pairs of a path in the folder and its text.</summary>
        public ServedFolder(params string[] files)
        {
            Directory.CreateDirectory(Dir);
            for (int i = 0; i + 1 < files.Length; i += 2)
                Put(files[i], files[i + 1]);
            Server = Servers.Server.Start(Dir);
        }

        public string Put(string path, string text) => Put(path, Encoding.UTF8.GetBytes(text));

        public string Put(string path, byte[] bytes)
        {
            string file = Path.Combine(Dir, path);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, bytes);
            return file;
        }

        public bool Asked(string requestLine)
        {
            lock (Requests)
                return Requests.Contains(requestLine);
        }

        public void Dispose()
        {
            Server.Dispose();
            try { Directory.Delete(Dir, true); } catch { }
        }

        /// <summary>Silence of `seconds` (8 kHz, 8 bit, mono WAV).</summary>
        public static byte[] Wav(int seconds)
        {
            var m = new MemoryStream();
            var w = new BinaryWriter(m);
            int size = 8000 * seconds;
            w.Write("RIFF"u8.ToArray()); w.Write(36 + size); w.Write("WAVEfmt "u8.ToArray());
            w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(8000); w.Write((short)1); w.Write((short)8);
            w.Write("data"u8.ToArray()); w.Write(size); w.Write(new byte[size]);
            w.Flush();
            return m.ToArray();
        }

        /// <summary>A video of `seconds` (16x16, 5 frames a second) in YUV4MPEG2, which LibVLC plays.</summary>
        public static byte[] Video(int seconds)
        {
            var m = new MemoryStream();
            m.Write("YUV4MPEG2 W16 H16 F5:1 Ip A1:1 C420jpeg\n"u8);
            for (int i = 0; i < seconds * 5; i++)
            {
                m.Write("FRAME\n"u8);
                m.Write(Enumerable.Repeat((byte)(i * 7), 256).Concat(Enumerable.Repeat((byte)128, 128)).ToArray());
            }
            return m.ToArray();
        }
    }
}
