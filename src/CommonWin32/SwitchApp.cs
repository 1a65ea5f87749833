using System;
using System.Diagnostics;
using System.IO;

namespace CommonWin32
{
	/// <summary>
	/// Starts the desktop engine program that sits next to this one, and starts this program
	/// with Windows (the user's Run key).
	/// </summary>
	public static class SwitchApp
	{
		const string RUN_KEY = @"Software\Microsoft\Windows\CurrentVersion\Run";

		public static bool SwitchApplicationToProgDVB()
		{
			try
			{
				string exe = Path.Combine(Win32AppPath.GetMyRootPath(), "ProgDVBNet.exe");
				if (!File.Exists(exe))
					return false;
				return Process.Start(new ProcessStartInfo(exe) { UseShellExecute = true, WorkingDirectory = Win32AppPath.GetMyRootPath() }) != null;
			}
			catch (Exception ex)
			{
				TALSALIA.UILog.Log("SwitchApplication error " + ex.Message);
				return false;
			}
		}

		public static void SetStartup(bool enable)
		{
			if (!OperatingSystem.IsWindows())
				return;
			try
			{
				using (var key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(RUN_KEY, true))
				{
					string name = TALSALIA.Customization.GlobalCPC.ApplicationName;
					if (enable)
						key.SetValue(name, "\"" + Win32AppPath.GetMyExeName() + "\"");
					else if (key.GetValue(name) != null)
						key.DeleteValue(name);
				}
			}
			catch (Exception ex)
			{
				TALSALIA.UILog.Log("SetStartup error " + ex.Message);
			}
		}
	}
}
