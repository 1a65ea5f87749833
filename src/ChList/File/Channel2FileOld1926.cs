/*
 * Serializes one Channel into a fixed-layout binary record and reads it back. Write emits the
 * fields in a fixed order, padding the language-stream table to 40 slots and the URL to 1024
 * bytes. Read consumes them in the same order, so a change to one method must be mirrored in the
 * other. Read takes the leading ushort 1926 as the record length: it rejects shorter records and
 * seeks to the record start plus that length on both of its return paths. Both methods stage bytes
 * in the shared ChannelsFileTools.g_Tmp buffer.
 */
using System;
using System.IO;
using System.Text;
using BaseTypes;

namespace ChList.File
{
  public class Channel2FileOld1926
  {
    /// <summary>
    /// Bytes per stored language stream: 1 stream type, 1 subtype, 4 language ID, and 2 each for
    /// AValue, BValue and m_IDorPidValue. These match the offsets Read decodes: 0, 1, 2-5, 6-7, 8-9
    /// and 10-11.
    /// </summary>
    static int StorageLngItemSize = 12;
    public static bool Write(BinaryWriter bw, Channel ch)
    {
      // Read treats this value as the record length, counted from before this ushort, so it has to
      // equal the total bytes this method writes.
      bw.Write((ushort)1926);
      var d = ch.DVB;
      var m = ch.Mpeg;
      var n = ch.Network;
      // Missing blocks are replaced by empty ones so their default values are written and the
      // layout keeps its fixed size.
      if (d == null) d = new();
      if (m == null) m = new();
      if (n == null) n = new();
      bw.Write(d.m_TID);

      bw.Write(ch.m_ID.m_SID);
      bw.Write((int)ch.m_ImportTime);

      bw.Write(d.m_NID);

      bw.Write(n.m_rawArchiveRecordTime);

      bw.Write(d.m_Frequency);

      ChannelsFileTools.UnicodeMyStringWriter(bw, ch.m_Caption, 96);
      ChannelsFileTools.UnicodeMyStringWriter(bw, ch.m_FolderName, 32);
      ChannelsFileTools.UnicodeMyStringWriter(bw, d.m_NetworkName, 32);
      // with no Mpeg block the type lives in ChannelType: Read takes it back from the video PID
      bw.Write(ch.Mpeg == null && ch.ChannelType == EChannelType.Tv ? Tools.ItvFunctions.FAKE_VIDEO_PID : m.m_VideoPID);
      bw.Write(n.m_ItvCodePage);
      bw.Write(m.m_PCR_PID);
      bw.Write(m.m_PMT_PID);
      bw.Write(d.m_ECM_PID);
      bw.Write((byte)ch.m_Flags);

      int cLngItems = m.m_LngStreams == null ? 0 : m.m_LngStreams.Length;//max 40
      for (int i = 0; i < cLngItems; i++)
      {
        bw.Write((sbyte)m.m_LngStreams[i].m_StreamType);
        bw.Write((byte)m.m_LngStreams[i].m_SubType);
        bw.Write(m.m_LngStreams[i].m_LanguageID.UIntValue);
        bw.Write(m.m_LngStreams[i].AValue);
        bw.Write(m.m_LngStreams[i].BValue);
        bw.Write(m.m_LngStreams[i].m_IDorPidValue);
      }
      //40-lngcount
      bw.Write(ChannelsFileTools.g_Tmp, 0, (40 - cLngItems) * StorageLngItemSize);//40*12=480
      bw.Write((byte)cLngItems);
      bw.Write(m.m_rawCurrentAudio);
      bw.Write(m.m_rawCurrentSubtitle);
      // Padding byte; Read skips it.
      bw.Write((byte)0);

      bw.Write(d.m_SymbolRate);
      bw.Write(d.m_DvbModulationPack.Value);
      bw.Write(d.m_IsVertPol);
      bw.Write((sbyte)ch.m_3DFormat);
      bw.Write(ch.m_PlaybackTag);
      bw.Write(ch.m_EpgShiftRaw);
      bw.Write((ushort)(ch.SubStreams == null ? 0 : ch.SubStreams.m_SubChannelID));
      bw.Write((uint)ch.m_ChannelNumber);
      bw.Write(ch.OldFavorites1_9);
      bw.Write(ch.m_OriginalChannelNumberOrFilePositionInSeconds);
      bw.Write(ch.m_SkipCounter);
      bw.Write(ch.m_Zoom);
      bw.Write((byte)ch.m_LetterBox);
      bw.Write((byte)n.m_CatchupType);
      bw.Write((byte)m.m_VideoFormat);

      bw.Write(ch.m_ChCounter);

      bw.Write(ch.m_ID.m_DevID.All);
      bw.Write((byte)TunerTypes.ToOld(ch.m_TunerType));
      bw.Write((ulong)0);//reserverd8
      bw.Write((UInt16)ch.m_UserChangedFlags);
      bw.Write(d.m_S2Ext.Value);
      bw.Write(ch.m_IndexInSourceList);
      bw.Write(ch.m_Ratio.Value);

      // The URL field is a fixed 1024 bytes, zero-terminated; a zero first byte tells Read there
      // is no URL.
      if (string.IsNullOrEmpty(ch.m_Url))
      {
        ChannelsFileTools.g_Tmp[0] = 0;
        bw.Write(ChannelsFileTools.g_Tmp);
      }
      else
      {
        byte[] b = Encoding.UTF8.GetBytes(ch.m_Url);
        if (b.Length >= 1024)
        {
          // Longer URLs are cut to 1023 bytes plus a terminating zero.
          b[1024 - 1] = 0;
          bw.Write(b, 0, 1024);
        }
        else
        {
          // For a 3-byte URL, 1021 bytes follow and the first of them is zero, which ends the
          // string for Read.
          bw.Write(b);
          ChannelsFileTools.g_Tmp[0] = 0;
          bw.Write(ChannelsFileTools.g_Tmp, 0, 1024 - b.Length);
        }
      }
      bw.Write(ch.m_ID.m_TransponderID);
      bw.Write((ulong)0);//reserved
      return true;
    }

