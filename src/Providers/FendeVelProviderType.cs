using BaseTypes;
using Providers.Devices;
using Providers.FendeVel;
using Providers.OTTBase;

namespace Providers
{
	/// <summary>
	/// The FendeVel service source: account login (bearer token), servers and bitrates, account
	/// information and per-channel guide, at the API server of the source settings.
	/// </summary>
	public class FendeVelProviderType : OTTBaseProviderType
	{
		public int m_BitrateID = -1;
		public string m_ServerID = "";
		private readonly FendeVelApiManager m_Api;

		public FendeVelProviderType(DeviceIDWT devID)
			: base(devID)
		{
			m_Api = new FendeVelApiManager(this);
			m_TvProvider = new OTTBaseProvider(devID, this);
			m_VodProvider = new OTTBaseProvider(new DeviceIDWT((ushort)(devID.DllID | 0x4000), ENetProvID.FendeVel, devID.m_TunerType), this);
		}

		public static bool IsVodDeviceID(DeviceID id)
		{
			return id.NetProviderID == ENetProvID.FendeVel && (id.DllID & 0x4000) != 0;
		}

		internal override ApiManagerBase GetApiManager()
		{
			return m_Api;
		}

		public override bool IsPossibleRequestAccountInformation()
		{
			return true;
		}

		internal override AccountInformationBaseCommand MakeAccountInformationCommand(AccountInformationReceiverHandler receiver)
		{
			return new FendeVel.API.AccountInformationCommand(m_Api, receiver);
		}

		internal override void Save(ProvidersConfigFile ini, string key)
		{
			base.Save(ini, key);
			ini.WriteInt(key, "BitrateID", m_BitrateID);
			ini.WriteString(key, "ServerID", m_ServerID);
		}

		internal override void Load(ProvidersConfigFile ini, string key)
		{
			base.Load(ini, key);
			m_BitrateID = ini.ReadInt(key, "BitrateID", m_BitrateID);
			m_ServerID = ini.ReadString(key, "ServerID", m_ServerID);
		}
	}
}
