/*
 * Static video settings in the OS ini, covering OpenGL use and overscan mode. Helpers derive a
 * pixel-ratio scale and an overscan factor from them.
 */
using BaseTypes;
using TALSALIA.Customization;
using Providers.Devices;
using UIC.AppWindows;

namespace UIC.OptionsElements
{
	public class VideoOptionsManager
	{
		public enum EOverscanMode
		{
			None, SD, All,
		}

		private static bool _bUseOpenGl;
		private static EOverscanMode _OverscanMode;

		public static bool bUseOpenGl
		{
			get
			{
				return _bUseOpenGl;
			}
			set
			{
				_bUseOpenGl = value;
				Options.OsIni.WriteBool("Video", "bUseOpenGl", _bUseOpenGl);
			}
		}

		public static float GetPixelRatioScale(DisplayState ds)
		{
			var ratio = TALSALIA.Engines.Settings.EnginesSettings.AV.m_DisplayRatio;

			// An auto or unknown display ratio means no correction.
			if (ratio.IsAutoOrUnknow)
				return 1;

			return (float)(ds.ScreenWidthPixels / ds.ScreenHeightPixels / ratio.FloatValue);
		}

		public static EOverscanMode OverscanMode
		{
			get => _OverscanMode;
			set
			{
				_OverscanMode = value;
				Options.OsIni.WriteInt("Video", "Overscan", (int)_OverscanMode);
			}
		}

		public static float GetOverscanValue(int w)
		{
			// SD mode enlarges only frames up to 720 wide: w=720 gives 1.025 and w=1280 gives 1.
			// All gives 1.025 for any width, and None gives 1.
			switch (_OverscanMode)
			{
				case EOverscanMode.SD:
					if (w <= 720)
						return 1.025f;
					break;
				case EOverscanMode.All: 
					return 1.025f;
			}
			return 1f;
		}

		public static void LoadSettings()
		{
			var ini = Options.OsIni;
			_bUseOpenGl = ini.ReadBool("Video", "bUseOpenGl", CpcEnginesCustomManager.Current.GetDefault_BoolValue(ECpcBool.OpenGLRenderer));
			// Default overscan is None (0) on Android and SD (1) elsewhere.
			_OverscanMode = (EOverscanMode)ini.ReadInt("Video", "Overscan", GlobalCPC.CpcPlatform == ECpcPlatform.Android ? 0 : 1);
		}
	}
}