    public static Channel Read(BinaryReader br)
    {
      // The record start is combined with the length to reach the next record on both return
      // paths.
      long len0 = br.BaseStream.Position;
      var len = br.ReadUInt16();
      // A record too short to hold this layout is skipped and null is returned.
      if (len < 1926)
      {
        br.BaseStream.Position = len0 + len;
        return null;
      }
      var ch = new Channel();
      var TID = br.ReadUInt16();
      var d = new Channel0.DvbBlock() { m_TID = TID };
      var m = new Channel0.MpegBlock();

      ch.m_ID.m_SID = br.ReadUInt16();
      ch.m_ImportTime = br.ReadUInt32();

      d.m_NID = br.ReadUInt16();
      UInt16 rawTime = br.ReadUInt16();
      // The Network block is created only when one of its stored values is non-zero; the same
      // check is made for the code page and the catch-up type.
      if (rawTime != 0)
      {
        if (ch.Network == null) ch.Network = new();
        ch.Network.m_rawArchiveRecordTime = rawTime;
      }
      d.m_Frequency = br.ReadInt32();

      ch.m_Caption = ChannelsFileTools.UnicodeMyReaderToString(br, 96);
      ch.m_FolderName = ChannelsFileTools.UnicodeMyReaderToString(br, 32);
      d.m_NetworkName = ChannelsFileTools.UnicodeMyReaderToString(br, 32);

      m.m_VideoPID = br.ReadUInt16();
      rawTime = br.ReadUInt16();
      if (rawTime != 0)
      {
        if (ch.Network == null) ch.Network = new();
        ch.Network.m_ItvCodePage = rawTime;
      }
      m.m_PCR_PID = br.ReadUInt16();
      m.m_PMT_PID = br.ReadUInt16();
      d.m_ECM_PID = br.ReadUInt16();
      ch.m_Flags = (EChFlags)br.ReadByte();

      // The 480-byte language table comes before its count, so it is buffered whole and decoded
      // once the count is known.
      br.BaseStream.Read(ChannelsFileTools.g_Tmp, 0, 40 * StorageLngItemSize);//40*12=480

      int cLngItems = br.ReadByte();
      // The count is clamped to the 40 slots the table holds.
      if (cLngItems > 40) cLngItems = 40;
      if (cLngItems > 0)
      {
        m.m_LngStreams = new ChannelLngStream[cLngItems];
        int pos = 0;
        for (int i = 0; i < cLngItems; i++)
        {
          m.m_LngStreams[i].m_StreamType = (EStreamTypes)ChannelsFileTools.g_Tmp[pos];
          m.m_LngStreams[i].m_SubType = (sbyte)ChannelsFileTools.g_Tmp[pos + 1];
          // Decoded little-endian: bytes 2 to 5 of the slot give the language ID, lowest byte
          // first.
          m.m_LngStreams[i].m_LanguageID.UIntValue =
            (uint)ChannelsFileTools.g_Tmp[pos + 5] << 24 |
            (uint)ChannelsFileTools.g_Tmp[pos + 4] << 16 |
            (uint)ChannelsFileTools.g_Tmp[pos + 3] << 8 |
            (uint)ChannelsFileTools.g_Tmp[pos + 2];
          m.m_LngStreams[i].AValue = (UInt16)(ChannelsFileTools.g_Tmp[pos + 7] << 8 | ChannelsFileTools.g_Tmp[pos + 6]);
          m.m_LngStreams[i].BValue = (UInt16)(ChannelsFileTools.g_Tmp[pos + 9] << 8 | ChannelsFileTools.g_Tmp[pos + 8]);
          m.m_LngStreams[i].m_IDorPidValue = (UInt16)(ChannelsFileTools.g_Tmp[pos + 11] << 8 | ChannelsFileTools.g_Tmp[pos + 10]);
          pos += StorageLngItemSize;
        }
      }
      else m.m_LngStreams = null;
      m.m_rawCurrentAudio = br.ReadSByte();
      m.m_rawCurrentSubtitle = br.ReadSByte();
      br.ReadByte();
      // A PMT PID above zero keeps the Mpeg block. Otherwise only a channel type is derived from
      // whether the video PID is present, which matches how Write stores a TV type without an Mpeg
      // block.
      if (m.m_PMT_PID > 0) ch.Mpeg = m;
      else
        ch.ChannelType = Channel.IsPidPresent(m.m_VideoPID) ? EChannelType.TV_data : EChannelType.RadioOrData;
      d.m_SymbolRate = br.ReadInt32();
      d.m_DvbModulationPack.Value = br.ReadUInt32();
      d.m_IsVertPol = br.ReadBoolean();

      ch.m_3DFormat = (E3DFormat)br.ReadByte();
      ch.m_PlaybackTag = br.ReadByte();
      ch.m_EpgShiftRaw = br.ReadSByte();
      UInt16 subCh = br.ReadUInt16();
      if (subCh != 0)
      {
        if (ch.SubStreams == null) ch.SubStreams = new();
        ch.SubStreams.m_SubChannelID = subCh;
      }
      ch.m_ChannelNumber = br.ReadInt32();
      // OldFavorites0 has no field of its own; it comes from the Unused_Favorite0 bit of the flags
      // byte read earlier.
      ch.OldFavorites0 = (byte)((ch.m_Flags & EChFlags.Unused_Favorite0) == EChFlags.Unused_Favorite0 ? 1 : 0);
      ch.OldFavorites1_9 = br.ReadByte();
      ch.m_OriginalChannelNumberOrFilePositionInSeconds = br.ReadUInt16();
      ch.m_SkipCounter = br.ReadUInt16();
      ch.m_Zoom = br.ReadUInt16();
      ch.m_LetterBox = (ELetterBox)br.ReadByte();
      byte catchupType = br.ReadByte();
      if (catchupType != 0)
      {
        if (ch.Network == null) ch.Network = new();
        ch.Network.m_CatchupType = (ECatchupType)catchupType;
      }
      m.m_VideoFormat = (EVideoFormatType)br.ReadByte();
      ch.m_ChCounter = br.ReadUInt16();

      ch.m_ID.m_DevID.All = br.ReadUInt32();
      ch.m_TunerType = TunerTypes.FromOld((EOldTunerTypes)br.ReadByte());
      // Reserved 8 bytes, discarded.
      br.ReadUInt64();
      ch.m_UserChangedFlags = (EUserChangedFlags)br.ReadUInt16();
      d.m_S2Ext.Value = br.ReadUInt32();

      ch.m_IndexInSourceList = br.ReadUInt16();
      ch.m_RatioRaw = br.ReadUInt16();

      br.BaseStream.Read(ChannelsFileTools.g_Tmp, 0, 1024);
      // The URL runs to the first zero byte, or covers all 1024 bytes when there is none.
      if (ChannelsFileTools.g_Tmp[0] != 0)
      {
        int url_len = Array.IndexOf(ChannelsFileTools.g_Tmp, (byte)0);
        if (url_len < 0) url_len = 1024;
        ch.m_Url = Encoding.UTF8.GetString(ChannelsFileTools.g_Tmp, 0, url_len);
      }
      else
        ch.m_Url = string.Empty;

      ch.m_ID.m_TransponderID = br.ReadUInt64();

      // The DVB block is attached only when m_TID is non-zero or a network name is present.
      if (d.m_TID != 0 || !string.IsNullOrEmpty(d.m_NetworkName))
        ch.DVB = d;
      // Skips any trailing bytes of a record longer than this layout.
      br.BaseStream.Position = len0 + len;
      return ch;
    }
  }
}
