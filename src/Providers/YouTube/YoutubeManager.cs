using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Xml;

namespace Providers.YouTube
{
	/// <summary>
	/// Reads YouTube's public video feeds (feeds/videos.xml of a channel or a playlist) and finds
	/// the feed of a channel or playlist link; videos play from their watch links (the player's
	/// YouTube support opens them).
	/// </summary>
	public static class YoutubeManager
	{
		// The feed is read through the proxy of the network options as it is then.
		private static string GetFeed(string feed) { using (var http = new HttpClient(new HttpClientHandler() { Proxy = NoPCLImp.ProxySettings.Get() }) { Timeout = TimeSpan.FromSeconds(30) }) return http.GetStringAsync(feed).GetAwaiter().GetResult(); }
		public static string g_FeedsUrl = "https://www.youtube.com/feeds/videos.xml";

		public static bool IsYoutubeSupported()
		{
			return TALSALIA.Customization.GlobalCPC.IsLibVlcPossible;
		}

		/// <summary>
		/// The feed URL of a channel (/channel/UC...) or playlist (list=...) link; null otherwise.
		/// </summary>
		public static string GetFeedUrl(string link)
		{
			if (string.IsNullOrEmpty(link))
				return null;
			int i = link.IndexOf("list=", StringComparison.OrdinalIgnoreCase);
			if (i >= 0)
			{
				string id = link.Substring(i + 5).Split('&', '#')[0];
				return id.Length > 0 ? g_FeedsUrl + "?playlist_id=" + Uri.EscapeDataString(id) : null;
			}
			i = link.IndexOf("/channel/", StringComparison.OrdinalIgnoreCase);
			if (i >= 0)
			{
				string id = link.Substring(i + 9).Split('/', '?', '#')[0];
				return id.Length > 0 ? g_FeedsUrl + "?channel_id=" + Uri.EscapeDataString(id) : null;
			}
			if (link.StartsWith("UC", StringComparison.Ordinal) && link.Length == 24)
				return g_FeedsUrl + "?channel_id=" + link;
			return null;
		}

		public static List<YoutubeVideo> ParseFeed(string xml)
		{
			var list = new List<YoutubeVideo>();
			YoutubeVideo cur = null;
			using (var sr = new StringReader(xml ?? ""))
			using (XmlReader r = XmlReader.Create(sr, new XmlReaderSettings() { DtdProcessing = DtdProcessing.Ignore }))
			{
				while (r.Read())
				{
					if (r.NodeType != XmlNodeType.Element)
						continue;
					switch (r.LocalName)
					{
						case "entry": cur = new YoutubeVideo(); list.Add(cur); break;
						case "videoId": if (cur != null) cur.ID = new YoutubeVideoID(r.ReadElementContentAsString()); break;
						case "title": if (cur != null) cur.Title = r.ReadElementContentAsString(); break;
						case "name": if (cur != null) cur.Author = r.ReadElementContentAsString(); break;
						case "description": if (cur != null) cur.Description = r.ReadElementContentAsString(); break;
						case "thumbnail": if (cur != null) cur.ThumbnailUrl = r.GetAttribute("url") ?? ""; break;
						case "published":
							DateTime dt;
							if (cur != null && DateTime.TryParse(r.ReadElementContentAsString(), null, System.Globalization.DateTimeStyles.AdjustToUniversal, out dt))
								cur.UtcPublished = dt;
							break;
					}
				}
			}
			list.RemoveAll(v => v.ID == null);
			return list;
		}

		/// <summary>
		/// Reads the videos of a list link in the background and gives them to the receiver.
		/// </summary>
		public static bool RequestVideos(string link, IVideosReceiver receiver, VOD.VodPath path)
		{
			string feed = GetFeedUrl(link);
			if (feed == null)
				return false;
			System.Threading.Tasks.Task.Run(() =>
			{
				List<YoutubeVideo> list;
				try
				{
					list = ParseFeed(GetFeed(feed));
				}
				catch (Exception ex)
				{
					ProvidersManager._m.g_Log.WriteLine("YouTube feed " + ex.Message);
					list = new List<YoutubeVideo>();
				}
				receiver.Youtube_ReceiveVideoList(VOD.FilmsReceiverParams.EListStep.LastItemsAppended2, list, true, path);
			});
			return true;
		}

		/// <summary>
		/// The videos of a list link (blocking); null when the link is no list or the feed fails.
		/// </summary>
		public static List<YoutubeVideo> ReadVideos(string link)
		{
			string feed = GetFeedUrl(link);
			if (feed == null)
				return null;
			try
			{
				return ParseFeed(GetFeed(feed));
			}
			catch (Exception ex)
			{
				ProvidersManager._m.g_Log.WriteLine("YouTube feed " + ex.Message);
				return null;
			}
		}
	}
}
