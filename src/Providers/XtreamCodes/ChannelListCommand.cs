using System;
using System.Collections.Generic;
using ExchangeHub;
using Providers.OTTBase;
using Tools;
using VOD;

namespace Providers.XtreamCodes
{
	/// <summary>
	/// The films (get_vod_streams) or series (get_series) of a category, as VOD nodes for the
	/// owner; a film plays from {server}/movie/{login}/{password}/{id}.{ext}, a series opens its
	/// seasons through get_series_info.
	/// </summary>
	class ChannelListCommand : ApiCommand
	{
		private readonly XtreamCodesProvider.EListType m_ListType;
		private readonly IVodSourceOwner m_Owner;
		private readonly VodGenre m_Genre;
		private readonly VodPath m_Path;

		internal ChannelListCommand(XtreamCodesProvider.EListType lt, XtreamCodesProvider p, IVodSourceOwner owner, VodGenre genre, VodPath path)
			: base(p.GetApiManager())
		{
			m_ListType = lt;
			m_Owner = owner;
			m_Genre = genre;
			m_Path = path;
		}

		private XtreamCodesProviderType Pt
		{
			get { return (XtreamCodesProviderType)ApiManagerBase.GetProviderType(); }
		}

		public override bool Do()
		{
			string url = string.Format("{0}/player_api.php?username={1}&password={2}&action={3}", Pt.ApiServerUrl.TrimEnd('/'),
				Uri.EscapeDataString(Pt.m_Login), Uri.EscapeDataString(Pt.m_Password),
				m_ListType == XtreamCodesProvider.EListType.Series ? "get_series" : "get_vod_streams");
			if (m_Genre != null && !string.IsNullOrEmpty(m_Genre.ID) && m_Genre.ID != VodGenre.ALL_ID)
				url += "&category_id=" + Uri.EscapeDataString(m_Genre.ID);
			ApiManagerBase.DownloadRouter(url, this);
			return true;
		}

		internal override string GetApiCommandCaption() { return "VodList"; }

		public override void OnError(ApiCommandErrorArgs args)
		{
			base.OnError(args);
			if (m_Owner != null)
				TALSALIA.PlatformDepended.Sync.UIRunAsync(() => m_Owner.IVodSourceOwner_FilesReceived(new FilmsReceiverParams(m_Path, new List<VodNode>(), FilmsReceiverParams.EListStep.LastItemsAppended2)));
		}

		public override bool ApplyResult(string text, out bool repeat)
		{
			base.ApplyResult(text, out repeat);
			var nodes = new List<VodNode>();
			string server = Pt.ApiServerUrl.TrimEnd('/');
			try
			{
				foreach (var d in JsonReader.ReadObjects(text))
				{
					VodNode n = MakeNode(d, server);
					if (n != null)
						nodes.Add(n);
				}
			}
			catch (Exception ex)
			{
				ApiManagerBase.m_Log.WriteLine("Crash in VOD list parser " + ex.Message);
			}
			if (m_Owner != null)
				TALSALIA.PlatformDepended.Sync.UIRunAsync(() => m_Owner.IVodSourceOwner_FilesReceived(new FilmsReceiverParams(m_Path, nodes, FilmsReceiverParams.EListStep.LastItemsAppended2)));
			return true;
		}

		private static string Get(Dictionary<string, string> d, string key)
		{
			string v;
			return d.TryGetValue(key, out v) ? v ?? "" : "";
		}

		private VodNode MakeNode(Dictionary<string, string> d, string server)
		{
			var info = new FilmInfo();
			info._Caption = Get(d, "name");
			info.SmallLogoUrl = Get(d, m_ListType == XtreamCodesProvider.EListType.Series ? "cover" : "stream_icon");
			info.ImdbRate = Get(d, "rating");
			info.ShortDescription = Get(d, "plot");
			if (m_ListType == XtreamCodesProvider.EListType.Series)
			{
				string sid = Get(d, "series_id");
				if (sid.Length == 0)
					return null;
				var folder = new VodSerialFolder() { FilmInfo = info };
				folder.PresentFlags = VodBaseItem.EPresentFlags.Caption | VodBaseItem.EPresentFlags.SmallLogoUrl;
				return new VodNode(sid, folder, null);
			}
			string id = Get(d, "stream_id");
			if (id.Length == 0)
				return null;
			string ext = Get(d, "container_extension");
			if (ext.Length == 0)
				ext = "mp4";
			var f = new VodFilm() { FilmInfo = info };
			f.PresentFlags = VodBaseItem.EPresentFlags.Caption | VodBaseItem.EPresentFlags.SmallLogoUrl | VodBaseItem.EPresentFlags.ReadyForOpen;
			f.SubStreams.Add(new VodFilmFile(string.Format("{0}/movie/{1}/{2}/{3}.{4}", server, Pt.m_Login, Pt.m_Password, id, ext)));
			return new VodNode(id, f, null);
		}
	}
}
