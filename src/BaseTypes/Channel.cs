/*
 * Holds a channel's stored description: identity, numbering, one packed flags word, and optional
 * MPEG stream and DVB transponder blocks. Rescans and imports go through
 * UpdateParametersFromScannedOrImporterChannel, which merges new data while keeping values the
 * user edited, and then through each block's own Update method. IsNeedUpdateAfterPmtUpdate
 * compares blocks to decide whether a refreshed PMT changed anything. ToNormalChannel builds a
 * Channel through the static Clone helpers, which reuse or allocate the target blocks.
 * ImportTimeTools converts between DateTime and uint counts of seconds or days from
 * g_ImportTime2000.
 */
namespace BaseTypes;
using System;

public struct ImportTimeTools {
	/// <summary>
	/// Truncates to whole seconds after g_ImportTime2000; a time one day and 30 seconds after it
	/// gives 86430. The subtraction ignores DateTime.Kind, so the caller must pass a UTC value.
	/// </summary>
	public static uint DateTime2ImportTime (DateTime utcTime) {
		TimeSpan delta = utcTime - g_ImportTime2000;
		return (uint) delta.TotalSeconds;
	}

	public static DateTime ImportTime2DateTime (uint v) {
		return g_ImportTime2000 + TimeSpan.FromSeconds (v);
	}
	/// <summary>
	/// Uses the same epoch as the seconds form, but v counts whole days, so 1 gives one day after
	/// g_ImportTime2000.
	/// </summary>
	public static DateTime ImportTimeDays2DateTime (uint v) {
		return g_ImportTime2000 + TimeSpan.FromDays (v);
	}

	public static DateTime g_ImportTime2000 = new DateTime (2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);
}

public class AdditionLink {
	public ushort m_ID;
	public string m_Url;
	public string m_FormatPack;
	public string m_Caption;
}

public class ChannelDescription {
	public string m_Description;
	public string m_WebSite;	// AdditionLink.m_Caption0|m_Url0\nm_Caption1|continue
	public string m_FormatPack;
	public ulong m_CW;

	public ChannelDescription () {
		m_Description = string.Empty;
		m_WebSite = string.Empty;
		m_FormatPack = string.Empty;
		m_CW = 0;
	}
	public ChannelDescription (ChannelDescription s) {
		m_Description = s.m_Description;
		m_WebSite = s.m_WebSite;
		m_FormatPack = s.m_FormatPack;
		m_CW = s.m_CW;
	}
}

public class Channel0: IDisposable {
	public ChannelID m_ID;
	public ETunerType m_TunerType;
	public int m_ChannelNumber;
	public string m_Caption = string.Empty;
	public string m_FolderName = string.Empty;
	public ushort m_OriginalChannelNumberOrFilePositionInSeconds;
	public MpegBlock Mpeg;
	public DvbBlock DVB;
	public byte m_PlaybackTag;
	/// <summary>
	/// Packs three values: bits 0-7 hold m_Flags, bits 8-20 hold m_UserChangedFlags and bits 21-22
	/// hold an explicit ChannelType. ToNormalChannel copies all three at once.
	/// </summary>
	internal uint m_FlagsRaw;
	/// <summary>
	/// For LocalFiles tuners these accessors report 0 instead of the stored fields.
	/// </summary>
	public int StrictChannelNumber => m_TunerType != ETunerType.LocalFiles ? m_ChannelNumber : 0;
	public bool IsOriginalNumberPossible => m_TunerType != ETunerType.LocalFiles;
	public ushort StrictOriginalChannelNumber => !IsOriginalNumberPossible ? (ushort)0 : m_OriginalChannelNumberOrFilePositionInSeconds;
	public EChFlags m_Flags { get {
			return unchecked ((EChFlags)(m_FlagsRaw & 0xFF));
		}
		set {
			// Replaces only the low byte, leaving the user-changed bits and the type bits intact.
			m_FlagsRaw = (m_FlagsRaw & ~0xFFu) | (uint)value;
		}
	}
	public EUserChangedFlags m_UserChangedFlags { get {
			return (EUserChangedFlags)((m_FlagsRaw >> 8) & 0x1FFF);
		}
		set {
			// Shifts the 13-bit value into bits 8-20; for example, the value 0x3 sets bits 8 and
			// 9.
			m_FlagsRaw = (m_FlagsRaw & ~0x1FFF_00u) | ((uint)value << 8);
		}
	}
	public EChannelType ChannelType { get {
			// A nonzero value in these two bits is a stored override. Zero means the type is
			// derived from the MPEG streams, or is Tv when there is no MPEG block.
			byte rawUser = (byte) ((m_FlagsRaw >> 21) & 0b11u);
			if (rawUser != 0)
				return (EChannelType)rawUser;
			if (Mpeg != null)
				return Mpeg.GetChannelType (m_TunerType);
			return EChannelType.Tv;
		}
		set {
			// Writing 0 clears the override, so the getter derives the type again.
			m_FlagsRaw = (m_FlagsRaw & ~(0b11u << 21)) | ((uint)value << 21);
		}
	}

