/*
 * Holds the audio/video rendering settings: per-instance fields for letterboxing, display ratio,
 * the multi-display rectangle, borders, resizing, the ICC profile, 3D and audio delay, plus static
 * subtitle appearance settings that all instances share. Load first resets everything through
 * SetDefault. It then reads each key in the "AV" section from either the OS-specific or the common
 * INI exposed by CpcEnginesOptions, with the current default as the fallback. Save writes the
 * instance fields back, while each static subtitle setter persists its own value as soon as it
 * changes. GetOldEngine imports values from a "SoftwareRender" section, and GetEngineString turns
 * the instance fields into a "||"-separated engine string.
 * CpcEnginesOptions.LoadSettingsIfFirstTime must have set both INI files before Load, Save or any
 * subtitle setter runs.
 */
using System;
using System.Globalization;
using System.Text;
using BaseEngine;
using BaseTypes;
using TALSALIA.Customization;
using Tools;

namespace TALSALIA.Engines.Settings
{
	public class AVSettings
	{
		public ELetterBox m_LetterBoxMode;
		public Ratio m_DisplayRatio;
		public EMultiDisplayMode m_MultiDisplayMode;
		public int m_MainDisplayLeft;
		public int m_MainDisplayTop;
		public int m_MainDisplayRight;
		public int m_MainDisplayBottom;
		public bool m_bDetectRealVideoSize;
		public uint m_BlackBorderColor;
		public bool m_bHighQualityResize;
		public int m_BorderCutZoom;

		public string m_IccFileName;

		public E3DViewingMethod m_3DViewingMethod;
		public E3DParam m_3DParam;
		public bool m_b3DSwappedLR;
		public int m_3DParallax;

		public int m_AudioDelayMS;

		public bool m_bIsSyncRecord;

		/// <summary>
		/// Raised only by the SubtitlesColor and SubtitlesPerimeterColor setters, and only when the
		/// value actually changes; SetDefault and Load assign the backing fields directly and never
		/// raise it.
		/// </summary>
		public static NoPCL.SimpleEventHandler OnSubtitlesColorChanged = null;
		public static bool g_OptionsHelperChanged = false;

		/// <summary>
		/// Static, so SetDefault or Load on any AVSettings instance overwrites the subtitle
		/// settings seen by every other instance.
		/// </summary>
		private static uint m_SubtitlesColor;
		private static uint m_SubtitlesPerimeterColor;
		private static bool m_bSubtititlesBackRect;
		private static TimeSpan m_SubtitlesShowTime;

		private static float m_SubtitlesScale;
		private static string m_SubtitlesFont;
		private static float m_SubtitlesBackTransparency;

		public static uint SubtitlesColor
		{
			get { return m_SubtitlesColor; }
			set
			{
				if (m_SubtitlesColor != value)
				{
					m_SubtitlesColor = value;
					// Stored as uppercase hex with no prefix, so 0xFFFFFFFF becomes "FFFFFFFF";
					// Load parses it back with NumberStyles.HexNumber.
					CpcEnginesOptions.CommonIni.WriteString(INI_FOLDER, "SubColor", m_SubtitlesColor.ToString("X"));
					if (OnSubtitlesColorChanged != null) OnSubtitlesColorChanged();
				}
			}
		}
		public static uint SubtitlesBackRectColorARGB
		{
			// Builds the alpha byte from the transparency and takes the RGB from the perimeter
			// colour. For example, transparency 0.5 gives (1 - 0.5) * 255 = 127.5, truncated to
			// 127 (0x7F). With perimeter 0xFF000000 the result is 0x7F000000.
			get { return (uint)((1 - SubtitlesBackTransparency) * 255) << 24 | (SubtitlesPerimeterColor & 0xffffff); }
		}
		public static uint SubtitlesPerimeterColor
		{
			get { return m_SubtitlesPerimeterColor; }
			set
			{
				if (m_SubtitlesPerimeterColor != value)
				{
					m_SubtitlesPerimeterColor = value;
					CpcEnginesOptions.CommonIni.WriteString(INI_FOLDER, "SubPerColor", m_SubtitlesPerimeterColor.ToString("X"));
					if (OnSubtitlesColorChanged != null) OnSubtitlesColorChanged();
				}
			}
		}

