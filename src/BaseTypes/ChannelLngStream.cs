/*
 * Describes one entry of a channel's stream list, such as audio, subtitle, teletext, HLS or
 * conditional-access data. The three ushort slots AValue, BValue and m_IDorPidValue change meaning
 * with the stream type, so the named properties are aliases onto them. The language slot also
 * serves as a provider ID. PackedValueForFile stores everything except the language in one ulong.
 */
namespace BaseTypes;


public struct ChannelLngStream {
	public EStreamTypes m_StreamType;
	public sbyte m_SubType;
	public LanguageID m_LanguageID;
	public ushort AValue;			// Hls.PmtPID; Subtitles.Teletext.PID; Subtitles.TeletextEx.Page; Cat.EMM
	public ushort BValue;			// Cat.CaType; TeletextExSubtitles.MagazineNumber
	public ushort m_IDorPidValue;	// Hls.ID; Cat.ECM; Audio/AudioDescription.Pid; Teletext/TeletextEx.Number
	public ushort HlsPmtPID {get => AValue; set => AValue = value;}
	public ushort TeletextSubtitlesPID {get => AValue; set => AValue = value;}	public ushort EMM {get => AValue; set => AValue = value;}
	public ushort SubtitlesExPage {get => AValue; set => AValue = value;}	public ushort CaType {get => BValue; set => BValue = value;}
	public ushort SubtitlesExMagazineNumber {get => BValue; set => BValue = value;}	public ushort HlsID {get => m_IDorPidValue; set => m_IDorPidValue = value;}
	public ushort TeletextPageNumber {get => m_IDorPidValue; set => m_IDorPidValue = value;}

	/// <summary>
	/// Subtitle streams with subtype 1 and both HLS types keep their PID in AValue; all other types
	/// keep it in m_IDorPidValue.
	/// </summary>
	public ushort PmtPid => m_StreamType == EStreamTypes.Subtitle && m_SubType == 1 ? TeletextSubtitlesPID : (m_StreamType == EStreamTypes.HlsAudio || m_StreamType == EStreamTypes.HlsSubtitles ? HlsPmtPID : m_IDorPidValue);

	public ushort ECM => m_IDorPidValue;

	public uint GetProviderID() => m_LanguageID.UIntValue;
	public int ID => m_IDorPidValue;
	/// <summary>
	/// Matches on type and m_IDorPidValue only; the language and the other slots are ignored.
	/// </summary>
	public bool IsSameID(ChannelLngStream p) {
		if (m_StreamType != p.m_StreamType)
			return false;
		return ID == p.ID;
	}

	// File storage
	internal ulong PackedValueForFile {
		get {
			// Bits 56-63 hold the type, 48-55 the subtype, 32-47 AValue, 16-31 BValue and 0-15 the
			// ID. The subtype passes through byte, so -1 packs as 0xFF and the setter's sbyte cast
			// restores -1.
			return ((ulong)m_StreamType << 56) | ((ulong)(byte)m_SubType << 48) | ((ulong)AValue << 32) | ((ulong)BValue << 16) | (uint)m_IDorPidValue;
		}
		set {
			m_StreamType = (EStreamTypes) (value >> 56);
			m_SubType = (sbyte) ((value >> 48) & 0xFF);
			AValue = (ushort) ((value >> 32) & 0xFFFF);
			BValue = (ushort) ((value >> 16) & 0xFFFF);
			m_IDorPidValue = (ushort) (value & 0xFFFF);
		}
	}

	/// <summary>
	/// Checks exact CaType values first, then the 0x4B00-0x4BFF range, then the high byte. An
	/// unmatched value such as 0x1234, with high byte 0x12, falls through to "0x1234".
	/// </summary>
	public string GetCaName() {
		switch (CaType) {
			case 0xFFFF: return "fake";

			case 0x2600:	// legacy
			case 0x2602: return "biss";

			case 0x2610: return "biss2";

			case 0x4AEE:	// legacy
			case 0x5581: return "bulcrypt";

			case 0x2710:	// legacy
			case 0x4AE0:	// legacy
			case 0x4AE1: return "dre";

			case 0x4AD2:	// legacy
			case 0x4AD3: return "streamguar";

			case 0x4A30: return "dvn";

			case 0x4A02:	// legacy
			default:
				if (0x4B00 <= CaType && CaType <= 0x4BFF)
					return "tongfang";
			break;
		}

		switch (CaType >> 8) {
			case 0x01: return "seca";
			case 0x05: return "viaccess";
			case 0x06: return "irdeto";
			case 0x08: return "conax";
			case 0x09: return "videoguard";
			case 0x0D: return "cryptoworks";
			case 0x0E: return "powervu";
			case 0x10: return "director";
			case 0x17: return "betacrypt";
			case 0x18: return "nagra";
			case 0x26: return "biss";

			default:
				return "0x" + CaType.ToString("X");
		}
	}
}
