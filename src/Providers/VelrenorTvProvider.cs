using BaseTypes;
using ExchangeHub;

namespace Providers
{
	/// <summary>
	/// The IPTV source of the operator customization (its playlist URL comes from the
	/// customization's settings); g_SkipGuide leaves the guide out of its updates.
	/// </summary>
	public class VelrenorTvProvider : IptvProvider
	{
		public static bool g_SkipGuide = false;

		public VelrenorTvProvider(DeviceIDWT dev, ProviderType pt)
			: base(dev, pt)
		{
		}

		public override void GetTaskListForProviderUpdate(UpdateProviderRequestParams p)
		{
			bool needEpg = p.bNeedEpg;
			if (g_SkipGuide)
				p.bNeedEpg = false;
			base.GetTaskListForProviderUpdate(p);
			p.bNeedEpg = needEpg;
		}
	}

	public class VelrenorTvProviderType : CustomListProviderType
	{
		public VelrenorTvProviderType(DeviceIDWT devID)
			: base(devID)
		{
			m_SingleProvider = new VelrenorTvProvider(devID, this);
		}
	}
}