		public static bool bSubtititlesBackRect
		{
			get { return m_bSubtititlesBackRect; }
			set
			{
				if (m_bSubtititlesBackRect != value)
				{
					m_bSubtititlesBackRect = value;
					CpcEnginesOptions.CommonIni.WriteBool(INI_FOLDER, "SubsBackRect", m_bSubtititlesBackRect);
				}
			}
		}

		public static TimeSpan SubtitlesShowTime
		{
			get { return m_SubtitlesShowTime; }
			set
			{
				if (m_SubtitlesShowTime != value)
				{
					m_SubtitlesShowTime = value;
					// Only whole seconds are stored, so 2.7 s is saved as 2 and reloads as 2 s.
					CpcEnginesOptions.CommonIni.WriteInt(INI_FOLDER, "SubsShowTime", (int)m_SubtitlesShowTime.TotalSeconds);
				}
			}
		}
		public static float SubtitlesScale
		{
			get { return m_SubtitlesScale; }
			set
			{
				if (m_SubtitlesScale != value)
				{
					m_SubtitlesScale = value;
					// Stored as an integer scaled by 10000, so 1.25 is saved as 12500 and Load
					// divides it back by 10000f; precision below 0.0001 is lost.
					CpcEnginesOptions.CommonIni.WriteInt(INI_FOLDER, "SubsScale", (int)(m_SubtitlesScale * 10000));
				}
			}
		}

		public static string SubtitlesFont
		{
			get
			{
				return m_SubtitlesFont;
			}
			set
			{
				if (SubtitlesFont != value)
				{
					m_SubtitlesFont = value;
					CpcEnginesOptions.CommonIni.WriteString(INI_FOLDER, "SubsFont", m_SubtitlesFont);
				}
			}
		}


		public static float SubtitlesBackTransparency
		{
			get { return m_SubtitlesBackTransparency; }
			set
			{
				if (m_SubtitlesBackTransparency != value)
				{
					m_SubtitlesBackTransparency = value;
					CpcEnginesOptions.CommonIni.WriteInt(INI_FOLDER, "SubsBackTransp", (int)(m_SubtitlesBackTransparency * 10000));
				}
			}
		}

		/// <summary>
		/// Resets both the instance fields and the static subtitle fields directly, without
		/// touching either INI file or raising OnSubtitlesColorChanged.
		/// </summary>
		public void SetDefault()
		{
			m_LetterBoxMode = ELetterBox.LBM_NONE;
			m_DisplayRatio = Ratio.Unknow();
			m_MultiDisplayMode = EMultiDisplayMode.None;
			m_MainDisplayLeft = m_MainDisplayTop = m_MainDisplayRight = m_MainDisplayBottom = 0;
			m_bDetectRealVideoSize = false;
			m_BlackBorderColor = 0;
			m_bHighQualityResize = false;
			m_BorderCutZoom = 1000;

			m_IccFileName = "";
			m_3DViewingMethod = E3DViewingMethod.E3DVVM_Source;
			m_3DParam = E3DParam.Unknow;
			m_b3DSwappedLR = false;
			m_3DParallax = 0;
			m_AudioDelayMS = 0;
			m_bIsSyncRecord = true;
			m_SubtitlesColor = 0xffffffff;
			m_SubtitlesPerimeterColor = 0xff000000;
			m_SubtitlesShowTime = TimeSpan.FromSeconds(5);
			m_bSubtititlesBackRect = false;
			m_SubtitlesScale = 1;
			m_SubtitlesBackTransparency = .6f;
			m_SubtitlesFont = "Consolas";
		}

		const string INI_FOLDER = "AV";

