using TALSALIA.Customization;
using PriroRel.FtvAppWindows;
using Tools;
using UIC;
using UIC.AppWindows;
using UIC.PlatformDepended;
using UIC.PopupDialogs;

#if WINDOWS

using Microsoft.UI.Xaml.Media.Imaging;
using Windows.Graphics.Imaging;
using System.Runtime.InteropServices.WindowsRuntime;

#endif

namespace PriroRel.WinUI3Windows.PlatformDependedCode;

internal class WinUI3ApplicationFunctions : TALSALIA.PlatformDepended.IApplicationFunctions
{
    #region -Terminate-

    public void FinalTerminateApp ()
    {
        try
        {
            //работает работает давно но обидно что укладка не вызывается потому что надо применить DestroyUiWindow
            //в которой вызывается запрос SheetWindow.Remove - посылает сообщение WM_CLOSE в теле которого System.Environment.Exit(0)
            //решить определенно проще чем в старом коде

            //Эта штука выключает приложения все работает нормально
            Microsoft.Maui.Controls.Application.Current.Quit();
        }
        catch
        {

        }
    }
    #endregion

    #region -Restart-

    public void RestartApp ()
    {
        Microsoft.Windows.AppLifecycle.AppInstance.Restart("");
    }

    #endregion

    public void RaiseClosingApp ()
    {
        MessageBox.CloseApplicationDialog();

    }

    public IntPtr GetMainWinHandleForEngineStart ()
    {
        //В режиме если процесс разбит на две части, то в главном процессе активные окна не создаются
        if (GlobalCPC.IsProgDVBEnginePossible)
        {
            var w = AppWindowsManager.MainWindow as AppWindowForms;
            if (w != null)
            {
                return w.OsWindowApi.GetVideoParentWindowHandle();
            }
        }
        return IntPtr.Zero;
    }
    public IntPtr GetMainWinHandleForDialogs ()
    {

        //WPF не поддерживает окна запускаемые через UISingleInstance
        //В режиме если процесс разбит на две части, то в главном процессе активные окна не создаются
        if (GlobalCPC.IsProgDVBEnginePossible)
        {
            var w = AppWindowsManager.MainWindow as AppWindowForms;
            if (w != null)
            {
                return w.OsWindowApi.GetVideoParentWindowHandle();
            }
        }

        return IntPtr.Zero;
    }

    #region -Screenshot-

    async void ScreenShot2 (string fname)
    {
        if(AppWindowsManager.PlaybackWindow is AppWindowForms  f && f.OsWindowApi is WinUI3OsWindowApi
            w)
        {
        }
        else
        {
            return;
        }

        string filename = DateTime.UtcNow.ToBinary().ToString() + ".png";
        if (fname == null)
        {
            fname = MyFolders.GetDataPath().OpenFileInfo(filename).GetLongFileName();
        }

        var renderTarget = new RenderTargetBitmap();
        var uiContent = w.WinUI3Window.Content;

        await renderTarget.RenderAsync(uiContent);

        var pixelBuffer = await renderTarget.GetPixelsAsync();
        byte[] pixelBytes = pixelBuffer.ToArray();

        var d = Path.GetDirectoryName(fname);
        if (!Directory.Exists(d))
        {
            Directory.CreateDirectory(d);
        }

        using var fi = new FileStream(fname, FileMode.CreateNew);
        //https://learn.microsoft.com/en-us/windows/win32/medfound/image-stride
        var encoder = await BitmapEncoder.CreateAsync(BitmapEncoder.PngEncoderId, fi.AsRandomAccessStream());
        encoder.SetPixelData(BitmapPixelFormat.Bgra8,
                                 BitmapAlphaMode.Premultiplied,
                                 (uint)renderTarget.PixelWidth,
                                 (uint)renderTarget.PixelHeight,
                                 f.DisplayState.ScreenWidthDip, f.DisplayState.ScreenHeightDip ,
                                 pixelBytes);
        await encoder.FlushAsync();
    }

    public void ScreenShot (string fname)
    {
        ScreenShot2(fname);
    }

    #endregion

    public void ClearConfigAndRestartProgDVB ()
    {
    }


    #region  -OpenMDFolder-

    /// <summary>
    /// Открытие папки приложения
    /// </summary>
    public void OpenMDFolder ()
    {
        string p = GetWinUI3EngineFolder();
        if (string.IsNullOrEmpty(p))
        {
            UIC.PlatformDepended.API.UiSounds.PlayError();
            return;
        }

        CommonWin32.Win32AppPath.OpenMDFolder(p);
    }

    #endregion

    /// <summary>
    /// Папка приложения
    /// </summary>
    /// <returns></returns>
    public static string? GetWinUI3EngineFolder ()
    {
        return MyFolders.GetApplicationPath().GetPath();
    }
}
