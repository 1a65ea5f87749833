using System.Diagnostics;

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
}