		/// <summary>
		/// Formats the main-display rectangle as "left:top:right:bottom", for example
		/// "0:0:1920:1080". The same string is the fallback in Load, is written by Save and is
		/// embedded in GetEngineString.
		/// </summary>
		string GetMainDispRectStr()
		{
			return string.Format("{0}:{1}:{2}:{3}", m_MainDisplayLeft, m_MainDisplayTop, m_MainDisplayRight, m_MainDisplayBottom);
		}

		public void Load()
		{
			// Resetting first means that any key missing from the INI keeps its default instead of
			// a value left over from an earlier load.
			SetDefault();

			// LetterBox and SyncRecord live in the common INI, while the other display, 3D and
			// audio keys use the OS-specific INI; Save follows the same split.
			m_LetterBoxMode = (ELetterBox)CpcEnginesOptions.CommonIni.ReadInt(INI_FOLDER, "LetterBox", (int)m_LetterBoxMode);
			m_DisplayRatio.Value = (ushort)CpcEnginesOptions.OsIni.ReadInt(INI_FOLDER, "DisplayRatio", m_DisplayRatio.Value);
			m_MultiDisplayMode = (EMultiDisplayMode)CpcEnginesOptions.OsIni.ReadInt(INI_FOLDER, "MultiDisplay", (int)m_MultiDisplayMode);

			string[] mainDispRect = CpcEnginesOptions.OsIni.ReadString(INI_FOLDER, "MainDisp", GetMainDispRectStr()).Split(':');
			// Only a value that splits into exactly four parts is applied; anything else leaves
			// the zero rectangle set by SetDefault.
			if (mainDispRect.Length == 4)
			{
				m_MainDisplayLeft = MyStrings.SafeToInt(mainDispRect[0]);
				m_MainDisplayTop = MyStrings.SafeToInt(mainDispRect[1]);
				m_MainDisplayRight = MyStrings.SafeToInt(mainDispRect[2]);
				m_MainDisplayBottom = MyStrings.SafeToInt(mainDispRect[3]);
			}

			m_bDetectRealVideoSize = CpcEnginesOptions.OsIni.ReadBool(INI_FOLDER, "DetectRealVideoSize", m_bDetectRealVideoSize);
			// BlackBorder is stored in decimal, unlike the hex subtitle colours. If parsing fails,
			// TryParse sets the out field to 0 rather than keeping the default.
			uint.TryParse(CpcEnginesOptions.OsIni.ReadString(INI_FOLDER, "BlackBorder", m_BlackBorderColor.ToString()), out m_BlackBorderColor);
			m_bHighQualityResize = CpcEnginesOptions.OsIni.ReadBool(INI_FOLDER, "HighQualityResize", m_bHighQualityResize);
			m_BorderCutZoom = CpcEnginesOptions.OsIni.ReadInt(INI_FOLDER, "BorderCutZoom2", m_BorderCutZoom);
			m_IccFileName = CpcEnginesOptions.OsIni.ReadString(INI_FOLDER, "ICCFile", m_IccFileName);
			m_3DViewingMethod = (E3DViewingMethod)CpcEnginesOptions.OsIni.ReadInt(INI_FOLDER, "3DViewingMethod", (int)m_3DViewingMethod);
			m_3DParam = (E3DParam)CpcEnginesOptions.OsIni.ReadInt(INI_FOLDER, "3DParam", (int)m_3DParam);
			m_3DParallax = CpcEnginesOptions.OsIni.ReadInt(INI_FOLDER, "3DParallax", m_3DParallax);
			m_b3DSwappedLR = CpcEnginesOptions.OsIni.ReadBool(INI_FOLDER, "3DSwappedLR", m_b3DSwappedLR);
			m_AudioDelayMS = CpcEnginesOptions.OsIni.ReadInt(INI_FOLDER, "AudioDelay", m_AudioDelayMS);
			m_bIsSyncRecord = CpcEnginesOptions.CommonIni.ReadBool(INI_FOLDER, "SyncRecord", m_bIsSyncRecord);

			// If the stored text is not valid hex, the out parameter is set to 0, so the colour
			// becomes fully transparent black instead of the default.
			uint.TryParse(CpcEnginesOptions.CommonIni.ReadString(INI_FOLDER, "SubColor", m_SubtitlesColor.ToString("X")), NumberStyles.HexNumber, null, out m_SubtitlesColor);
			uint.TryParse(CpcEnginesOptions.CommonIni.ReadString(INI_FOLDER, "SubPerColor", m_SubtitlesPerimeterColor.ToString("X")), NumberStyles.HexNumber, null, out m_SubtitlesPerimeterColor);
			m_bSubtititlesBackRect = CpcEnginesOptions.CommonIni.ReadBool(INI_FOLDER, "SubsBackRect", m_bSubtititlesBackRect);
			// Reverses the x10000 scaling, so a stored 12500 becomes 1.25f.
			m_SubtitlesScale = CpcEnginesOptions.CommonIni.ReadInt(INI_FOLDER, "SubsScale", (int)(m_SubtitlesScale * 10000)) / 10000f;
			m_SubtitlesBackTransparency = CpcEnginesOptions.CommonIni.ReadInt(INI_FOLDER, "SubsBackTransp", (int)(SubtitlesBackTransparency * 10000)) / 10000f;
			// The stored value is whole seconds, so the show time always loads as an integral
			// number of seconds.
			m_SubtitlesShowTime = TimeSpan.FromSeconds(CpcEnginesOptions.CommonIni.ReadInt(INI_FOLDER, "SubsShowTime", (int)m_SubtitlesShowTime.TotalSeconds));
			m_SubtitlesFont = CpcEnginesOptions.CommonIni.ReadString(INI_FOLDER, "SubsFont", m_SubtitlesFont);
		}

