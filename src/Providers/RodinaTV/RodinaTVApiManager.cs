using System;
using System.IO;
using Providers.OTTBase;
using Tools;

namespace Providers.RodinaTV
{
	/// <summary>
	/// Client of the Rodina TV API (XML items by name): auth.xml first gives a session id and a
	/// random string, the login then sends MD5(random + MD5(password)) and gets the portal and
	/// token that the other requests use.
	/// </summary>
	class RodinaTVApiManager : ApiManagerBase
	{
		public static RodinaTVApiManager _m = new RodinaTVApiManager();
		internal static RodinaTvProviderType g_ProviderType;
		internal string m_lastSID = "";
		internal string m_lastRandomString = "";

		public override OTTBaseProviderType GetProviderType()
		{
			return g_ProviderType;
		}

		protected override void SetProviderType(OTTBaseProviderType prov)
		{
			g_ProviderType = (RodinaTvProviderType)prov;
		}

		protected override PreLoginBaseCommand MakePreLoginCommand()
		{
			return new PreLoginCommand(this);
		}

		protected override LoginBaseCommand MakeLoginCommand()
		{
			return new LoginCommand(this);
		}

		protected override LogoutBaseCommand MakeLogoutCommand()
		{
			return new LogoutCommand(this);
		}

		protected override GetUrlBaseCommand MakeGetUrlCommand(GetUrlBaseParams prms, IGetUrlBaseCommandResult resultApi)
		{
			return new GetUrlCommand(this, prms, resultApi);
		}

		protected override GetSettingsBaseCommand MakeGetSettingsCommand(OTTBaseProvider.OnReceiveSettinsEventHandler proc)
		{
			return new GetSettingsCommand(proc);
		}

		/// <summary>
		/// auth.xml without credentials: the session id and the random string of the login.
		/// </summary>
		internal class PreLoginCommand : PreLoginBaseCommand
		{
			internal PreLoginCommand(ApiManagerBase m) : base(m)
			{
			}

			protected override string MakeUrl()
			{
				return string.Format("{0}/auth.xml", ApiManagerBase.GetProviderType().ApiServerUrl);
			}

			protected override bool ParseResult(string text, out string err)
			{
				err = "";
				var api = (RodinaTVApiManager)ApiManagerBase;
				string sid = "", rnd = "";
				try
				{
					using (var sr = new StringReader(text ?? ""))
					using (var reader = MyFileFunctions.CreateXmlReader(sr))
						while (reader.Read())
							if (reader.IsStartElement() && CfgString.ToLower(reader.Name) == "item" && reader.HasAttributes)
							{
								string name = CfgString.ToLower(reader.GetAttribute("name") ?? "");
								switch (name)
								{
									case "sid": sid = reader.ReadString(); break;
									case "random": rnd = reader.ReadString(); break;
									case "message": err = reader.ReadString(); break;
								}
							}
				}
				catch (Exception ex)
				{
					err = "Crash in PreLoginCommand Xml parser";
					ApiManagerBase.m_Log.WriteLine(err + " " + ex.Message);
					return false;
				}
				api.m_lastSID = sid;
				api.m_lastRandomString = rnd;
				return string.IsNullOrEmpty(err) && sid.Length > 0;
			}
		}
	}
}
