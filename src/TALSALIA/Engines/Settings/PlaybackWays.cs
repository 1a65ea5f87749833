/*
 * Chooses and persists how each video codec class is played back. PlaybackWays keeps one shared
 * list of four PlaybackWay entries (MPEG-2, low H.264, 1080 H.264, H.265). Init builds this list
 * once and loads each entry from the "ProgEngineCodecs" INI section, taking a default from the
 * current customization when nothing is stored. Save writes the entries to EnginesSettings.OsIni,
 * and AddStringToEngine appends them to an engine string. Each PlaybackWay converts its EPlayerWay
 * to and from a short text id; the MediaCodec id can carry a ":codec" suffix.
 */
using System.Collections.Generic;
using System.Text;
using BaseEngine;
using BaseTypes;
using TALSALIA.Customization;
using TALSALIA.Engines.ProgEngine;
using Tools;

namespace TALSALIA.Engines.Settings
{
	public class PlaybackWays
	{
		private List<PlaybackWay> Ways = new List<PlaybackWay>();
		/// <summary>
		/// Shared instance through which the codec list is initialised, saved and queried.
		/// </summary>
		public static PlaybackWays _m = new PlaybackWays();

		public void Init(NetIniFile ini)
		{
			// Once the list is populated, later calls do nothing, even with a different INI, so
			// settings are not reloaded this way.
			if (Ways.Count > 0)
				return;


			CpcEnginesBaseCustom cust = CpcEnginesCustomManager.Current;

			Ways.Add(new PlaybackWay(EChannelCodecClass.Mpeg2, "mpg", "mpg"));
			Ways.Add(new PlaybackWay(EChannelCodecClass.H264_Low, "h264", "h264"));
			Ways.Add(new PlaybackWay(EChannelCodecClass.H264_1080, "hres", "hres"));
			Ways.Add(new PlaybackWay(EChannelCodecClass.H265, "h265", "h265"));

			foreach (PlaybackWay way in Ways)
			{
				string defCodecName = "";
				// The codec name is passed by ref so the customization can supply it together with
				// the default way; it is used only when the INI has no value.
				EPlayerWay defWay = cust.GetDefault_PlaybackWay(way.ID, ref defCodecName);
				way.Load(ini, defWay, defCodecName);
			}

		}

		public void Save()
		{
			// Saves to EnginesSettings.OsIni, which need not be the same INI that was passed to
			// Init.
			NetIniFile ini = EnginesSettings.OsIni;
			foreach (PlaybackWay way in Ways)
			{
				way.Save(ini);
			}

		}

		public void AddStringToEngine(StringBuilder sb)
		{
			foreach (PlaybackWay way in Ways)
			{
				way.AddStringToEngine(sb);
			}
		}

		/// <summary>
		/// Linear search over the registered entries; returns null for any class not added in Init,
		/// such as EChannelCodecClass.None.
		/// </summary>
		public PlaybackWay Find(EChannelCodecClass id)
		{
			foreach (PlaybackWay pw in Ways)
			{
				if (pw.ID == id)
					return pw;
			}

			return null;
		}

		/// <summary>
		/// Both H_264 and AVC map to H264_Low. No video type maps to H264_1080, and any unlisted
		/// type yields None, for which Find returns null.
		/// </summary>
		public static EChannelCodecClass GetCodecTypeByVideoType(EVideoFormatType vt)
		{
			switch (vt)
			{
			case EVideoFormatType.MPEG:
				return EChannelCodecClass.Mpeg2;
			case EVideoFormatType.H_264:
			case EVideoFormatType.AVC:
				return EChannelCodecClass.H264_Low;
			case EVideoFormatType.H265:
				return EChannelCodecClass.H265;
			default:
				return EChannelCodecClass.None;
			}
		}

	}

	public class PlaybackWay
	{
		public class SaveID
		{
			public const string OpenMAX = "openmax";
			public const string FFmpegSoftware = "ffmpeg";
			public const string FFmpegHardware = "ffmpegh";
			public const string amcodec = "amcodec";
			public const string MediaPlayerPlusTS = "mpp";
			public const string MediaPlayerPlusHLS = "mpphls";
			public const string ExternalPlayer = "ep+";
			public const string MediaCodecPrefix = "mc";
		}


		public PlaybackWay(EChannelCodecClass id, string apiAlias, string cfgName)
		{
			ID = id;
			ApiAlias = apiAlias;
			ConfigName = cfgName;
			Way = EPlayerWay.FFmpegTvSoftware;
			CodecName = "";
		}

		public EChannelCodecClass ID;
		public EPlayerWay Way;
		public string CodecName;



		private string ApiAlias;
		private string ConfigName;