	public class MpegBlock {
		public ushort m_VideoPID;
		public EVideoFormatType m_VideoFormat;
		public ushort m_PCR_PID;
		public ushort m_PMT_PID;
		public sbyte m_rawCurrentAudio;
		public sbyte m_rawCurrentSubtitle;
		public ChannelLngStream[] m_LngStreams;

		/// <summary>
		/// Takes the PIDs from a scan. With no scanned streams, an import keeps the existing
		/// streams and audio choice, while a rescan drops them. Otherwise the user's audio index is
		/// kept only when both lists have a stream of the same type and ID at that position. The
		/// subtitle index changes only when the scan has a valid subtitle choice.
		/// </summary>
		public void UpdateParametersFromScannedChannel (MpegBlock channel, bool isImport) {
			m_VideoPID = channel.m_VideoPID;
			m_VideoFormat = channel.m_VideoFormat;
			m_PCR_PID = channel.m_PCR_PID;
			m_PMT_PID = channel.m_PMT_PID;
			if (channel.m_LngStreams == null) {
				if (!isImport) {
					m_LngStreams = null;
					m_rawCurrentAudio = 0;
				}
			}
			else {
				if (m_LngStreams == null || m_rawCurrentAudio >= channel.m_LngStreams.Length || m_rawCurrentAudio < 0 || m_rawCurrentAudio >= m_LngStreams.Length
					|| !m_LngStreams[m_rawCurrentAudio].IsSameID (channel.m_LngStreams[m_rawCurrentAudio]))
					m_rawCurrentAudio = channel.m_rawCurrentAudio;
				sbyte subtitleIndex = channel.GetSubtitlesIndexOrMinus ();
				if (subtitleIndex >= 0)
					m_rawCurrentSubtitle = subtitleIndex;
				// Uses a new array, so later writes to the scanned channel's array do not reach
				// this block.
				m_LngStreams = new ChannelLngStream[channel.m_LngStreams.Length];
				Array.Copy (channel.m_LngStreams, m_LngStreams, channel.m_LngStreams.Length);
			}
		}

		/// <summary>
		/// Copies every field of sr into result.Mpeg, reusing the existing block or creating one.
		/// The stream array is duplicated, not shared. A null sr removes the block.
		/// </summary>
		public static void Clone (Channel result, MpegBlock sr) {
			if (sr == null) {
				result.Mpeg = null;
				return;
			}
			result.Mpeg ??= new MpegBlock ();
			MpegBlock dest = result.Mpeg;
			dest.m_VideoPID = sr.m_VideoPID;
			dest.m_VideoFormat = sr.m_VideoFormat;
			dest.m_PCR_PID = sr.m_PCR_PID;
			dest.m_PMT_PID = sr.m_PMT_PID;
			if (sr.m_LngStreams == null)
				dest.m_LngStreams = null;
			else {
				dest.m_LngStreams = new ChannelLngStream[sr.m_LngStreams.Length];
				Array.Copy (sr.m_LngStreams, dest.m_LngStreams, sr.m_LngStreams.Length);
			}
			dest.m_rawCurrentSubtitle = sr.m_rawCurrentSubtitle;
			dest.m_rawCurrentAudio = sr.m_rawCurrentAudio;
		}

