using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace CommonWin32
{
	/// <summary>
	/// Where the program runs from and how it was started.
	/// </summary>
	public static class Win32AppPath
	{
		/// <summary>The folder of the program, ending with a separator.</summary>
		public static string GetMyRootPath()
		{
			string p = AppContext.BaseDirectory;
			return p.EndsWith(Path.DirectorySeparatorChar) ? p : p + Path.DirectorySeparatorChar;
		}

		public static string GetMyExeName()
		{
			return Environment.ProcessPath ?? Path.Combine(GetMyRootPath(), AppDomain.CurrentDomain.FriendlyName);
		}

		public static string[] GetCommandLineArgsWithoutApp()
		{
			return Environment.GetCommandLineArgs().Skip(1).ToArray();
		}

		/// <summary>Opens a folder in the system's file manager, creating it first.</summary>
		public static void OpenMDFolder(string path)
		{
			try
			{
				Directory.CreateDirectory(path);
				Process.Start(new ProcessStartInfo(path) { UseShellExecute = true });
			}
			catch (Exception ex)
			{
				TALSALIA.UILog.Log("OpenMDFolder error " + ex.Message);
			}
		}
	}
}
