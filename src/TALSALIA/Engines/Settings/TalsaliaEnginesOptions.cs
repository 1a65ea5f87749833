/*
 * Keeps engine-wide options as static state backed by two INI files, one OS-specific and one
 * common. LoadSettingsIfFirstTime must run first: it stores both INI references and fills each
 * backing field, falling back to customization or platform defaults. Most setters write through to
 * their INI only when the value changes. The two background-stop flags and Localization write on
 * every assignment, and Volume100 and Mute also raise AudioLevelChanged.
 */
using System;
using System.Linq;
using BaseEngine;
using BaseTypes;
using TALSALIA.Customization;
using TALSALIA.Engines.ProgEngine;
using Tools;

namespace TALSALIA.Engines.Settings
{
	public class CpcEnginesOptions
	{
		/// <summary>
		/// Both stay null until LoadSettingsIfFirstTime; every setter except EnableLog uses them
		/// without a null check.
		/// </summary>
		static NetIniFile _OsIni = null;
		static NetIniFile _CommonIni = null;

		public static NetIniFile OsIni
		{
			get { return _OsIni; }
		}

		public static NetIniFile CommonIni
		{
			get { return _CommonIni; }
		}

		#region Record
		public const string ControlKey = "Controls";
		static string _RecordFormat;

		public static string RecordFormat
		{
			get { return CpcEnginesOptions._RecordFormat; }
			set
			{
				if (_RecordFormat != value)
				{
					_RecordFormat = value;
					_OsIni.WriteString("Record", "RecordFormat", _RecordFormat);
				}
			}
		}
		#endregion
		#region General

		#region Logs
		public static bool bLogEnabled
		{
			get { return LogEnabled != ELogMode.No; }
		}

		static ELogMode _LogEnabled;
		public static ELogMode LogEnabled
		{
			get { return _LogEnabled; }
		}

		/// <summary>
		/// Returns true only when the mode changes. Before any INI is loaded the new mode is kept
		/// in memory only, and LoadSettingsIfFirstTime will later replace it with the stored value.
		/// </summary>
		public static bool EnableLog(ELogMode v)
		{
			if (_LogEnabled != v)
			{
				_LogEnabled = v;
				if (_CommonIni != null)
					_CommonIni.WriteInt("Debug", "Logs", (int)_LogEnabled);
				return true;
			}
			return false;
		}

		#endregion

		#region Player background
		static bool _bUseGlobalVolume;
		public static bool bUseGlobalVolume
		{
			get { return _bUseGlobalVolume; }
			set
			{
				if (_bUseGlobalVolume != value)
				{
					_bUseGlobalVolume = value;
					_OsIni.WriteBool("Audio", "bUseGlobalVolume", _bUseGlobalVolume);
				}
			}
		}

		/// <summary>
		/// Its initial 100 is also the fallback volume in LoadSettingsIfFirstTime when no audio
		/// platform API is available.
		/// </summary>
		static int _Volume = 100;
		public static int Volume100
		{
			get
			{
				return _Volume;
			}
			set
			{
				// Clamps to 0..100 before comparing, so 150 becomes 100 and -5 becomes 0, and
				// setting 150 when already at 100 changes nothing.
				int n = Math.Max(0, Math.Min(value, 100));
				if (_Volume != n)
				{
					_Volume = n;
					// Listeners are notified with null sender and arguments before the new value
					// is written to the INI.
					if (AudioLevelChanged != null) AudioLevelChanged(null, null);
					_CommonIni.WriteInt("Audio", "Volume", _Volume);
				}
			}
		}

		public static EventHandler AudioLevelChanged = null;

		static bool _Mute;
		public static bool Mute
		{
			get { return _Mute; }
			set
			{
				if (_Mute != value)
				{
					_Mute = value;
					if (AudioLevelChanged != null) AudioLevelChanged(null, null);
					_CommonIni.WriteBool("Audio", "Mute", _Mute);
				}
			}
		}

		static int _Brightness;
		public static int Brightness
		{
			get { return CpcEnginesOptions._Brightness; }
			set
			{
				if (_Brightness != value)
				{
					// The assignment inside the call stores the new value and passes it to
					// WriteInt in one step.
					_CommonIni.WriteInt("Video", "Brightness", _Brightness = value);
				}
			}
		}
		static int _Contrast;
		public static int Contrast
		{
			get { return CpcEnginesOptions._Contrast; }
			set
			{
				if (_Contrast != value)
				{
					_CommonIni.WriteInt("Video", "Contrast", _Contrast = value);
				}
			}
		}
		static int _Saturation;
		public static int Saturation
		{
			get { return CpcEnginesOptions._Saturation; }
			set
			{
				if (_Saturation != value)
				{
					_CommonIni.WriteInt("Video", "Saturation", _Saturation = value);
				}
			}
		}
		static int _Hue;
		public static int Hue
		{
			get { return CpcEnginesOptions._Hue; }
			set
			{
				if (_Hue != value)
				{
					_CommonIni.WriteInt("Video", "Hue", _Hue = value);
				}
			}
		}

