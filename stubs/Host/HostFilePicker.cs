// Part of the stand-in for the MAUI platform on Linux: the OS file picker behind MAUI Essentials'
// FilePicker, answered from standard input. While it is open, `pick PATH` chooses a file (several
// for a multiple choice: `pick PATH | PATH`) and `pick` alone cancels it.
using Microsoft.Maui.Storage;

namespace Host
{
    class HostFilePicker : IFilePicker
    {
        static TaskCompletionSource<string[]> _Open;

        /// <summary>
        /// Installed as FilePicker.Default, as a platform's build of MAUI holds its own picker
        /// (MAUI keeps the setter internal).
        /// </summary>
        public static void Install()
        {
            typeof(FilePicker).GetMethod("SetDefault", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic)
                .Invoke(null, new object[] { new HostFilePicker() });
        }

        /// <summary>
        /// The answer to the open picker (the paths after `pick`); false when none is open.
        /// </summary>
        public static bool Answer(string paths)
        {
            var open = _Open;
            _Open = null;
            open?.SetResult(paths.Split('|', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries));
            return open != null;
        }

        static Task<string[]> Ask(bool multiple)
        {
            _Open?.TrySetResult(Array.Empty<string>());
            _Open = new TaskCompletionSource<string[]>();
            Console.WriteLine("file picker open: pick PATH" + (multiple ? " | PATH ..." : "") + ", or pick alone to cancel");
            return _Open.Task;
        }

        public async Task<FileResult> PickAsync(PickOptions options = null)
        {
            var paths = await Ask(false);
            return paths.Length == 0 ? null : new FileResult(Path.GetFullPath(paths[0]));
        }

        public async Task<IEnumerable<FileResult>> PickMultipleAsync(PickOptions options = null)
        {
            var paths = await Ask(true);
            return paths.Length == 0 ? null : paths.Select(p => new FileResult(Path.GetFullPath(p))).ToList();
        }
    }
}