		public void Save(NetIniFile ini)
		{
			// Any EPlayerWay without a case below is written as "error". Load does not recognise
			// that id, so Way stays at the constructor default FFmpegTvSoftware.
			string way = "error";
			switch (Way)
			{
			case EPlayerWay.Amcodec:
				way = SaveID.amcodec;
				break;
			case EPlayerWay.FFmpegTvSoftware:
				way = SaveID.FFmpegSoftware;
				break;
			case EPlayerWay.FFmpegTvHardware:
				way = SaveID.FFmpegHardware;
				break;
			case EPlayerWay.MediaCodec:
				// For example, CodecName "abc" is saved as "mc:abc", and an empty name as plain
				// "mc".
				way = SaveID.MediaCodecPrefix + (string.IsNullOrEmpty(CodecName) ? "" : (":" + CodecName));
				break;
			case EPlayerWay.MediaPlayerPlusTS:
				way = SaveID.MediaPlayerPlusTS;
				break;
			case EPlayerWay.MediaPlayerPlusHls:
				way = SaveID.MediaPlayerPlusHLS;
				break;
			case EPlayerWay.OpenMAX:
				way = SaveID.OpenMAX;
				break;
			}


			ini.WriteString("ProgEngineCodecs", ConfigName, way);
		}

		public PlaybackWay Load(NetIniFile ini, EPlayerWay defWay, string defCodecName)
		{
			string way = ini.ReadString("ProgEngineCodecs", ConfigName, "");
			if (!string.IsNullOrEmpty(way))
			{
				// Splits at the first ':', so "mc:abc" gives the id "mc" and CodecName "abc".
				// CodecName is taken from any id that has a colon, not only from MediaCodec.
				int pos = way.IndexOf(':');
				CodecName = (pos >= 0) ? way.Substring(pos + 1) : "";
				if (pos >= 0)
					way = way.Substring(0, pos);
				// An unrecognised id leaves Way unchanged, while CodecName has already been
				// overwritten above.
				switch (way)
				{
				case SaveID.amcodec:
					Way = EPlayerWay.Amcodec;
					break;
				case SaveID.FFmpegSoftware:
					Way = EPlayerWay.FFmpegTvSoftware;
					break;
				case SaveID.FFmpegHardware:
					Way = EPlayerWay.FFmpegTvHardware;
					break;
				case SaveID.MediaCodecPrefix:
					Way = EPlayerWay.MediaCodec;
					break;
				case SaveID.OpenMAX:
					Way = EPlayerWay.OpenMAX;
					break;
				case SaveID.MediaPlayerPlusTS:
					Way = EPlayerWay.MediaPlayerPlusTS;
					break;
				case SaveID.MediaPlayerPlusHLS:
					Way = EPlayerWay.MediaPlayerPlusHls;
					break;
				}
			}
			else
			{
				// Defaults apply only when the key is missing or empty; a stored but unknown id
				// does not fall back to them.
				Way = defWay;
				CodecName = defCodecName;
			}
			return this;
		}

		/// <summary>
		/// Appends "||v", the alias, "=" and the numeric way, for example "||vmpg=N". Only
		/// MediaCodec also appends "|" and the codec name.
		/// </summary>
		public void AddStringToEngine(StringBuilder sb)
		{
			sb.Append("||v");
			sb.Append(ApiAlias);
			sb.Append("=");
			sb.Append(((int)Way).ToString());

			if (Way == EPlayerWay.MediaCodec)
			{
				sb.Append("|");
				sb.Append(CodecName);
			}
		}

		/// <summary>
		/// The result follows the order of the checks. OpenMAX, MediaPlayerPlusTS and
		/// MediaPlayerPlusHls depend only on GlobalCPC flags, while the FFmpeg variants also depend
		/// on the engine's reported codec capabilities.
		/// </summary>
		public List<EPlayerWay> GetPossibilityList()
		{
			List<EPlayerWay> result = new List<EPlayerWay>();

			if (GlobalCPC.IsOpenMAXPossible)
				result.Add(EPlayerWay.OpenMAX);

			if (GlobalCPC.IsFFMpegPossible)
			{
				var av = EnginePlatformApiCPCImp.g_DefaultEnginePlatformApi.OsWrapper.EnAPI_GetEngineCodecsCaps();
				// Uses a masked compare, so each FFmpeg way is offered only when its own
				// capability bit is set.
				if ((av & IEnginePlatformApi.EEngineCodecsCaps.FFmpegSoftware) == IEnginePlatformApi.EEngineCodecsCaps.FFmpegSoftware)
					result.Add(EPlayerWay.FFmpegTvSoftware);
				if ((av & IEnginePlatformApi.EEngineCodecsCaps.FFmpegHarware) == IEnginePlatformApi.EEngineCodecsCaps.FFmpegHarware)
					result.Add(EPlayerWay.FFmpegTvHardware);
			}

			if (GlobalCPC.IsMPPlusPossible)
				result.Add(EPlayerWay.MediaPlayerPlusTS);

			if (GlobalCPC.IsMPPlusHLSPossible)
				result.Add(EPlayerWay.MediaPlayerPlusHls);


			return result;
		}
	}
}