		/// <summary>
		/// Writes only the instance fields; the subtitle settings are not written here because
		/// their setters persist them on each change.
		/// </summary>
		public void Save()
		{
			NetIniFile osIni = CpcEnginesOptions.OsIni;

			CpcEnginesOptions.CommonIni.WriteInt(INI_FOLDER, "LetterBox", (int)m_LetterBoxMode);
			osIni.WriteInt(INI_FOLDER, "DisplayRatio", m_DisplayRatio.Value);
			osIni.WriteInt(INI_FOLDER, "MultiDisplay", (int)m_MultiDisplayMode);
			osIni.WriteString(INI_FOLDER, "MainDisp", GetMainDispRectStr());
			osIni.WriteBool(INI_FOLDER, "DetectRealVideoSize", m_bDetectRealVideoSize);
			osIni.WriteString(INI_FOLDER, "BlackBorder", m_BlackBorderColor.ToString());
			osIni.WriteBool(INI_FOLDER, "HighQualityResize", m_bHighQualityResize);
			osIni.WriteInt(INI_FOLDER, "BorderCutZoom2", m_BorderCutZoom);
			osIni.WriteString(INI_FOLDER, "ICCFile", m_IccFileName);
			osIni.WriteInt(INI_FOLDER, "3DViewingMethod", (int)m_3DViewingMethod);
			osIni.WriteInt(INI_FOLDER, "3DParam", (int)m_3DParam);
			osIni.WriteInt(INI_FOLDER, "3DParallax", m_3DParallax);
			osIni.WriteBool(INI_FOLDER, "3DSwappedLR", m_b3DSwappedLR);
			CpcEnginesOptions.OsIni.WriteInt(INI_FOLDER, "AudioDelay", m_AudioDelayMS);
			CpcEnginesOptions.CommonIni.WriteBool(INI_FOLDER, "SyncRecord", m_bIsSyncRecord);
		}

