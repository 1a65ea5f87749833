using System.Diagnostics;
using System.Text;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The Linux host of the program (stubs/Host, built beside the tests), started with `dotnet`
    /// and the given launch parameters, its input and output redirected.
    /// </summary>
    static class HostProcess
    {
        /// <summary>
        /// The first name declared for a left side's mode, as the host prints it (.NET names a value
        /// that several names share by any of them).
        /// </summary>
        public static string ModeName(Enum mode) => mode.GetType().GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static).First(f => f.GetValue(null).Equals(mode)).Name;

        public static ProcessStartInfo StartInfo(params string[] args)
        {
            var bin = new DirectoryInfo(Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory));
            var dir = bin;
            while (!Directory.Exists(Path.Combine(dir.FullName, "stubs", "Host")))
                dir = dir.Parent;
            var psi = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
            psi.ArgumentList.Add(Path.Combine(dir.FullName, "stubs", "Host", "bin", bin.Parent.Name, "net10.0", "Host.dll"));
            foreach (var a in args)
                psi.ArgumentList.Add(a);
            return psi;
        }
    }

    /// <summary>
    /// A running copy of the program on the Linux host: each line is sent once the screen shows
    /// what the step before waited for.
    /// </summary>
    sealed class HostSession : IDisposable
    {
        readonly Process _Process;
        readonly StringBuilder _Output = new StringBuilder();
        int _Mark, _Asked;

        /// <summary>The end of a screen that the host prints.</summary>
        public const string ScreenEnd = "\n====\n";

        public HostSession(string data, params string[] args) : this(null, data, args) { }

        /// <summary>The same, with this assembly as the host's startup hook and the variables that tell it what to do.</summary>
        public HostSession(IDictionary<string, string> hook, string data, params string[] args)
        {
            var psi = HostProcess.StartInfo(new[] { "/data", data }.Concat(args).ToArray());
            foreach (var v in hook ?? new Dictionary<string, string>())
                psi.Environment[v.Key] = v.Value;
            if (hook != null)
                psi.Environment["DOTNET_STARTUP_HOOKS"] = typeof(HostSession).Assembly.Location;
            _Process = Process.Start(psi);
            _Process.OutputDataReceived += (s, e) => { lock (_Output) _Output.AppendLine(e.Data); };
            _Process.ErrorDataReceived += (s, e) => { lock (_Output) _Output.AppendLine(e.Data); };
            _Process.BeginOutputReadLine();
            _Process.BeginErrorReadLine();
        }

        /// <summary>The host on the data folder, once the program has started.</summary>
        public static HostSession Start(string data, params string[] args)
        {
            var h = new HostSession(data, args);
            h.WaitFor("Sp.MA Started");
            return h;
        }

        public string Output { get { lock (_Output) return _Output.ToString(); } }

        /// <summary>The last whole screen printed, or "".</summary>
        public string LastScreen
        {
            get
            {
                string o = Output;
                int end = o.LastIndexOf(ScreenEnd), start = end < 0 ? -1 : o.LastIndexOf("==== screen", end);
                return start < 0 ? "" : o.Substring(start, end + ScreenEnd.Length - start);
            }
        }

        /// <summary>
        /// Waits until the output since the last send shows text; returns that output. The host
        /// prints the screen after each input only: where the program changes it by itself, poke
        /// (a key with no effect there) is sent every two seconds.
        /// </summary>
        public string WaitFor(string text, string poke = null) => WaitFor(o => o.Contains(text), poke, text);

        /// <summary>The same until shown holds for that output (or for the program's files or a server's requests).</summary>
        public string WaitFor(Func<string, bool> shown, string poke = null, string text = "the state waited for")
        {
            for (int i = 0; i < 1200; i++)
            {
                string o = Output.Substring(_Mark);
                // once the screen that shows it is printed whole, and each line sent (pokes too) answered,
                // so that no answer is left to be taken for the next line's
                if (shown(o) && o.LastIndexOf("==== screen") <= o.LastIndexOf(ScreenEnd)
                    && new[] { "==== screen", "no such view", "no text box in focus", "unknown key", "no file picker open" }.Sum(a => (o.Length - o.Replace(a, "").Length) / a.Length) >= _Asked)
                    return o;
                if (_Process.HasExited)
                    break;
                if (poke != null && i % 20 == 19)
                {
                    _Process.StandardInput.WriteLine(poke);
                    _Asked++;
                }
                Thread.Sleep(100);
            }
            throw new Xunit.Sdk.XunitException("not shown: " + text + "\n" + Output);
        }

        readonly Stopwatch _SinceSend = Stopwatch.StartNew();

        /// <summary>
        /// Sends the line, as a user would, not sooner than 0.6 s after the one before: the program takes a
        /// second Back within 0.5 s for a double press (exit), and places a list's focus 0.1 s after filling it.
        /// </summary>
        public void Send(string line)
        {
            Thread.Sleep(Math.Max(0, 600 - (int)_SinceSend.ElapsedMilliseconds));
            _SinceSend.Restart();
            _Mark = Output.Length;
            _Asked = 1;
            _Process.StandardInput.WriteLine(line);
        }

        /// <summary>Sends the line, then waits for text (with the poke) as WaitFor does; returns the output since the line.</summary>
        public string Send(string line, string text, string poke = null)
        {
            Send(line);
            return WaitFor(text, poke);
        }

        /// <summary>Sends the line, then waits until the last screen after it shows the state (with the poke); returns that screen.</summary>
        public string Send(string line, Func<string, bool> screen, string poke = null)
        {
            Send(line);
            WaitFor(o => o.Contains(ScreenEnd) && screen(LastScreen), poke);
            return LastScreen;
        }

        /// <summary>
        /// Sends each step's line once the step before has shown its text and the rest of that screen (the
        /// screen is printed on input only: F11, which only prints it, is typed meanwhile); returns the
        /// output of each step.
        /// </summary>
        public string[] Steps(params (string line, string until)[] steps) => steps.Select(s =>
        {
            Send(s.line);
            return WaitFor(o => o.IndexOf(s.until) is int i && i >= 0 && o.IndexOf(ScreenEnd, i) >= 0, "F11", s.until);
        }).ToArray();

        /// <summary>
        /// Starts the host on the data folder (and the file), runs the steps from its first screen on, quits.
        /// Returns the exit code, the output and that of each step.
        /// </summary>
        public static (int exitCode, string output, string[] steps) Run(string data, string file, params (string line, string until)[] steps)
        {
            using var h = new HostSession(data, file == null ? new string[0] : new[] { file });
            h.WaitFor(ScreenEnd);
            var seen = h.Steps(steps);
            return (h.Quit(), h.Output, seen);
        }

        /// <summary>The same with lines that wait for the screen answering them.</summary>
        public static (int exitCode, string output) Run(string data, string file, params string[] lines)
        {
            var (exitCode, output, _) = Run(data, file, lines.Select(l => (l, ScreenEnd)).ToArray());
            return (exitCode, output);
        }

        /// <summary>Sends each line once the screen answering the one before is printed; returns the output since the last.</summary>
        public string SendEach(params string[] lines)
        {
            string o = null;
            foreach (var l in lines)
                o = Send(l, ScreenEnd);
            return o;
        }

        /// <summary>Closes the program through its own close path; returns its exit code.</summary>
        public int Quit()
        {
            Send("quit");
            _Process.StandardInput.Close();
            Assert.True(_Process.WaitForExit(90000), "the host did not end");
            _Process.WaitForExit();
            return _Process.ExitCode;
        }

        /// <summary>Quits; the program must end with exit code 0 and no exception on its UI thread. Returns the output.</summary>
        public string QuitClean()
        {
            Assert.True(Quit() == 0, Output);
            Assert.DoesNotContain("UI thread:", Output);
            return Output;
        }

        public void Dispose()
        {
            if (!_Process.HasExited)
                _Process.Kill();
            _Process.Dispose();
        }

        public static string NewDataDir() => Path.Combine(Path.GetTempPath(), "host-test-" + Guid.NewGuid().ToString("N"));

        /// <summary>A new data folder whose playback is heard nowhere (no sound card here: LibVLC's silent audio output), then the lines given for ProgTV.win.ini.</summary>
        public static string NewSilentDataDir(string winIni = "")
        {
            var data = NewDataDir();
            Directory.CreateDirectory(data);
            File.WriteAllText(Path.Combine(data, "ProgTV.win.ini"), "[LibVLC]\nAudioDevice=adummy\n" + winIni);
            return data;
        }
    }
}
