using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace CommonWin32
{
	/// <summary>
	/// Puts Windows to sleep or hibernation, or shuts it down.
	/// </summary>
	public static class SleepControl
	{
		[DllImport("powrprof.dll", SetLastError = true)]
		static extern bool SetSuspendState(bool hibernate, bool forceCritical, bool disableWakeEvent);

		public static void Sleep(bool hibernate)
		{
			try
			{
				SetSuspendState(hibernate, false, false);
			}
			catch (Exception ex)
			{
				TALSALIA.UILog.Log("Sleep error " + ex.Message);
			}
		}

		/// <summary>With needDialog the system shows its shutdown notice and waits 30 seconds.</summary>
		public static void PowerOff(bool needDialog)
		{
			try
			{
				Process.Start(new ProcessStartInfo("shutdown", needDialog ? "/s /t 30" : "/s /t 0") { CreateNoWindow = true, UseShellExecute = false });
			}
			catch (Exception ex)
			{
				TALSALIA.UILog.Log("PowerOff error " + ex.Message);
			}
		}
	}
}
