using System;
using System.Collections.Generic;
using BaseTypes;
using ChList.Import;
using Providers.OTTBase;
using Tools;

namespace Providers.XtreamCodes
{
	/// <summary>
	/// The live channels of an Xtream Codes panel: player_api.php get_live_categories (group
	/// names), then get_live_streams; a channel's URL is {server}/live/{login}/{password}/{id}.ts
	/// with the account filled in when it opens.
	/// </summary>
	class XtreamLiveListCommand : ChannelListBaseCommand
	{
		private int m_Step;
		private readonly Dictionary<string, string> m_Categories = new Dictionary<string, string>();

		internal XtreamLiveListCommand(ApiManagerBase manager, OTTBaseProvider ownProvider)
			: base(manager, ownProvider, null)
		{
		}

		private XtreamCodesProviderType Pt
		{
			get { return (XtreamCodesProviderType)ApiManagerBase.GetProviderType(); }
		}

		protected override string MakeUrl()
		{
			string server = Pt.ApiServerUrl.TrimEnd('/');
			if (server.Length == 0)
				return "";
			return string.Format("{0}/player_api.php?username={1}&password={2}&action={3}", server,
				Uri.EscapeDataString(Pt.m_Login), Uri.EscapeDataString(Pt.m_Password), m_Step == 0 ? "get_live_categories" : "get_live_streams");
		}

		/// <summary>
		/// The panel has no login request: its refusal of the list (HTTP 401, 403, or the answer
		/// {"user_info":{"auth":0}}, see IsRefusal) is the login error.
		/// </summary>
		public override void OnError(ExchangeHub.ApiCommandErrorArgs args)
		{
			base.OnError(args);
			string e = args == null ? null : args.ErrorText;
			if (e != null && (e.StartsWith("HTTP 401") || e.StartsWith("HTTP 403")))
				Pt.OnLoginError(e);
		}

		/// <summary>
		/// The panel's answer to an unknown login or a wrong password: {"user_info":{"auth":0}}.
		/// </summary>
		private static bool IsRefusal(string text)
		{
			var j = new JsonReader(text);
			while (j.Read())
				if (j.Token == JsonReader.EToken.NotString && j.PropertyName == "auth")
					return j.Value == "0";
			return false;
		}

		private static string Get(Dictionary<string, string> d, string key)
		{
			string v;
			return d.TryGetValue(key, out v) ? v : "";
		}

		protected override List<BaseImportedChannel> ParseText(string text, ref bool isrepeat)
		{
			try
			{
				if (IsRefusal(text))
				{
					Pt.OnLoginError("Login refused (auth 0)");
					return null;
				}
				if (m_Step == 0)
				{
					foreach (var d in JsonReader.ReadObjects(text))
						m_Categories[Get(d, "category_id")] = Get(d, "category_name");
					m_Step = 1;
					isrepeat = true;
					return null;
				}
				string server = Pt.ApiServerUrl.TrimEnd('/');
				var list = new List<BaseImportedChannel>();
				foreach (var d in JsonReader.ReadObjects(text))
				{
					string id = Get(d, "stream_id");
					if (id.Length == 0)
						continue;
					var ch = new BaseImportedChannel();
					ch.ID = new OttID(EOttIdType.Channel, id);
					ch.Name = Get(d, "name");
					ch.IconUrl = Get(d, "stream_icon");
					ch.TvgID = Get(d, "epg_channel_id");
					string cat;
					if (m_Categories.TryGetValue(Get(d, "category_id"), out cat))
						ch.Group = new BaseImportedGroup(cat);
					if (Get(d, "tv_archive") == "1")
						ch.ArchiveRecordTime = TimeSpan.FromDays(Math.Max(1, MyStrings.SafeToInt(Get(d, "tv_archive_duration"))));
					ch.Url = string.Format("{0}/live/@login@/@password@/{1}.ts", server, id);
					list.Add(ch);
				}
				return list;
			}
			catch (Exception ex)
			{
				ApiManagerBase.m_Log.WriteLine("Crash in Xtream list parser " + ex.Message);
				return null;
			}
		}
	}
}
