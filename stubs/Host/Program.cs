// The stand-in for the MAUI platform on Linux. MAUI has no platform backend here and the
// program's own head is WinUI3, so this console program does the platform's part and no more:
// it runs the UI thread with MAUI's dispatcher over it, fills the platform registries, starts the
// program through its own MauiProgram / App / life cycle, lays the main page out at a fixed size,
// prints the screen as text, and delivers the keys, taps and close that it reads from standard input,
// and a second launch's arguments that reach it through the program's pipe.
using System.Text;
using Microsoft.Maui.Dispatching;

namespace Host
{
    static class Program
    {
        static int Main(string[] args)
        {
            var loop = new HostUiLoop();
            DispatcherProvider.SetCurrent(new HostDispatcher(loop));
            DependencyService.Register<Microsoft.Maui.Controls.Internals.IFontNamedSizeService, HostFontSizes>();
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

            UIC.LifeCycle.AppParamsProcessor._m.SetParams(args);
            // As the Windows head: a second launch hands its arguments to the running copy and ends.
            if (CommonWin32.PipeCommandLine.TrySendCommandLineAndInit())
                return 0;
            CommonWin32.PipeCommandLine.ReceiveCommand += OnReceiveCommandLine;
            TALSALIA.Customization.GlobalCPC.CpcPlatform = TALSALIA.Customization.ECpcPlatform.Windows_WinUI3;
            TALSALIA.Customization.GlobalCPC.IsProgDVBEnginePossible = true;
            TALSALIA.Customization.GlobalCPC.IsDVB = true;
            TALSALIA.Customization.GlobalCPC.IsLibVlcPossible = true;
            HostPlatform.PreInit(loop);

            loop.Post(() =>
            {
                var app = (IApplication)MauiProgram().Services.GetService(typeof(IApplication));
                var window = app.CreateWindow(null);
                window.Created();
                window.Activated();
            });
            var input = new Thread(() =>
            {
                HostScreen.Started.Wait();
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    var l = line;
                    loop.PostInput(() => HostScreen.Command(l));
                }
                loop.PostInput(() => HostScreen.Command("quit"));
            }) { IsBackground = true };
            input.Start();
            loop.Run();
            CommonWin32.PipeCommandLine.Done();
            return 0;
        }

        /// <summary>
        /// A second launch's arguments (from the pipe's thread), run as the head runs them, then
        /// the screen; none only brings the window to the front.
        /// </summary>
        static void OnReceiveCommandLine(string[] args)
        {
            TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
            {
                if (args == null || args.Length == 0)
                    UIC.AppWindows.AppWindowsManager.MainWindow.PlatformDependedWindowApi.IAppMainWindow_ForegroundMainWindow();
                else
                    UIC.Actions.ActionsManager._m.ExecuteCommandLine(new TALSALIA.PEWrapper.DialogOwner(null), args, true);
                HostScreen.PrintLater();
            });
        }

        static MauiApp MauiProgram() => PriroRel.MauiProgram.CreateMauiApp();
    }
}
