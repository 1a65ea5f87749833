using System;

namespace Providers.YouTube
{
	/// <summary>
	/// A YouTube video ID (the v= value of a watch link).
	/// </summary>
	public class YoutubeVideoID
	{
		public string Value = "";

		public YoutubeVideoID(string v)
		{
			Value = v ?? "";
		}

		public string WatchUrl
		{
			get { return "https://www.youtube.com/watch?v=" + Value; }
		}
	}

	/// <summary>
	/// A video of a list (feed entry).
	/// </summary>
	public class YoutubeVideo
	{
		public YoutubeVideoID ID;
		public string Title = "";
		public string Author = "";
		public string ThumbnailUrl = "";
		public string Description = "";
		public DateTime UtcPublished;
	}

	/// <summary>
	/// One stream of a video.
	/// </summary>
	public class YoutubeVideoStream
	{
		public string Url = "";
		public string Quality = "";
		public string Container = "";
	}

	/// <summary>
	/// More about a video: its channel and description.
	/// </summary>
	public class YoutubeVideoExtInfo
	{
		public YoutubeVideoID ID;
		public string ChannelID = "";
		public string ChannelTitle = "";
		public string Description = "";
	}
}
