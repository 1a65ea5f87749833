using Tools;

namespace ChList
{
	/// <summary>Channel list options, kept in the OS ini.</summary>
	public class ChListOptions
	{
		public enum EChNumberStrategy { NoNumbers, Source, Force }

		/// <summary>Options of the most-popular list: how many channels it shows.</summary>
		public class MostPopularSettings
		{
			public int m_Count = 30;
			public void Save() { _m.Save(); }
		}

		const string INI_FOLDER = "ChList";
		public static ChListOptions _m = new();
		public static ParentControl g_ParentControl = new();
		static bool _bChannelsHistory = true;
		public static bool bChannelsHistory { get { return _bChannelsHistory; } set { _bChannelsHistory = value; _m.Save(); } }

		public static string UserLogosPath
		{
			get { return Tools.ChLogos.ChannelLogosUserFolder._m.LogosFolder; }
			set { Tools.ChLogos.ChannelLogosUserFolder._m.LogosFolder = value; }
		}

		public static bool bUserLogosMostPriority
		{
			get { return Tools.ChLogos.ChannelLogosManager.bUserLogosMostPriority; }
			set { Tools.ChLogos.ChannelLogosManager.bUserLogosMostPriority = value; _m.Save(); }
		}

		public bool m_bShowFavoritesList = true;
		public bool m_bShowLastImported = true;
		public bool m_bShowMostPopularChannels = false;
		public bool m_bSkipCryptedChannels = false;
		public bool m_bNeedSortOfListOfTrees = false;
		public int m_CurrentFavoriteBitIndex = 0;
		public EChNumberStrategy m_DefaultChNumberStrategy = EChNumberStrategy.Source;
		public EChNumberStrategy m_ChNumberStrategy = EChNumberStrategy.Source;
		public MostPopularSettings m_MostPopularSettings = new();

		public void Load()
		{
			NetIniFile ini = TALSALIA.Engines.Settings.CpcEnginesOptions.OsIni;
			m_bShowFavoritesList = ini.ReadBool(INI_FOLDER, "ShowFavorites", m_bShowFavoritesList);
			m_bShowLastImported = ini.ReadBool(INI_FOLDER, "ShowLastImported", m_bShowLastImported);
			m_bShowMostPopularChannels = ini.ReadBool(INI_FOLDER, "ShowMostPopular", m_bShowMostPopularChannels);
			m_bSkipCryptedChannels = ini.ReadBool(INI_FOLDER, "SkipCrypted", m_bSkipCryptedChannels);
			m_bNeedSortOfListOfTrees = ini.ReadBool(INI_FOLDER, "NeedSortOfListOfTrees", m_bNeedSortOfListOfTrees);
			m_CurrentFavoriteBitIndex = ini.ReadInt(INI_FOLDER, "CurrentFavorite", m_CurrentFavoriteBitIndex);
			m_ChNumberStrategy = (EChNumberStrategy)ini.ReadInt(INI_FOLDER, "ChNumberStrategy", (int)m_DefaultChNumberStrategy);
			m_MostPopularSettings.m_Count = ini.ReadInt(INI_FOLDER, "MostPopularCount", m_MostPopularSettings.m_Count);
			_bChannelsHistory = ini.ReadBool(INI_FOLDER, "ChannelsHistory", _bChannelsHistory);
			Tools.ChLogos.ChannelLogosManager.bUserLogosMostPriority = ini.ReadBool(INI_FOLDER, "UserLogosMostPriority", Tools.ChLogos.ChannelLogosManager.bUserLogosMostPriority);
			g_ParentControl.Load(ini);
		}

		public void Save()
		{
			NetIniFile ini = TALSALIA.Engines.Settings.CpcEnginesOptions.OsIni;
			ini.WriteBool(INI_FOLDER, "ShowFavorites", m_bShowFavoritesList);
			ini.WriteBool(INI_FOLDER, "ShowLastImported", m_bShowLastImported);
			ini.WriteBool(INI_FOLDER, "ShowMostPopular", m_bShowMostPopularChannels);
			ini.WriteBool(INI_FOLDER, "SkipCrypted", m_bSkipCryptedChannels);
			ini.WriteBool(INI_FOLDER, "NeedSortOfListOfTrees", m_bNeedSortOfListOfTrees);
			ini.WriteInt(INI_FOLDER, "CurrentFavorite", m_CurrentFavoriteBitIndex);
			ini.WriteInt(INI_FOLDER, "ChNumberStrategy", (int)m_ChNumberStrategy);
			ini.WriteInt(INI_FOLDER, "MostPopularCount", m_MostPopularSettings.m_Count);
			ini.WriteBool(INI_FOLDER, "ChannelsHistory", _bChannelsHistory);
			ini.WriteBool(INI_FOLDER, "UserLogosMostPriority", Tools.ChLogos.ChannelLogosManager.bUserLogosMostPriority);
		}

		/// <summary>Stores the strategy and renumbers every tree by it, saving the trees that changed.</summary>
		public void SetChNumberStrategyAndUpdateLists(EChNumberStrategy st)
		{
			m_ChNumberStrategy = st;
			Save();
			if (ChannelList._m == null) return;
			bool changed = false;
			foreach (var t in ChannelList._m.GetTreesList())
				changed |= t.ApplyChNumberStrategy(st);
			if (changed)
			{
				ChannelList._m.Save(new SaveParameters { bIncludeTrees = false });
				ChannelList._m.m_UiChannelTree?.RefreshDataInNodes(null);
			}
		}
	}
}
