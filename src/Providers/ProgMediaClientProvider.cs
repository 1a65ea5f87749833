using BaseTypes;

namespace Providers
{
	/// <summary>
	/// Client of a media server on the network (host, port, password): its channels come as the
	/// playlist the server gives at http://host:port/.
	/// </summary>
	public class ProgMediaClientProvider : CustomListProvider
	{
		public int m_Port = 8080;
		public string m_Password = "";

		public ProgMediaClientProvider(DeviceIDWT dev, ProviderType pt)
			: base(dev, pt)
		{
		}

		public override string GetChannelListM3uUrl()
		{
			if (string.IsNullOrEmpty(m_Url))
				return "";
			string host = m_Url.Contains("://") ? m_Url.TrimEnd('/') : "http://" + m_Url.TrimEnd('/');
			return string.Format("{0}:{1}/", host, m_Port);
		}

		/// <summary>
		/// The server's address (the host alone would name a local file).
		/// </summary>
		public override string IAutoUpdateInterface_GetChannelListUrlAsUserEnter()
		{
			return GetChannelListM3uUrl();
		}

		/// <summary>
		/// The password goes with the request as the URL's user information (HTTP authentication).
		/// </summary>
		public override string IAutoUpdateInterface_GetChannelListUrlForDownload()
		{
			string url = GetChannelListM3uUrl();
			int i = url.IndexOf("://");
			if (string.IsNullOrEmpty(m_Password) || i < 0)
				return url;
			return url.Substring(0, i + 3) + ":" + System.Uri.EscapeDataString(m_Password) + "@" + url.Substring(i + 3);
		}

		internal override void Save(ProvidersConfigFile ini, string key)
		{
			base.Save(ini, key);
			ini.WriteInt(key, "Port", m_Port);
			ini.WriteString(key, "ServerPassword", m_Password);
		}

		internal override void Load(ProvidersConfigFile ini, string key)
		{
			base.Load(ini, key);
			m_Port = ini.ReadInt(key, "Port", m_Port);
			m_Password = ini.ReadString(key, "ServerPassword", m_Password);
		}
	}

	public class ProgMediaClientProviderType : CustomListProviderType
	{
		public ProgMediaClientProviderType()
			: base(Devices.NetProviders.g_MediaClient.m_BaseDeviceID)
		{
			m_SingleProvider = new ProgMediaClientProvider(GetDeviceIDWT(), this);
		}
	}
}