		/// <summary>
		/// Returns true at the first difference in PIDs, format, selected indexes or streams.
		/// Streams are compared position by position on type, subtype, the three value slots and
		/// language, so a reordered but otherwise equal list still counts as changed.
		/// </summary>
		public bool IsNeedUpdateAfterPmtUpdate (MpegBlock newCh) {
			if (m_VideoPID != newCh.m_VideoPID)
				return true;
			if (m_VideoFormat != newCh.m_VideoFormat)
				return true;
			if (m_PCR_PID != newCh.m_PCR_PID)
				return true;
			if (m_PMT_PID != newCh.m_PMT_PID)
				return true;
			if (m_rawCurrentSubtitle != newCh.m_rawCurrentSubtitle)
				return true;
			if (m_rawCurrentAudio != newCh.m_rawCurrentAudio)
				return true;
			if ((m_LngStreams != null) != (newCh.m_LngStreams != null))
				return true;
			if (m_LngStreams != null) {
				int count = m_LngStreams.Length;
				// The presence check above guarantees that newCh.m_LngStreams is non-null here.
				if (m_LngStreams.Length != newCh.m_LngStreams.Length)
					return true;
				for (int i = 0; i < count; i++) {
					ChannelLngStream oldStream = m_LngStreams[i];
					ChannelLngStream newStream = newCh.m_LngStreams[i];
					if (oldStream.m_StreamType != newStream.m_StreamType || oldStream.m_SubType != newStream.m_SubType)
						return true;
					if (oldStream.m_IDorPidValue != newStream.m_IDorPidValue)
						return true;
					if (oldStream.AValue != newStream.AValue || oldStream.BValue != newStream.BValue)
						return true;
					if (oldStream.m_LanguageID.UIntValue != newStream.m_LanguageID.UIntValue)
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Unlike Clone, this shares the source array reference, so later element writes through
		/// either channel are seen by both. A missing source block or stream list resets both
		/// indexes to 0.
		/// </summary>
		public void CopyLngStreamsAndCurrentIndexs (Channel channel) {
			if (channel.Mpeg == null || channel.Mpeg.m_LngStreams == null) {
				m_LngStreams = null;
				m_rawCurrentAudio = 0;
				m_rawCurrentSubtitle = 0;
				return;
			}
			m_LngStreams = channel.Mpeg.m_LngStreams;
			m_rawCurrentSubtitle = channel.Mpeg.m_rawCurrentSubtitle;
			m_rawCurrentAudio = channel.Mpeg.m_rawCurrentAudio;
		}

		/// <summary>
		/// Returns the stored index if it points at an Audio or HlsAudio stream, otherwise the
		/// first such stream, otherwise -1. The stored value is not updated. Example: a stored 5
		/// with streams [Subtitle, Audio, Audio] is out of range, so the scan returns 1.
		/// </summary>
		public sbyte slowGetAudioIndex () {
			if (m_LngStreams == null)
				return -1;
			sbyte index = m_rawCurrentAudio;
			if (index < 0 || index >= m_LngStreams.Length || (m_LngStreams[index].m_StreamType != EStreamTypes.Audio && m_LngStreams[index].m_StreamType != EStreamTypes.HlsAudio)) {
				index = 0;
				while (index < m_LngStreams.Length && m_LngStreams[index].m_StreamType != EStreamTypes.Audio && m_LngStreams[index].m_StreamType != EStreamTypes.HlsAudio)
					index++;
			}
			if (index >= m_LngStreams.Length)
				return -1;
			return index;
		}

		public void SetAudioIndex (sbyte index) {
			m_rawCurrentAudio = index;
		}

		/// <summary>
		/// Applies the same fallback rule as slowGetAudioIndex, for Subtitle and HlsSubtitles
		/// streams.
		/// </summary>
		public sbyte slowGetSubtitlesIndex () {
			if (m_LngStreams == null)
				return -1;
			sbyte index = m_rawCurrentSubtitle;
			if (index < 0 || index >= m_LngStreams.Length || (m_LngStreams[index].m_StreamType != EStreamTypes.Subtitle && m_LngStreams[index].m_StreamType != EStreamTypes.HlsSubtitles)) {
				index = 0;
				while (index < m_LngStreams.Length && m_LngStreams[index].m_StreamType != EStreamTypes.Subtitle && m_LngStreams[index].m_StreamType != EStreamTypes.HlsSubtitles)
					index++;
			}
			if (index >= m_LngStreams.Length)
				return -1;
			return index;
		}

		/// <summary>
		/// Has no fallback scan: an invalid or non-subtitle stored index gives -1.
		/// UpdateParametersFromScannedChannel treats -1 as no subtitle choice to copy.
		/// </summary>
		public sbyte GetSubtitlesIndexOrMinus () {
			if (m_LngStreams == null)
				return -1;
			sbyte index = m_rawCurrentSubtitle;
			if (index < 0 || index >= m_LngStreams.Length || (m_LngStreams[index].m_StreamType != EStreamTypes.Subtitle && m_LngStreams[index].m_StreamType != EStreamTypes.HlsSubtitles))
				return -1;
			return index;
		}

		/// <summary>
		/// Returns the PID of the first Teletext stream, read through PmtPid, or 0 when there is no
		/// such stream or no stream list.
		/// </summary>
		public int GetTeletextPid () {
			if (m_LngStreams == null)
				return 0;
			for (sbyte i = 0; i < m_LngStreams.Length; i++) {
				if (m_LngStreams[i].m_StreamType == EStreamTypes.Teletext)
					return m_LngStreams[i].PmtPid;
			}
			return 0;
		}

		/// <summary>
		/// A present video PID means Tv. Otherwise any plain Audio stream means Radio; HlsAudio is
		/// not checked here. OnlineTV and IPTV tuners also default to Radio, and anything else is
		/// Other.
		/// </summary>
		public EChannelType GetChannelType (ETunerType tunerType) {
			if (Channel.IsPidPresent (m_VideoPID))
				return EChannelType.Tv;
			if (m_LngStreams != null) {
				for (int i = 0; i < m_LngStreams.Length; i++) {
					if (m_LngStreams[i].m_StreamType == EStreamTypes.Audio)
						return EChannelType.Radio;
				}
			}
			if (tunerType == ETunerType.OnlineTV || tunerType == ETunerType.IPTV)
				return EChannelType.Radio;
			return EChannelType.Other;
		}
	}

	public class DvbBlock {
		public string m_NetworkName = string.Empty;
		public ushort m_ECM_PID;
		public ushort m_NID;
		public ushort m_TID;
		public int m_SymbolRate;	// Hz
		public int m_Frequency;		// KHz
		public bool m_IsVertPol;
		public DvbModulationPack m_DvbModulationPack;	// TunerType == Sat
		public S2ExtParams m_S2Ext;		// TunerType == Sat, m_DvbModulationPack == S2; Phisical layer extentions

		/// <summary>
		/// Copies the transponder parameters from a scan, but keeps the current network name when
		/// the scanned one is null or empty.
		/// </summary>
		public void UpdateParametersFromScannedChannel (DvbBlock channel) {
			if (!string.IsNullOrEmpty (channel.m_NetworkName))
				m_NetworkName = channel.m_NetworkName;
			m_ECM_PID = channel.m_ECM_PID;
			m_Frequency = channel.m_Frequency;
			m_NID = channel.m_NID;
			m_TID = channel.m_TID;
			m_SymbolRate = channel.m_SymbolRate;
			m_DvbModulationPack = channel.m_DvbModulationPack;
			m_S2Ext = channel.m_S2Ext;
			m_IsVertPol = channel.m_IsVertPol;
		}

		/// <summary>
		/// Follows the same reuse-or-create pattern as MpegBlock.Clone; the modulation pack is
		/// copied through its Value member.
		/// </summary>
		public static void Clone (Channel result, DvbBlock sr) {
			if (sr == null) {
				result.DVB = null;
				return;
			}
			result.DVB ??= new DvbBlock ();
			DvbBlock dest = result.DVB;
			dest.m_NetworkName = sr.m_NetworkName;
			dest.m_ECM_PID = sr.m_ECM_PID;
			dest.m_NID = sr.m_NID;
			dest.m_TID = sr.m_TID;
			dest.m_Frequency = sr.m_Frequency;
			dest.m_SymbolRate = sr.m_SymbolRate;
			dest.m_DvbModulationPack.Value = sr.m_DvbModulationPack.Value;
			dest.m_IsVertPol = sr.m_IsVertPol;
			dest.m_S2Ext = sr.m_S2Ext;
		}

		/// <summary>
		/// Compares only the network name, ECM PID, NID and TID. Changes in frequency, symbol rate,
		/// polarisation or modulation do not count.
		/// </summary>
		public bool IsNeedUpdateAfterPmtUpdate (DvbBlock newCh) {
			if (m_NetworkName != newCh.m_NetworkName)
				return true;
			if (m_ECM_PID != newCh.m_ECM_PID)
				return true;
			if (m_NID != newCh.m_NID)
				return true;
			if (m_TID != newCh.m_TID)
				return true;
			return false;
		}
	}

	// Interface
	public EImageIndex GetImageIndex() {
		// Maps ChannelType and the Scrambled flag to one of six icons. A stored type outside Tv,
		// Radio and Other gives Node.
		bool scrambled = IsFlag (EChFlags.Scrambled);
		switch (ChannelType) {
			case EChannelType.Tv: return !scrambled ? EImageIndex.VideoFree : EImageIndex.VideoScrambled;
			case EChannelType.Radio: return !scrambled ? EImageIndex.RadioFree : EImageIndex.RadioScrambled;
			case EChannelType.Other: return !scrambled ? EImageIndex.OtherFree : EImageIndex.OtherScrambled;
			default:
				return EImageIndex.Node;
		}
	}

	public bool IsFlag (EChFlags flag) {
		return (m_Flags & flag) != 0;
	}
	public void SetFlag (EChFlags flag, bool v) {
		// Clears the flag bits first, then sets them when v is true; all other flags are
		// unchanged.
		m_Flags = (m_Flags & ~flag) | (v ? flag : 0);
	}

	/// <summary>
	/// Drops the references to the strings, the DVB block and the stream list. The Mpeg block
	/// itself stays, so its PIDs remain readable.
	/// </summary>
	public void Dispose () {
		m_Caption = null;
		DVB = null;
		if (Mpeg != null)
			Mpeg.m_LngStreams = null;
		m_FolderName = null;
	}

	/// <summary>
	/// Builds a Channel with the same values. Because ret starts without blocks, both Clone calls
	/// allocate new ones. Copying m_FlagsRaw carries the flags, the user-changed marks and the type
	/// override together.
	/// </summary>
	public Channel ToNormalChannel () {
		Channel ret = new () {
			m_ID = m_ID,
			m_TunerType = m_TunerType,
			m_Caption = m_Caption,
			m_FolderName = m_FolderName
		};
		MpegBlock.Clone (ret, Mpeg);
		DvbBlock.Clone (ret, DVB);
		ret.m_ChannelNumber = m_ChannelNumber;
		ret.m_OriginalChannelNumberOrFilePositionInSeconds = m_OriginalChannelNumberOrFilePositionInSeconds;
		ret.m_PlaybackTag = m_PlaybackTag;
		ret.m_FlagsRaw = m_FlagsRaw;
		return ret;
	}

	public void UpdateParametersFromScannedOrImporterChannel (Channel0 channel, bool isImport, ELogoSourceOfProvider logoSourceOfProvider) {
		m_ID = channel.m_ID;
		m_TunerType = channel.m_TunerType;

		// Manual flags stay as they are, and every other flag comes from the source. The exception
		// is Selected, which is never taken from the source and survives only if ManualFlagsMask
		// contains it.
		m_Flags = (m_Flags & EChFlags.ManualFlagsMask) | (channel.m_Flags & ~(EChFlags.ManualFlagsMask | EChFlags.Selected));
		if ((m_UserChangedFlags & EUserChangedFlags.Caption) == 0)
			m_Caption = channel.m_Caption;
		// The number follows the scan only while it still equals the old original number. Example:
		// number 5 with original 5 and a scan of 7/7 makes both 7. Number 12 with original 5 keeps
		// 12, and the original becomes 7. This step is skipped for LocalFiles tuners and for
		// user-edited numbers.
		if (IsOriginalNumberPossible && (m_UserChangedFlags & EUserChangedFlags.Number) == 0) {
			if (m_ChannelNumber == m_OriginalChannelNumberOrFilePositionInSeconds)
				m_ChannelNumber = channel.m_ChannelNumber;
			m_OriginalChannelNumberOrFilePositionInSeconds = channel.m_OriginalChannelNumberOrFilePositionInSeconds;
		}
		// An empty source folder name leaves the current one in place.
		if (!string.IsNullOrEmpty (channel.m_FolderName))
			m_FolderName = channel.m_FolderName;

		// Blocks are created on demand before the scanned values are merged into them.
		if (channel.Mpeg != null) {
			Mpeg ??= new MpegBlock ();
			Mpeg.UpdateParametersFromScannedChannel (channel.Mpeg, isImport);
		}
		else
			channel.Mpeg = null;
		if (channel.DVB != null) {
			DVB ??= new DvbBlock ();
			DVB.UpdateParametersFromScannedChannel (channel.DVB);
		}
		else
			channel.DVB = null;
	}
}
