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
        int _Mark;

        public HostSession(string data, params string[] args)
        {
            var psi = HostProcess.StartInfo(new[] { "/data", data }.Concat(args).ToArray());
            _Process = Process.Start(psi);
            _Process.OutputDataReceived += (s, e) => { lock (_Output) _Output.AppendLine(e.Data); };
            _Process.ErrorDataReceived += (s, e) => { lock (_Output) _Output.AppendLine(e.Data); };
            _Process.BeginOutputReadLine();
            _Process.BeginErrorReadLine();
        }

        public string Output { get { lock (_Output) return _Output.ToString(); } }

        /// <summary>
        /// Waits until the output since the last send shows text; returns that output. The host
        /// prints the screen after each input only: where the program changes it by itself, poke
        /// (a key with no effect there) is sent every two seconds.
        /// </summary>
        public string WaitFor(string text, string poke = null)
        {
            for (int i = 0; i < 1200; i++)
            {
                string o = Output.Substring(_Mark);
                if (o.Contains(text))
                    return o;
                if (_Process.HasExited)
                    break;
                if (poke != null && i % 20 == 19)
                    _Process.StandardInput.WriteLine(poke);
                Thread.Sleep(100);
            }
            throw new Xunit.Sdk.XunitException("not shown: " + text + "\n" + Output);
        }

        public void Send(string line)
        {
            _Mark = Output.Length;
            _Process.StandardInput.WriteLine(line);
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

        public void Dispose()
        {
            if (!_Process.HasExited)
                _Process.Kill();
            _Process.Dispose();
        }

        public static string NewDataDir() => Path.Combine(Path.GetTempPath(), "host-test-" + Guid.NewGuid().ToString("N"));
    }
}