		#endregion

		public static bool IsPlaybackInBackGroundIsPossible
		{
			get { return Main.IsProgEngineWorking; }
		}
		static bool _bStopEngineInBackground;
		public static bool bStopEngineInBackground
		{
			get { return _bStopEngineInBackground; }
			set
			{
				_bStopEngineInBackground = value;
				_CommonIni.WriteBool(ControlKey, "StopEngineInBackground", _bStopEngineInBackground);
			}
		}
		static bool _bStopRadioInBackground;
		public static bool bStopRadioInBackground2
		{
			get { return _bStopRadioInBackground; }
			set
			{
				_bStopRadioInBackground = value;
				_CommonIni.WriteBool(ControlKey, "StopRadioInBackground", _bStopRadioInBackground);
			}
		}

		#endregion

		#region Localization

		public const string UiKey = "UI";
		public static string _Localization;
		public static string Localization
		{
			get { return _Localization; }
			set
			{
				// Strips ".txt" wherever it appears, so "Deutsch.txt" is stored as "Deutsch".
				_Localization = value.Replace(".txt", "");
				CommonIni.WriteString(UiKey, "Loc", _Localization);

			}
		}

		#endregion

		/// <summary>
		/// Nothing here skips a repeated call: each call rebinds both INI files and rereads every
		/// value, without writing anything or raising AudioLevelChanged.
		/// </summary>
		public static void LoadSettingsIfFirstTime(NetIniFile osini, NetIniFile commonIni)
		{
			_OsIni = osini;
			_CommonIni = commonIni;
			_LogEnabled = (ELogMode)_CommonIni.ReadInt("Debug", "Logs", (int)CpcEnginesCustomManager.Current.GetDefault_LogMode());
			_bStopRadioInBackground = _CommonIni.ReadBool(ControlKey, "StopRadioInBackground", false);
			_bStopEngineInBackground = _CommonIni.ReadBool(ControlKey, "StopEngineInBackground", false);
			_bUseGlobalVolume = _OsIni.ReadBool("Audio", "bUseGlobalVolume", CpcEnginesCustomManager.Current.GetDefault_BoolValue(ECpcBool.UseGlobalVolume));
			// Uses the platform's default volume as the fallback when an audio platform API
			// exists; otherwise it uses the current _Volume.
			_Volume = _CommonIni.ReadInt("Audio", "Volume", PlatformDepended.AudioPlatformApi!=null ? PlatformDepended.AudioPlatformApi.GetDefaultIndexVolume() : _Volume);
			_Mute = _CommonIni.ReadBool("Audio", "Mute", false);
			_Brightness = _CommonIni.ReadInt("Video", "Brightness", 0);
			_Contrast = _CommonIni.ReadInt("Video", "Contrast", 0);
			_Saturation = _CommonIni.ReadInt("Video", "Saturation", 0);
			_Hue = _CommonIni.ReadInt("Video", "Hue", 0);

			_RecordFormat = _OsIni.ReadString("Record", "RecordFormat", "");
			// An empty record format falls back to the first example from RecordFileNameGenerator,
			// or to "%channel%" when that has no examples.
			if (string.IsNullOrEmpty(_RecordFormat))
				_RecordFormat = Tools.RecordFileNameGenerator._m.Examples.Count > 0 ? Tools.RecordFileNameGenerator._m.Examples[0] : "%channel%";

			_Localization = _CommonIni.ReadString(UiKey, "Loc", "");
			_Localization = _Localization.Replace(".txt", ""); 
			// When "Loc" is empty, the "Localization" key is tried. "English.txt" there maps to
			// empty, and any other value is kept as read, including its ".txt" suffix.
			if (string.IsNullOrEmpty(_Localization))
			{
				_Localization = _CommonIni.ReadString(UiKey, "Localization", "");
				if (_Localization == "English.txt")
					_Localization = "";
			}
		}

		/// <summary>
		/// Returns an empty string until LoadSettingsIfFirstTime has set the OS INI.
		/// </summary>
		public static string GetConfigLogPath()
		{
			if (_OsIni == null)
				return "";
			return _OsIni.ReadString("Debug", "LogsPath", "");
		}
	}
}
