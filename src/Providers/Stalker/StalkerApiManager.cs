using System;
using System.Collections.Generic;
using ExchangeHub;
using Providers.OTTBase;
using Tools;

namespace Providers.Stalker
{
	/// <summary>
	/// Client of a Ministra (Stalker) middleware portal, as a set-top box talks to it: handshake
	/// for a token, then get_profile / do_auth, with the box's MAC in a cookie and the token as a
	/// bearer. The portal is the API server of the source settings.
	/// </summary>
	class StalkerApiManager : ApiManagerBase
	{
		public const string PHP_FILE_A = "server/load.php";
		public const string PHP_FILE_B = "portal.php";

		private readonly StalkerProviderType m_ProviderType;
		public string PHP_FILE = PHP_FILE_A;
		public string m_Token = "";
		public string _AdultID = "";
		public Dictionary<string, string> Categories = new Dictionary<string, string>();

		public StalkerApiManager(StalkerProviderType pt)
		{
			m_ProviderType = pt;
		}

		public override OTTBaseProviderType GetProviderType()
		{
			return m_ProviderType;
		}

		/// <summary>
		/// The portal's base: the API server without its "c/" page part.
		/// </summary>
		public string GetStalkerAPIUrl()
		{
			string url = m_ProviderType.ApiServerUrl ?? "";
			if (url.Length > 0 && !url.Contains("://"))
				url = "http://" + url;
			if (url.EndsWith("/c/", StringComparison.OrdinalIgnoreCase))
				url = url.Substring(0, url.Length - 2);
			else if (url.EndsWith("/c", StringComparison.OrdinalIgnoreCase))
				url = url.Substring(0, url.Length - 1);
			if (!url.EndsWith("/"))
				url += "/";
			return url;
		}

		/// <summary>
		/// The other script path to try; false when both were tried.
		/// </summary>
		public bool SetNextPhpFilePath()
		{
			if (PHP_FILE == PHP_FILE_A)
			{
				PHP_FILE = PHP_FILE_B;
				return true;
			}
			return false;
		}

		internal override Dictionary<string, string> GetExtHeaders(bool veryFirstRequest)
		{
			string mac = m_ProviderType.IMacProperties_Get();
			var d = new Dictionary<string, string>();
			d["User-Agent"] = "Mozilla/5.0 (QtEmbedded; U; Linux; C) AppleWebKit/533.3 (KHTML, like Gecko) MAG200 stbapp ver: 2 rev: 250 Safari/533.3";
			d["X-User-Agent"] = "Model: MAG250; Link: WiFi";
			d["Referer"] = GetStalkerAPIUrl() + "c/";
			d["Cookie"] = "mac=" + Uri.EscapeDataString(mac) + "; stb_lang=en; timezone=UTC";
			if (!veryFirstRequest && !string.IsNullOrEmpty(m_Token))
				d["Authorization"] = "Bearer " + m_Token;
			return d;
		}

		protected override PreLoginBaseCommand MakePreLoginCommand()
		{
			return new API.PreLoginCommand(this);
		}

		protected override LoginBaseCommand MakeLoginCommand()
		{
			return new API.LoginCommand(this);
		}

		protected override GetUrlBaseCommand MakeGetUrlCommand(GetUrlBaseParams prms, IGetUrlBaseCommandResult resultApi)
		{
			return new API.GetUrlCommand(this, prms, resultApi);
		}

		protected override GetSettingsBaseCommand MakeGetSettingsCommand(OTTBaseProvider.OnReceiveSettinsEventHandler proc)
		{
			return null;
		}

		protected override SetSettingsBaseCommand MakeSetSettingsCommand(SessionSettings ss, bool bUpdateListAfterSettings)
		{
			return null;
		}

		/// <summary>
		/// The TV genres of the portal (names for the channels' groups, and the adult genre whose
		/// channels come page by page).
		/// </summary>
		internal class GenresCommand : ApiCommand
		{
			private readonly StalkerApiManager m_Api;

			internal GenresCommand(StalkerApiManager m) : base(m)
			{
				m_Api = m;
			}

			public override bool Do()
			{
				if (!ApiManagerBase.IsSessionReady)
				{
					OnError(new ApiCommandErrorArgs(ApiCommandErrorArgs.EType.NOT_SESSION));
					return false;
				}
				ApiManagerBase.DownloadRouter(MyUrl.CombineUrl(m_Api.GetStalkerAPIUrl(), m_Api.PHP_FILE + "?type=itv&action=get_genres&JsHttpRequest=1-xml"), this);
				return true;
			}

			internal override string GetApiCommandCaption() { return "Genres"; }

			public override Dictionary<string, string> GetExtHeaders()
			{
				return m_Api.GetExtHeaders(false);
			}

			public override bool ApplyResult(string text, out bool repeat)
			{
				base.ApplyResult(text, out repeat);
				var cats = new Dictionary<string, string>();
				string adult = "";
				try
				{
					string id = null, title = null;
					bool censored = false;
					var j = new JsonReader(text ?? "");
					while (j.Read())
					{
						switch (j.Token)
						{
							case JsonReader.EToken.StartObject:
								id = title = null;
								censored = false;
								break;
							case JsonReader.EToken.String:
							case JsonReader.EToken.NotString:
								switch (CfgString.ToLower(j.PropertyName))
								{
									case "id": id = j.Value; break;
									case "title": title = j.Value; break;
									case "censored": censored = j.Value == "1" || CfgString.ToLower(j.Value) == "true"; break;
								}
								break;
							case JsonReader.EToken.EndObject:
								if (!string.IsNullOrEmpty(id) && title != null)
								{
									cats[id] = title;
									if (censored && adult.Length == 0)
										adult = id;
								}
								id = title = null;
								break;
						}
					}
				}
				catch (Exception ex)
				{
					ApiManagerBase.m_Log.WriteLine("Crash in genres parser " + ex.Message);
				}
				m_Api.Categories = cats;
				m_Api._AdultID = adult;
				return true;
			}
		}
	}
}
