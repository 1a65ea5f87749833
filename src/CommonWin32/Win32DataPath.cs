using System;
using System.IO;

namespace CommonWin32
{
	/// <summary>
	/// The data folder that Installation.ini asks for: next to the program (portable), per user,
	/// for all users, or a given path.
	/// </summary>
	public static class Win32DataPath
	{
		static string WithSeparator(string p)
		{
			return p.EndsWith(Path.DirectorySeparatorChar) ? p : p + Path.DirectorySeparatorChar;
		}

		public static string LookApplicationDataPath()
		{
			string root = Win32AppPath.GetMyRootPath();
			string name = TALSALIA.Customization.GlobalCPC.ApplicationName;
			switch (InstallationIni.GetDataPathMode(root))
			{
				case InstallationIni.EDataFolderMode.ParamPath:
					return WithSeparator(InstallationIni.ReadDataFolder(root, root));
				case InstallationIni.EDataFolderMode.PerUser:
					return WithSeparator(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), name));
				case InstallationIni.EDataFolderMode.AllUsers:
					return WithSeparator(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), name));
				default:
					return root;
			}
		}

		/// <summary>
		/// The folder of an engine host installation that Installation.ini names ("EnginePath"),
		/// or null.
		/// </summary>
		public static string TryFindProgDVBPath()
		{
			try
			{
				var ini = new Tools.NetIniFile(new NoPCLImp.PclFolderImp(Win32AppPath.GetMyRootPath()).OpenFileInfo("Installation.ini"), true);
				string p = ini.ReadString("Main", "EnginePath", "");
				return !string.IsNullOrEmpty(p) && Directory.Exists(p) ? WithSeparator(p) : null;
			}
			catch
			{
				return null;
			}
		}
	}
}
