using System;
using System.Collections.Generic;
using BaseTypes;
using ChList.Import;
using Providers.YouTube;

namespace Providers
{
	/// <summary>
	/// YouTube: the videos of a channel or playlist the user links (its public feed) as a channel
	/// list; videos play from their watch links.
	/// </summary>
	public class YouTubeProvider : BaseNetProvider
	{
		public string SearchLineOrURLorID = "";

		public YouTubeProvider(DeviceIDWT dev, ProviderType pt)
			: base(dev, pt)
		{
		}

		public override AvailableFunctions GetAvailableFunctions()
		{
			return AvailableFunctions.VOD | AvailableFunctions.SavePlaylist;
		}

		public override bool IsRequestSetup()
		{
			return string.IsNullOrEmpty(SearchLineOrURLorID);
		}

		/// <summary>
		/// Takes a channel or playlist link and reads its videos in the background; false when the
		/// link is neither.
		/// </summary>
		public bool ProvTryYoutubeList(string url, Action afterUpdate)
		{
			if (YoutubeManager.GetFeedUrl(url) == null)
				return false;
			SearchLineOrURLorID = url;
			TvSourcesManager._m.SaveTree(null, null);
			Reload(afterUpdate);
			return true;
		}

		/// <summary>
		/// Text that is no link: taken as a channel ID when it is one; the list is read again.
		/// </summary>
		public void UpdateToSearchParams(string text, Action afterUpdate)
		{
			SearchLineOrURLorID = (text ?? "").Trim();
			TvSourcesManager._m.SaveTree(null, null);
			Reload(afterUpdate);
		}

		private void Reload(Action afterUpdate)
		{
			string link = SearchLineOrURLorID;
			System.Threading.Tasks.Task.Run(() =>
			{
				List<YoutubeVideo> videos = YoutubeManager.ReadVideos(link);
				if (videos != null && videos.Count > 0)
				{
					var list = new List<BaseImportedChannel>();
					foreach (YoutubeVideo v in videos)
					{
						list.Add(new BaseImportedChannel()
						{
							ID = new OttID(EOttIdType.Film, v.ID.Value),
							Name = v.Title,
							Url = v.ID.WatchUrl,
							IconUrl = v.ThumbnailUrl,
							Group = new BaseImportedGroup(v.Author)
						});
					}
					TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
					{
						BaseImportedChannel.ImportChannels(list, this, GetCaption(), new EpgAliasFileID("youtube"), link);
						afterUpdate?.Invoke();
					});
				}
				else if (afterUpdate != null)
				{
					TALSALIA.PlatformDepended.Sync.UIRunAsync(afterUpdate);
				}
			});
		}

		public override bool ScanOrUpdate(ProvidersEngine.MyDialogOwner parent, List<ExchangeHub.Task> tasks, bool forscan)
		{
			if (string.IsNullOrEmpty(SearchLineOrURLorID))
				return false;
			Reload(null);
			return true;
		}

		/// <summary>
		/// Opens the list of the channel that posted this video (its author group); false when
		/// the channel is not known.
		/// </summary>
		public bool OpenYoutubeChannel(Channel ch)
		{
			if (ch == null || string.IsNullOrEmpty(ch.m_Url))
				return false;
			string feed = YoutubeManager.GetFeedUrl(ch.m_Url);
			if (feed == null)
				return false;
			return ProvTryYoutubeList(ch.m_Url, null);
		}

		internal override void Save(ProvidersConfigFile ini, string key)
		{
			base.Save(ini, key);
			ini.WriteString(key, "YoutubeList", SearchLineOrURLorID);
		}

		internal override void Load(ProvidersConfigFile ini, string key)
		{
			base.Load(ini, key);
			SearchLineOrURLorID = ini.ReadString(key, "YoutubeList", SearchLineOrURLorID);
		}
	}

	public class YouTubeProviderType : BaseNetProviderType
	{
		public YouTubeProviderType(DeviceIDWT devID)
			: base(devID)
		{
			m_SingleProvider = new YouTubeProvider(devID, this);
		}
	}
}
