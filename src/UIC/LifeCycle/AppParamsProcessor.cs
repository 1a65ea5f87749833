using System;
using UIC.AppWindows;
using UIC.Managers;

using VOD;

using BaseEngine;

namespace UIC.LifeCycle
{
	public class AppParamsProcessor
	{
		#region Static

		public static AppParamsProcessor _m = new AppParamsProcessor();
		#endregion Static

		string _UrlOrFileName;
		public string ForceDataFolder;

		#region Отпарсивание команд

		/// <summary>
		/// One argument is the file or URL. With two or more, args[0] is tested for /data or -data,
		/// args[1] is the folder, and the file is args[2] or null; with exactly two, no file is
		/// taken.
		/// </summary>
		public void SetParams(string[] args)
		{
			_UrlOrFileName = ((args != null) && (args.Length >= 1)) ? args[0] : null;

			if ((args != null) && (args.Length >= 2))
			{
				string s = args[0].ToLower();
				if ((s == "/data") || (s == "-data"))
				{
					ForceDataFolder = args[1];
				}

				_UrlOrFileName = ((args != null) && (args.Length > 2)) ? args[2] : null;
			}			
		}

		/// <summary>
		/// Null or empty both mean no file was given.
		/// </summary>
		public bool IsParamsPresent()
		{
			return !string.IsNullOrEmpty(_UrlOrFileName);
		}

		#endregion Отпарсивание команд

		/// <summary>
		/// Открывает файл если есть файл
		/// </summary>
		/// <returns>true - если открылся (или нет файла), false - если ошибка открытия</returns>
		public bool TryPlay(AppWindow w, ref EStartupWay startupWay)
		{
			// TryPlay leaves a .tvst template (and no name) to the template import
			return UIC.Managers.OpenFilesManager.TryPlay(w, _UrlOrFileName, ref startupWay)
				|| new OpenFilesManager().TryDoTVST(w, _UrlOrFileName, ref startupWay);
		}
	}
}
