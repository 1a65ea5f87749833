using System;
using System.Collections.Generic;
using BaseTypes;

namespace Providers
{
	/// <summary>
	/// Base of the network source types (IPTV lists, OTT services, receivers on the network):
	/// a guide time shift for their channels and the caption rule.
	/// </summary>
	public class BaseNetProviderType : ProviderType
	{
		public TimeSpan ProviderEpgShift = TimeSpan.Zero;

		public BaseNetProviderType(DeviceIDWT devID)
			: base(devID)
		{
		}

		public virtual string GetToolTip()
		{
			return GetCaption();
		}

		/// <summary>
		/// True when the caption follows the host the user enters (until the user names it).
		/// </summary>
		public virtual bool IsDefaultCaptionByHost()
		{
			return false;
		}

		public override string GetCaption()
		{
			if (m_SingleProvider is BaseNetProvider && ((BaseNetProvider)m_SingleProvider).HasUserCaption())
				return m_SingleProvider.GetCaption();
			return base.GetCaption();
		}

		/// <summary>
		/// Sets the guide shift and gives it to the channels of this source that the user did not
		/// shift by hand.
		/// </summary>
		public void SetProviderEpgShiftAndUpdateChannels(TimeSpan shift)
		{
			ProviderEpgShift = shift;
			foreach (Provider p in GetProvidersOfTuner(EGetProvidersType.All))
			{
				Channel filter = new Channel();
				filter.m_ID.m_DevID = p.GetDeviceID();
				foreach (Channel ch in ChList.ChannelList._m.GetSubChannelListProc(ChList.Storage.ESubListType.ForDeviceID, filter, null))
				{
					if (ch.m_ID.m_DevID.Compare(p.GetDeviceID()) == 0 && !ch.IsUserChangedFlag(EUserChangedFlags.EpgShift))
						ch.m_EpgShift = shift;
				}
			}
			TvSourcesManager._m.SaveTree(null, null);
		}

		internal override void Save(ProvidersConfigFile ini, string key)
		{
			base.Save(ini, key);
			ini.WriteInt(key, "EpgShiftMin", (int)ProviderEpgShift.TotalMinutes);
		}

		internal override void Load(ProvidersConfigFile ini, string key)
		{
			base.Load(ini, key);
			ProviderEpgShift = TimeSpan.FromMinutes(ini.ReadInt(key, "EpgShiftMin", (int)ProviderEpgShift.TotalMinutes));
		}
	}
}
