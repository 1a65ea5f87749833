using System;
using System.Text;
using System.Reflection;
using System.Runtime.InteropServices;
using Tools;
using System.IO.Pipes;
using System.IO;
using System.Runtime.CompilerServices;

namespace CommonWin32
{
    /// <summary>
    /// Keeps a single running instance: a second launch sends its arguments over a named pipe,
    /// unique to the install folder, and then exits.
    /// </summary>
    class PipeCommandLine : IDisposable
    {
        public delegate void ReceiveCommandHandler(string[] args);
        public static ReceiveCommandHandler ReceiveCommand;

        private NamedPipeServerStream _Pipe;
        private IAsyncResult _AsyncResult;
        private StreamReader _StreamReader;
        private static PipeCommandLine _m;

        private static String GetPipeName()
        {
            // Built from the install folder, for example "c:\apps\tv" gives "c__apps_tv_cm", so
            // copies installed in different folders do not collide; a copy started on a data
            // folder of its own (/data DIR) is a program of its own too.
            string folder = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string data = UIC.LifeCycle.AppParamsProcessor._m.ForceDataFolder;
            if (!string.IsNullOrEmpty(data))
                folder += "|" + Path.GetFullPath(data);
            if (OperatingSystem.IsWindows())
                return folder.Replace(':', '_').Replace('\\', '_').ToLower() + "_cm";
            // Elsewhere a pipe is a socket file named after the pipe: a short name of the folder.
            return "tv_" + Convert.ToHexString(System.Security.Cryptography.SHA1.HashData(Encoding.UTF8.GetBytes(folder)), 0, 8) + "_cm";
        }

        /// <summary>
        /// Where the pipe of that name is seen in the file system.
        /// </summary>
        private static String GetPipePath(string name)
        {
            return OperatingSystem.IsWindows() ? @"\\.\pipe\" + name : Path.Combine(Path.GetTempPath(), "CoreFxPipe_" + name);
        }

        public static String GetCommandLine()
        {
            string[] args = Win32AppPath.GetCommandLineArgsWithoutApp();
            // "/data DIR" chose this copy (the pipe's name): it is no command for the running one.
            if (args.Length >= 2 && (args[0].ToLower() == "/data" || args[0].ToLower() == "-data"))
                args = args[2..];
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < args.Length; i++)
            {
                // Joins the arguments with a separator that is unlikely to appear in an argument,
                // so the receiver can split them back apart.
                if (i > 0)
                    sb.Append("°°°°");   
                sb.Append(args[i]);
            }
            return sb.ToString().Trim();
        }

        /// <summary>
        /// Returns true when this process should exit, either because the arguments were passed on
        /// or because the pipe could not be set up. Returns false when this process becomes the
        /// server.
        /// </summary>
        public static bool TrySendCommandLineAndInit()
        {
            try
            {
                string strName = GetPipeName();

                if (System.IO.File.Exists(GetPipePath(strName)))
                {
                    try
                    {
                        // if is runing, send command line to server
                        using (var pc = new NamedPipeClientStream(strName))
                        {
                            // Times out after 10 ms; a timeout throws, and the catch then also tells
                            // the caller to exit.
                            pc.Connect(10);

                            using (var quote = new StreamWriter(pc))
                            {
                                string str = GetCommandLine();
                                quote.WriteLine(str);
                            }
                        }

                        return true; // true - stop runing
                    }
                    catch when (!OperatingSystem.IsWindows())
                    {
                        // A socket file that no copy listens on (its copy ended without closing it).
                        System.IO.File.Delete(GetPipePath(strName));
                    }
                }

                bool ok;
                _m = new PipeCommandLine(out ok);
                if (!ok)
                    return true; // stoped by error
            }
            catch
            {
                return true; // stoped by error
            }

            return false; // false - contitue
        }

        public static void Done()
        {
            if (_m != null)
            {
                _m.Dispose();
                _m = null;
            }
        }

        private bool _bRunning = true;

        protected PipeCommandLine(out bool ok)
        {
            ok = true;

            try
            {
                string strName = GetPipeName();

                // Allows one instance at a time and connects asynchronously, so startup is not
                // blocked waiting for a client.
                // (Messages are a Windows pipe's mode; the lines are read the same way from a byte stream.)
                _Pipe = new NamedPipeServerStream(strName, PipeDirection.InOut, 1, OperatingSystem.IsWindows() ? PipeTransmissionMode.Message : PipeTransmissionMode.Byte, PipeOptions.Asynchronous);
                _StreamReader = new StreamReader(_Pipe);
                _AsyncResult = _Pipe.BeginWaitForConnection(Connected, null);
            }
            catch 
            {
                ok = false;
            }
        }

        public void Dispose()
        {
            // Set first, so a connection callback fired by closing the pipe returns early.
            _bRunning = false;
            if (_Pipe != null)
            {
                try
                {
                    if (_Pipe.IsConnected)
                        _Pipe.Disconnect();
                    _Pipe.Close();
                    _StreamReader.Dispose();
                    _Pipe.Dispose();
                }
                catch
                {
                }
                _Pipe = null;
            }
        }

        /// <summary>
        /// Reads every line from a client until it disconnects, then waits for the next one. An
        /// exception ends listening for good.
        /// </summary>
        private void Connected(IAsyncResult ar)
        {
            if (!_bRunning)
                return;

            try
            {
                _Pipe.EndWaitForConnection(ar);

                string strRead;
                while ((strRead = _StreamReader.ReadLine()) != null)
                {
                    if (ReceiveCommand != null)
                        ReceiveCommand(TALSALIA.Engines.ProgEngine.JniTextConvertor.MySplit(strRead, "°°°°").ToArray ());
                }

                _Pipe.Disconnect();
                _AsyncResult = _Pipe.BeginWaitForConnection(Connected, null);
            }
            catch
            {
            }
        }
    }
}
