/*
 * Requests a playable stream address for one channel and reads it from the XML reply. MakeUrl
 * picks either a recording at a given start time or the live stream, and appends the parental
 * password when one is set. GetNewUrlFromResultText returns the first <url> value. A reply that
 * has only <message> elements is treated as an error.
 */
using System;
using System.IO;
using System.Xml;
using ExchangeHub;
using Tools;
using Providers.OTTBase;

namespace Providers.TVClub.API
{
	internal class GetUrlCommand : GetUrlBaseCommand
	{
		internal GetUrlCommand(ApiManagerBase m, GetUrlBaseParams prms, IGetUrlBaseCommandResult resultApi) : base(m, prms, resultApi)
		{
		}

		protected override string MakeUrl()
		{
			string uri;
			
			// DateTime.MinValue marks a live request. Any other UTC time is sent to the rec
			// endpoint as a Unix timestamp.
			if (m_Params.UtcStartTime != DateTime.MinValue)
			{
				string sTime = UnixTime.ConvertToUnixTimestampS(m_Params.UtcStartTime);
				uri = string.Format("{0}rec?token={1}&cid={2}&time={3}",
					ApiManagerBase.GetProviderType().ApiServerUrl,
					ApiManagerBase.m_Session2.m_Token,
					m_OttID.AsString(),
					sTime);
			}
			else
			{
				uri = string.Format("{0}live?token={1}&cid={2}",
					ApiManagerBase.GetProviderType().ApiServerUrl,
					ApiManagerBase.m_Session2.m_Token,
					m_OttID.AsString());
			}

			string password = this.ApiManagerBase.GetParentPassword(false);
			// A null or empty parental password leaves the protected parameter off the URL.
			if (!string.IsNullOrEmpty(password))
			{
				uri += "&protected=" + password;
			}

			return uri;

		}

		protected override GetUrlBaseCommand.ENewUrlResult GetNewUrlFromResultText(string text, out string url, out string err, out bool isNeedRepeat)
		{
			url = "";
			isNeedRepeat = false;
			err = "";
			try
			{
				using (XmlReader reader = MyFileFunctions.CreateXmlReader(new StringReader(text)))
				{
					while (reader.Read())
					{
						if (reader.NodeType == XmlNodeType.Element)
						{
							switch (CfgString.ToLower(reader.Name))
							{
								case "url":
									{
										url = reader.ReadString();
										// Returns at the first url element, so later elements,
										// including messages, are never read.
										return ENewUrlResult.OK;
									}
								case "message":
									{
										// The message text is kept in err and parsing continues.
										// If no url element follows, the method ends with Error
										// and this text.
										err = reader.ReadString();
										ApiManagerBase.m_Log.WriteLine("Error in GetURL Xml parser : " + err);
										break;
									}
							}
						}
					}
				}
			}
			catch
			{
				err = "Crash in parser!!!";
				ApiManagerBase.m_Log.WriteLine("Crash in GetURL Xml parser");
				return ENewUrlResult.Error;
			}
			return ENewUrlResult.Error;
		}
	}
}
