using NoPCL;
using System;
using System.Collections.Generic;

using Tools;
using BaseTypes;
using BaseEngine;

using ProvidersEngine;
using ExchangeHub;

using TALSALIA;
using Task = ExchangeHub.Task;


namespace Providers
{
	/// <summary>
	/// Provider whose channel source is a set of multicast ranges rather than a downloadable list.
	/// </summary>
	public class BlindSearchIPTVProvider : CustomListProvider
	{
		/// <summary>
		/// Process-wide defaults copied into the first band by every new instance; changing them
		/// affects only providers created afterwards.
		/// </summary>
		public static string g_DefaultFromMulticast = "233.3.1.1";
		public static string g_DefaultToMulticast = "233.3.1.55";
		public static string g_DefaultFromPort = "1234";
		public static string g_DefaultToPort = "1234";
		public static string g_DefaultCaptionOrEmpty = "";
		
		/// <summary>
		/// Holds exactly one band after construction; Load relies on index 0 existing.
		/// </summary>
		public List<Band> Bands = new List<Band>();
		/// <summary>
		/// One range of addresses and ports, kept as strings exactly as written to and read from
		/// the ini.
		/// </summary>
		public class Band
		{
			public string FromMulticast;
			public string ToMulticast;
			public string FromPort;
			public string ToPort;
		}

		/// <summary>
		/// SDT parsing is switched on and a single default band is seeded, so Load can run right
		/// after construction without a null band.
		/// </summary>
		public BlindSearchIPTVProvider(DeviceIDWT dev, ProviderType pt)
			: base(dev, pt)
		{
			ProviderParams.m_bDisableSdtParser = false;

			Bands.Add(new Band());
			_DEFAULT_NAME = g_DefaultCaptionOrEmpty;

			Bands[0].FromMulticast = g_DefaultFromMulticast;
			Bands[0].ToMulticast = g_DefaultToMulticast;
			Bands[0].FromPort = g_DefaultFromPort;
			Bands[0].ToPort = g_DefaultToPort;
		}

		public override bool IsRequestSetup()
		{
			return false; // не стоит делать SETUP при старте программы.
		}

		public override bool IsProviderHaveUrl()
		{
			return false;
		}

		public override void ShowDialog(ProviderType.ShowBasicDialogParams p)
		{
			PEMain.st.Dialogs.ProviderPropertiesDlg(new ProvidersEngine.ProviderPropertiesDlgParams(p, this));
		}

		/// <summary>
		/// Channels of this provider are shown flat, with no grouping, on top of the base defaults.
		/// </summary>
		public override void SetDefaultChannelTreeParams(ChList.Tree.ChListTreeParameters p)
		{
			base.SetDefaultChannelTreeParams(p);
			p.m_GroupType = ChList.Tree.EGroupType.None;
		}

		public override AvailableFunctions GetAvailableFunctions()
		{
			return 
				AvailableFunctions.Mosaic | AvailableFunctions.SavePlaylist |
				  AvailableFunctions.Subtitles | AvailableFunctions.TsDemux | AvailableFunctions.Modules
				  | AvailableFunctions.HideTranspondersInScanner | AvailableFunctions.Guide
				 ;
		}

		/// <summary>
		/// Writes "BandsCount" and then four keys per band, each prefixed with the band index; for
		/// example band 0 gives "0FromMulticast", "0ToMulticast", "0FromPort" and "0ToPort".
		/// </summary>
		internal override void Save(ProvidersConfigFile ini, string key)
		{
			base.Save(ini, key);

			ini.WriteInt (key, "BandsCount", Bands.Count);
			for(int n=0; n <  Bands.Count; n++)
			{
				ini.WriteString(key, n.ToString() + "FromMulticast", Bands[n].FromMulticast);
				ini.WriteString(key, n.ToString() + "ToMulticast",   Bands[n].ToMulticast);
				ini.WriteString(key, n.ToString() + "FromPort",      Bands[n].FromPort);
				ini.WriteString(key, n.ToString() + "ToPort",        Bands[n].ToPort);
			}
		}

		/// <summary>
		/// Reads the keys of band 0 only, using the current values as fallbacks, so a missing key
		/// keeps the constructor default; "BandsCount" is not read here.
		/// </summary>
		internal override void Load(ProvidersConfigFile ini, string key)
		{
			base.Load(ini, key);

			for(int n= 0; n < 1;n++)
			{
				Bands[n].FromMulticast = ini.ReadString(key, n.ToString() + "FromMulticast", Bands[n].FromMulticast);
				Bands[n].ToMulticast   = ini.ReadString(key, n.ToString() + "ToMulticast",   Bands[n].ToMulticast);
				Bands[n].FromPort      = ini.ReadString(key, n.ToString() + "FromPort",      Bands[n].FromPort);
				Bands[n].ToPort        = ini.ReadString(key, n.ToString() + "ToPort",        Bands[n].ToPort);
			}
		}

		/// <summary>
		/// Returns false and adds nothing to the task list.
		/// </summary>
		public override bool ScanOrUpdate(MyDialogOwner parent, List<Task> tasks, bool forscan)
		{
			return false;
		}
	}


	/// <summary>
	/// Type object for the blind-search provider; it owns a single provider built for the same
	/// device ID.
	/// </summary>
	public class BlindSearchIPTVProviderType : CustomListProviderType
	{

		public BlindSearchIPTVProviderType(DeviceIDWT devID) : base(devID)
		{
			m_SingleProvider = new BlindSearchIPTVProvider(devID, this);	// only for compatibility with old functions
		}

	}
}