		/// <summary>
		/// Reads the given INI's "SoftwareRender" section. Each missing key keeps the field's
		/// current value, except ColorProfileFile, whose fallback is empty.
		/// </summary>
		public void GetOldEngine(NetIniFile ini)
		{
			m_MultiDisplayMode = (EMultiDisplayMode)ini.ReadInt("SoftwareRender", "MultiDisplayMode", (int)m_MultiDisplayMode);
			m_LetterBoxMode = (ELetterBox)ini.ReadInt("SoftwareRender", "LetterBox", (int)m_LetterBoxMode);
			// The ratio is read as two separate components, each truncated to a byte, instead of
			// the packed Value used by Load.
			m_DisplayRatio.X = (byte)ini.ReadInt("SoftwareRender", "DisplayRatioX", m_DisplayRatio.X);
			m_DisplayRatio.Y = (byte)ini.ReadInt("SoftwareRender", "DisplayRatioY", m_DisplayRatio.Y);
			m_BorderCutZoom = ini.ReadInt("SoftwareRender", "BorderCutZoom2", m_BorderCutZoom);
			m_bIsSyncRecord = ini.ReadBool("SoftwareRender", "SyncRecord", m_bIsSyncRecord);
			m_IccFileName = ini.ReadString("SoftwareRender", "ColorProfileFile", "");
			// The ICC path survives only when UseColorProfileFile is explicitly true; otherwise it
			// is cleared even if a path was stored.
			if (ini.ReadBool("SoftwareRender", "UseColorProfileFile", false) != true)
				m_IccFileName = "";

			m_3DViewingMethod = (E3DViewingMethod)ini.ReadInt("SoftwareRender", "3DViewingMethod", (int)m_3DViewingMethod);
			m_3DParam = (E3DParam)ini.ReadInt("SoftwareRender", "3DParam", (int)m_3DParam);

			m_b3DSwappedLR = ini.ReadBool("SoftwareRender", "3DSwappedLR", m_b3DSwappedLR);
			m_3DParallax = ini.ReadInt("SoftwareRender", "3DParallax", m_3DParallax);

			m_bHighQualityResize = ini.ReadBool("SoftwareRender", "HighQualityResize", m_bHighQualityResize);
			m_bDetectRealVideoSize = ini.ReadBool("SoftwareRender", "AutoDetectRealVideoSize", m_bDetectRealVideoSize);
			// The colour is read as a signed int and cast to uint, so -16777216 becomes
			// 0xFF000000.
			m_BlackBorderColor = (uint)ini.ReadInt("SoftwareRender", "BlackBorderColor", (int)m_BlackBorderColor);

			m_AudioDelayMS = ini.ReadInt("SoftwareRender", "AudioDelay", m_AudioDelayMS);
		}

		/// <summary>
		/// Each value gets a three-letter key prefix, and booleans are written as 1 or 0. Booleans,
		/// the rectangle, the ICC name and the 3D and audio values go out in that fixed order.
		/// </summary>
		public string GetEngineString()
		{
			StringBuilder sb = new StringBuilder();

			// When GlobalCPC.bVideoGeomeriaInEngine is false, letterbox is sent as 0 and the ratio
			// as Ratio.Unknow().Value, whatever is stored.
			sb.AppendFormat("lbx{0}||dsr{1}||mdm{2}", GlobalCPC.bVideoGeomeriaInEngine ? (int)m_LetterBoxMode : 0,
				GlobalCPC.bVideoGeomeriaInEngine ? m_DisplayRatio.Value : Ratio.Unknow().Value,
				(int)m_MultiDisplayMode);
			sb.AppendFormat("||mdr{0}||drs{1}||bbc{2}||hqr{3}", GetMainDispRectStr(), m_bDetectRealVideoSize ? 1 : 0, m_BlackBorderColor, m_bHighQualityResize ? 1 : 0);
			sb.AppendFormat("||bcz{0}||icc{1}", m_BorderCutZoom, m_IccFileName);

			sb.AppendFormat("||3vm{0}||3pa{1}||3px{2}||3wa{3}", (int)m_3DViewingMethod, (int)m_3DParam, m_3DParallax, m_b3DSwappedLR ? 1 : 0);
			sb.AppendFormat("||aud{0}||syr{1}", m_AudioDelayMS, m_bIsSyncRecord ? 1 : 0);

			return sb.ToString();
		}
	}
}
