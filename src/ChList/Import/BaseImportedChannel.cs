using System;
using System.Collections.Generic;
using BaseTypes;

namespace ChList.Import
{
	/// <summary>A channel as a playlist or provider API delivers it, before it becomes an engine channel.</summary>
	public class BaseImportedChannel
	{
		public static readonly TimeSpan DEFAULT_ARCHIVE_SIZE = TimeSpan.FromDays(3);

		/// <summary>What the conversion needs besides the item: the provider's device and the guide alias file.</summary>
		public class ConvertParams
		{
			public DeviceIDWT m_DevID;
			public EpgAliasFileID m_EpgFileID;
		}

		public string Name = "";
		public string Url = "";
		public string IconUrl;
		public string Language;
		public string TvgID;
		/// <summary>The source's category of the channel (its folder when it has no group).</summary>
		public string Сategory;
		public OttID ID = OttID.Empty();
		public BaseImportedGroup Group;
		public bool IsHD, IsTV = true, IsAdult;
		public int Bitrate;
		public int ChannelNumber;
		public TimeSpan ArchiveRecordTime = TimeSpan.Zero;
		public ECatchupType CatchupType = ECatchupType.None;
		/// <summary>The archive URL (or the part appended to the live URL) with its time fields, as the playlist gives it.</summary>
		public string CatchupSource;

		public virtual Channel GetAsEngineChannel(int index, ChannelID chID, ConvertParams p)
		{
			Channel ch = new Channel(chID);
			ch.m_Caption = Name;
			ch.m_Url = Url;
			ch.m_TunerType = p.m_DevID.m_TunerType;
			ch.m_FolderName = !string.IsNullOrEmpty(Group?.Name) ? Group.Name : Сategory ?? "";
			ch.m_IndexInSourceList = (ushort)index;
			if (!string.IsNullOrEmpty(IconUrl)) ch.m__LogoUrl = IconUrl;
			if (ChannelNumber > 0)
			{
				ch.m_ChannelNumber = ChannelNumber;
				ch.m_OriginalChannelNumberOrFilePositionInSeconds = (ushort)ChannelNumber;
			}
			if (ArchiveRecordTime > TimeSpan.Zero) ch.ArchiveRecordTime = ArchiveRecordTime;
			if (CatchupType != ECatchupType.None)
			{
				ch.Network ??= new Channel.NetworkChannelBlock();
				ch.Network.m_CatchupType = CatchupType;
				ch.Network.m_CatchupSource = CatchupSource ?? "";
			}
			if (IsAdult) ch.SetFlag(EChFlags.AdultChannel, true);
			if (p.m_EpgFileID.ID != null)
				ch.m_EpgAlias = new EpgAlias(p.m_EpgFileID, Name, TvgID ?? "");
			Tools.ItvFunctions.SetChannelFakeAudioVideoPids(ch, IsTV);
			return ch;
		}

		/// <summary>Engine channels of the items: the ID comes from the item's own ID, else from its name and group.</summary>
		public static List<Channel> Convert(List<BaseImportedChannel> list, ConvertParams p)
		{
			List<Channel> res = new();
			HashSet<ulong> used = new();
			for (int i = 0; i < list.Count; i++)
			{
				var it = list[i];
				ChannelID id;
				if (!it.ID.IsEmpty)
					id = new ChannelID(it.ID, p.m_DevID.m_ID);
				else
				{
					id = new ChannelID();
					id.SetIptvID(it.Name, it.Group?.Name, Channel.EMPTY_SID_VALUE);
					// the same name twice in one group: the URL tells them apart (as the enhancer's UpdateOnlyUniqChannelID does)
					if (!used.Add(id.m_TransponderID))
						id.SetDvbOverIPID(it.Url, Channel.EMPTY_SID_VALUE);
					id.m_DevID = p.m_DevID.m_ID;
				}
				res.Add(it.GetAsEngineChannel(i, id, p));
			}
			return res;
		}

		/// <summary>Puts the items into the channel base as the provider's whole channel list.</summary>
		public static void ImportChannels(List<BaseImportedChannel> list, Providers.Provider provider, string caption, EpgAliasFileID epgFileID, string url)
		{
			ConvertParams p = new() { m_EpgFileID = epgFileID };
			p.m_DevID.m_ID = provider.GetDeviceID();
			p.m_DevID.m_TunerType = provider.GetShortProviderID().m_TunerType;
			List<Channel> channels = Convert(list, p);
			ChannelList._m.ImportChannelsFromOneProvider(new ImportChannelsParams(provider, channels, EUpdateChannelsMode.UpdateWithoutDialog, true), true);
		}
	}
}
