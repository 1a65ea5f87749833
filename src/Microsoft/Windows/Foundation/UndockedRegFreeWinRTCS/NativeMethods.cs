/*
 * Declares a P/Invoke entry into Microsoft.WindowsAppRuntime.dll; ExactSpelling stops probing for
 * A/W suffixed names, and the int result comes back unchanged.
 */
namespace Microsoft.Windows.Foundation.UndockedRegFreeWinRTCS;

static class NativeMethods
{
    [System.Runtime.InteropServices.DllImport("Microsoft.WindowsAppRuntime.dll", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
    internal static extern int WindowsAppRuntime_EnsureIsLoaded();
}
