using System;
using System.IO;
using System.Xml;
using Providers.OTTBase;
using Tools;

namespace Providers.KartinaTV.API
{
	/// <summary>
	/// {server}/xml/login?login=&amp;pass=: the reply gives sid and sid_name (or an error block).
	/// </summary>
	class LoginCommand : LoginBaseCommand
	{
		internal LoginCommand(ApiManagerBase manager)
			: base(manager)
		{
		}

		protected override string MakeUrl()
		{
			return string.Format("{0}/xml/login?login={1}&pass={2}", ApiManagerBase.GetProviderType().ApiServerUrl, Uri.EscapeDataString(ApiManagerBase.GetLogin()), Uri.EscapeDataString(ApiManagerBase.GetPassword()));
		}

		protected virtual string ErrorXmlHelper(XmlReader reader)
		{
			return ((ApiManager)ApiManagerBase).ErrorXmlHelper(reader);
		}

		protected override Session ParseResult(string text, out string err)
		{
			err = "";
			if (string.IsNullOrEmpty(text))
			{
				err = "Error!";
				return null;
			}
			var session = new Session();
			try
			{
				using (var sr = new StringReader(text))
				using (XmlReader reader = MyFileFunctions.CreateXmlReader(sr))
					while (reader.Read())
						if (reader.IsStartElement())
							switch (CfgString.ToLower(reader.Name))
							{
								case "sid": session.m_SID = reader.ReadString(); break;
								case "sid_name": session.m_SidName = reader.ReadString(); break;
								case "error": err = ErrorXmlHelper(reader); return null;
							}
			}
			catch (Exception ex)
			{
				err = "Crash in LoginCommand Xml parser";
				ApiManagerBase.m_Log.WriteLine(err + " " + ex.Message);
				return null;
			}
			if (string.IsNullOrEmpty(session.m_SID))
			{
				err = "No session";
				return null;
			}
			return session;
		}
	}
}
