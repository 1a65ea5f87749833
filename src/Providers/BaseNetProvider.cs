using BaseTypes;

namespace Providers
{
	/// <summary>
	/// Base of the network sources: a caption the user may give.
	/// </summary>
	public class BaseNetProvider : Provider
	{
		protected string m_Caption = "";
		public bool m_bProviderNameByUser;
		protected ELogoSourceOfProvider m_LogoSource = ELogoSourceOfProvider.ChannelList;

		public BaseNetProvider(DeviceIDWT dev, ProviderType pt)
			: base(dev, pt)
		{
		}

		public BaseNetProviderType GetBaseNetProviderType()
		{
			return GetProviderType() as BaseNetProviderType;
		}

		public override ELogoSourceOfProvider GetLogoSourceOfProvider()
		{
			return m_LogoSource;
		}

		public void SetLogoSourceOfProvider(ELogoSourceOfProvider v)
		{
			m_LogoSource = v;
		}

		internal bool HasUserCaption()
		{
			return !string.IsNullOrEmpty(m_Caption);
		}

		public override string GetCaption()
		{
			if (!string.IsNullOrEmpty(m_Caption))
				return m_Caption;
			return base.GetCaption();
		}

		public void SetCaption(string caption)
		{
			m_Caption = caption ?? "";
		}

		public void SetUserCaption(string caption, bool save = false)
		{
			m_Caption = caption ?? "";
			if (save)
				TvSourcesManager._m.SaveTree(null, null);
		}

		internal override void Save(ProvidersConfigFile ini, string key)
		{
			base.Save(ini, key);
			ini.WriteString(key, "Caption", m_Caption);
			ini.WriteBool(key, "CaptionByUser", m_bProviderNameByUser);
			ini.WriteInt(key, "LogoSource", (int)m_LogoSource);
		}

		internal override void Load(ProvidersConfigFile ini, string key)
		{
			base.Load(ini, key);
			m_Caption = ini.ReadString(key, "Caption", m_Caption);
			m_bProviderNameByUser = ini.ReadBool(key, "CaptionByUser", m_bProviderNameByUser);
			m_LogoSource = (ELogoSourceOfProvider)ini.ReadInt(key, "LogoSource", (int)m_LogoSource);
		}
	}
}
