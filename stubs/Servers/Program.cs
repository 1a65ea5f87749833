// Stand-ins for the servers the program talks to and that cannot be had here: the playlist, guide and
// logo hosts, the operators' and panels' APIs (Xtream-like, Stalker-like, Kartina-like) and the update
// server. `dotnet run --project stubs/Servers -- DIR [PORT]` serves the folder DIR on 127.0.0.1:PORT
// (a free port when none is given); every answer is computed from what DIR holds (see Folder.cs).
namespace Servers
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 1 || !Directory.Exists(args[0]))
            {
                Console.Error.WriteLine("usage: Servers DIR [PORT]");
                return 2;
            }
            using var server = Server.Start(args[0], args.Length > 1 ? int.Parse(args[1]) : 0);
            server.Log = Console.Out;
            Console.WriteLine("serving " + Path.GetFullPath(args[0]) + " at " + server.Root + "/ (also as an HTTP proxy)");
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
