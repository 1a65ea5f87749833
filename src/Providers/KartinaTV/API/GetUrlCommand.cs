using System;
using System.IO;
using System.Xml;
using BaseTypes;
using Providers.OTTBase;
using Tools;

namespace Providers.KartinaTV.API
{
	/// <summary>
	/// {server}/xml/get_url?cid= (live) or archive_next2 (archive): the reply's &lt;url&gt;, of the
	/// form "http/ts://host/path :options", becomes a plain URL.
	/// </summary>
	class GetUrlCommand : GetUrlBaseCommand
	{
		internal GetUrlCommand(ApiManagerBase m, GetUrlBaseParams prms, IGetUrlBaseCommandResult resultApi)
			: base(m, prms, resultApi)
		{
		}

		protected override string MakeUrl()
		{
			string url = string.Format("{0}/xml/get_url?cid={1}&{2}={3}", ApiManagerBase.GetProviderType().ApiServerUrl, m_OttID.AsString(), ApiManagerBase.m_Session2.m_SidName, ApiManagerBase.m_Session2.m_SID);
			if (m_Params.UtcStartTime != DateTime.MinValue)
				url += "&gmt=" + UnixTime.ConvertToUnixTimestampS(m_Params.UtcStartTime);
			string parentPass = ApiManagerBase.GetParentPassword(false);
			if (!string.IsNullOrEmpty(parentPass))
				url += "&protect_code=" + parentPass;
			return url;
		}

		protected override ENewUrlResult GetNewUrlFromResultText(string text, out string url, out string err, out bool isNeedRepeat)
		{
			isNeedRepeat = false;
			url = "";
			err = "";
			try
			{
				using (var sr = new StringReader(text ?? ""))
				using (XmlReader reader = MyFileFunctions.CreateXmlReader(sr))
					while (reader.Read())
						if (reader.IsStartElement())
							switch (CfgString.ToLower(reader.Name))
							{
								case "url":
									url = reader.ReadString().Trim();
									break;
								case "error":
									err = ((ApiManager)ApiManagerBase).ErrorXmlHelper(reader);
									return ENewUrlResult.Error;
							}
			}
			catch (Exception ex)
			{
				err = "Crash in GetUrlCommand Xml parser";
				ApiManagerBase.m_Log.WriteLine(err + " " + ex.Message);
				return ENewUrlResult.Error;
			}
			int sp = url.IndexOf(' ');
			if (sp > 0)
				url = url.Substring(0, sp);
			if (url.StartsWith("http/ts://", StringComparison.OrdinalIgnoreCase))
				url = "http://" + url.Substring(10);
			return url.Length > 0 ? ENewUrlResult.OK : ENewUrlResult.Error;
		}
	}
}
