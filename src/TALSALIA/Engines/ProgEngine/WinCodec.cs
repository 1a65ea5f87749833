/*
 * Keeps a fixed set of static codec slots, each pairing a short type code with a chosen ID that is
 * stored in the Codecs section of EnginesSettings.OsIni. Load creates the slots on its first call
 * and then reads the IDs of the listed slots. Save writes those IDs back and raises OnSave.
 * GetCodecsString packs the non-empty IDs into one string for the engine. Load must run before the
 * other two: until then the slots are null, so Save would throw NullReferenceException and
 * GetCodecsString returns an empty string.
 */
using System;
using System.Text;
using TALSALIA.Engines.Settings;
using TALSALIA.Customization;
using Tools;

namespace TALSALIA.Engines.ProgEngine
{
	/// <summary>
	/// Codec for computer. If ID is empty then use builtin codec else escripted id
	/// </summary>
	public  class WinCodec
	{
		/// <summary>
		/// Empty means no choice is stored for this slot, and GetCodecsString leaves such slots
		/// out.
		/// </summary>
		public string ID = "";
		public string Type;

		public WinCodec(string t)
		{
			Type = t;
		}

		/// <summary>
		/// Only AudioAAC is tested, because Load creates all the slots together in one block.
		/// </summary>
		public static bool Inited
		{
			get { return (AudioAAC != null); }
		}

		#region Codecs
		/// <summary>
		/// Only the slots named here are read, written and packed. VideoWMV9 and the two encoder
		/// slots are created by Load but are not in this list.
		/// </summary>
		private static WinCodec[] GetAllCodecs()
		{
			return new[]
				       {
					       AudioAAC, AudioAC3, AudioMPG, AudioWMA, AudioMP3, AudioVorbis, AudioOpus, VideoH264, VideoMPEG2,
					       VideoH265, VideoWMV, VideoMPEG4, VideoMPEG4s, VideoMPEG43, VideoH263, VideoVP6, VideoVP8, VideoVP9,
					       VideoAV1, AudioRenderer, AudioAC3Renderer, VideoRenderer, Demultiplexor, VideoPostProcessor
				       };
		}

		public static void Save()
		{
			NetIniFile ini = EnginesSettings.OsIni;
			foreach (WinCodec obj in GetAllCodecs())
				ini.WriteString("Codecs", obj.Type, obj.ID);

			if (OnSave != null)
				OnSave();
		}

		/// <summary>
		/// A second call keeps the existing objects and only re-reads their IDs, so references held
		/// elsewhere stay valid. A missing key yields an empty ID.
		/// </summary>
		public static void Load()
		{
			if (!Inited)
			{
				AudioAAC = new WinCodec("aacc");
				AudioAC3 = new WinCodec("ac3c");
				AudioMPG = new WinCodec("ampg");
				AudioWMA = new WinCodec("awma");
				AudioMP3 = new WinCodec("amp3");
				AudioVorbis = new WinCodec("avor");
				AudioOpus = new WinCodec("aopu");
				VideoH264 = new WinCodec("h264");
				VideoMPEG2 = new WinCodec("vmpg");
				VideoH265 = new WinCodec("h265");
				VideoWMV = new WinCodec("hwmv");
				VideoWMV9 = new WinCodec("hwv9");
				VideoMPEG4 = new WinCodec("hmp4");
				VideoMPEG4s = new WinCodec("hm4s");
				VideoMPEG43 = new WinCodec("hm43");
				VideoH263 = new WinCodec("h263");
				VideoVP6 = new WinCodec("hvp6");
				VideoVP8 = new WinCodec("hvp8");
				VideoVP9 = new WinCodec("hvp9");
				VideoAV1 = new WinCodec("hav1");
				AudioRenderer = new WinCodec("ardr");
				AudioAC3Renderer = new WinCodec("ac3r");
				VideoRenderer = new WinCodec("vrdr");
				Demultiplexor = new WinCodec("dmux");
				VideoPostProcessor = new WinCodec("ppvi");
				VideoWmvEncoder = new WinCodec("ewmv");
				AudioWmvEncoder = new WinCodec("ewma");
			}
			NetIniFile ini = EnginesSettings.OsIni;
			foreach (WinCodec obj in GetAllCodecs())
				obj.ID = ini.ReadString("Codecs", obj.Type, "");
		}
		#endregion

		public const string GraphCodecsID = "grph";

		#region Get codec string
		/// <summary>
		/// Joins Type=ID pairs with a double bar, with no separator before the first pair. For
		/// example, AudioAAC with ID X and VideoH264 with ID Y, all others empty, give
		/// aacc=X||h264=Y.
		/// </summary>
		public static string GetCodecsString()
		{
			if(!Inited){return "";}

			StringBuilder s = new StringBuilder();
			foreach (WinCodec c in GetAllCodecs())
				if (!string.IsNullOrEmpty(c.ID))
				{
					if (s.Length > 0) s.Append("||");
					s.Append(c.Type);
					s.Append('=');
					s.Append(c.ID);
				}
			return s.ToString();
		}
		#endregion

		#region Codecs
		public static WinCodec AudioAAC;
		public static WinCodec AudioAC3;
		public static WinCodec AudioMPG;
		public static WinCodec AudioWMA;
		public static WinCodec AudioMP3;
		public static WinCodec AudioVorbis;
		public static WinCodec AudioOpus;
		public static WinCodec VideoH264;
		public static WinCodec VideoMPEG2;
		public static WinCodec VideoH265;
		public static WinCodec VideoWMV;
		public static WinCodec VideoWMV9;
		public static WinCodec VideoMPEG4;
		public static WinCodec VideoMPEG4s;
		public static WinCodec VideoMPEG43;
		public static WinCodec VideoH263;
		public static WinCodec VideoVP6;
		public static WinCodec VideoVP8;
		public static WinCodec VideoVP9;
		public static WinCodec VideoAV1;
		public static WinCodec VideoPostProcessor;

		public static WinCodec AudioRenderer;
		public static WinCodec AudioAC3Renderer;
		public static WinCodec VideoRenderer;
		public static WinCodec Demultiplexor;
		public static WinCodec VideoWmvEncoder;
		public static WinCodec AudioWmvEncoder;

		public static NoPCL.SimpleEventHandler OnSave = null;
		#endregion
	}
}
