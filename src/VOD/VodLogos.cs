using System;
using ExchangeHub;

namespace VOD
{
	/// <summary>Film covers: the cached file of a cover URL, or its download (the receiver is the download's tag and gets the file through the VOD manager).</summary>
	public static class VodLogos
	{
		public const string RESULT_ERROR = ":error";
		public const string RESULT_WAITING = ":waiting";
		static readonly TimeSpan g_TTL = TimeSpan.FromDays(7);

		/// <summary>The local file of the cover, RESULT_WAITING while it downloads, RESULT_ERROR without URL.</summary>
		public static string GetOrRequestImage2(string url, bool small, VodNode node, IVodeBaseItemImageReceiver receiver)
		{
			if (string.IsNullOrEmpty(url)) return RESULT_ERROR;
			var type = small ? LogosDownloader.EType.VodSmall : LogosDownloader.EType.VodLarge;
			var file = LogosDownloader.GetLocalFileNameForHttp(type, url);
			LogosDownloader.TryTakeLocalName(file, g_TTL, out bool old, out bool exists);
			if (node != null && small)
				node.SmallLogoDataState = exists ? VodNode.EDataState.Ready : VodNode.EDataState.Loading;
			if (exists && !old) return file.GetLongFileName();
			LogosDownloader._m.AddTask(type, url, file, default, receiver);
			// an old copy is shown until the new one arrives
			return exists ? file.GetLongFileName() : RESULT_WAITING;
		}
	}
}
