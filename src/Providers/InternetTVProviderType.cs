/*
 * Groups every internet TV and radio list under one provider type and owns their shared settings.
 * The constructor creates an InternetTVProvider for each known list ID that is a user list, a
 * basic list, the demo list, or has a file on disk, then applies defaults. Load and Save persist
 * each list's Enabled flag and a common buffering time, which the m_BufferingInMs setter pushes
 * into every provider. GetProvidersOfTuner filters the lists by request flags, platform and
 * Enabled state. At startup, lists whose file hash changed are reported as updated.
 */
using System.Collections.Generic;
using BaseEngine;
using BaseTypes;
using ChList.Tree;
using ProvidersEngine;
using TALSALIA;
using ExchangeHub;
using Providers.InternetTV;
using Providers.Devices;
using Providers.Satellite;
using Providers.Satellite.TranspondersBase;





using Tools;
using NoPCL;
using TALSALIA.Customization;

using Microsoft.Win32;
using Task = ExchangeHub.Task;

namespace Providers
{
	/// <summary>
	/// Provider type that owns one InternetTVProvider per available list.
	/// </summary>
	public class InternetTVProviderType : ProviderType // стример
	{
		// construct
		public InternetTVProviderType() : base(VirtualDevID.g_BaseInternetTVDeviceID)
		{
			// A list is kept if it is "user", "MyHtml", "InternetRadio", "InternetTV" or
			// "ShortDemo", or if its list file already exists; for other IDs the file check needs
			// a non-null path.
			foreach (string listID in ListIDManager.g_ListIDArray)
			{
				PclFile tvfile = ItvFormat.GetListFileName(listID);
				if (IsUserList(listID) ||
						 IsBasicList(listID) ||
						 listID == "ShortDemo" ||
						 (tvfile != null && tvfile.IsExists()))
				{
					m_Lists.Add(new InternetTVProvider(ListIDManager.GetVirtualDeviceID(listID), this, listID));
				}
			}
			SetDefault();
		}
        
        /// <summary>
        /// False while no ITV URL is configured; otherwise true as soon as one enabled provider is
        /// found that is not a user list.
        /// </summary>
        public static bool IsAnyItvProvidersEnabled
        {
            get
            {
                if (NetProviders.IsItvUrlsEmpty)
                    return false;

                foreach (Provider p in ProvidersManager._m.GetProviders())
                {
                    if (p is InternetTVProvider && (p as InternetTVProvider).Enabled && !IsUserList(p.GetDeviceID()))
                        return true;
                }
                return false;
            }
        }
        /// <summary>
        /// On the Windows ProgDVB platform every list passes; on other platforms only lists whose
        /// device DllID is 1, 2 or 3 pass.
        /// </summary>
        public static bool IsNotSkipThisProviderInAndroid(InternetTVProvider prov)
        {
            if ( GlobalCPC.CpcPlatform == ECpcPlatform.Windows_ProgDVB)
                return true;
			ushort dllid = prov.GetDeviceID().DllID;
            return dllid == 3 || dllid == 2 || dllid == 1;
        }
           
        int m__BufferingInMs; // init in SetDefault()
		/// <summary>
		/// The setter copies the value into every provider's ProviderParams, so it must run after
		/// m_Lists is filled, as SetDefault and Load do.
		/// </summary>
		public int m_BufferingInMs // запоминаем обще и применяем ко всем транспортам.
		{
			set { m__BufferingInMs = value; foreach (InternetTVProvider prov in m_Lists) prov.ProviderParams.m_BufferingInMs = value; }
			get { return m__BufferingInMs; }
		}
		/// <summary>
		/// Last config file and key given to Save or Load.
		/// </summary>
		private static ProvidersConfigFile _Ini;
		private static string _IniKeyName;

		List<InternetTVProvider> m_Lists = new List<InternetTVProvider>();

		public static bool IsUserList(DeviceID deviID)
		{
			if (deviID.Compare(VirtualDevID.g_InternetTVUserDeviceID.m_ID) == 0)
				return true;
#pragma warning disable CS0618
			if (deviID.Compare(VirtualDevID.g_InternetTVMyHtmlDeviceID.m_ID) == 0)
				return true;
#pragma warning restore CS0618
			return false;
		}

		public static bool IsUserList(string listID)
		{
			return listID == "user" ||
					   listID == "MyHtml";
		}

		public static bool IsBasicList(string listID)
		{
			return listID == "InternetRadio" ||
					   listID == "InternetTV";
		}

        /// <summary>
        /// Recomputes the stored MD5 of each platform-allowed list and reports a provider when its
        /// file differs from the last run.
        /// </summary>
        public override void StartupInitSettingsAndUpdateProvidersIfNeed(List<Provider> UpdatedProviders)
		{
			foreach (InternetTVProvider prov in m_Lists)
                if (IsNotSkipThisProviderInAndroid(prov))
                {
                    if (ItvFormat._m.IsUpdateMd5AndDetectIfChanged(prov.ListID)) // if new file downloaded or copied over old in user directory
                        UpdatedProviders.Add(prov);
                }
		}

		public override bool IsNeedSubItemsInTree()
		{
			return false;
		}

		/// <summary>
		/// User lists are returned only when the Service flag is requested. Other lists need all
		/// bits of NormalProviders2, must pass the platform filter, and must be enabled unless the
		/// Disabled flag is also requested.
		/// </summary>
		public override List<Provider> GetProvidersOfTuner(EGetProvidersType type)
		{
			List<Provider> ret = new List<Provider>();

			foreach (InternetTVProvider prov in m_Lists)
			{
				if (IsUserList(prov.ListID))
				{
					if ((type & EGetProvidersType.Service) != EGetProvidersType.Service)
						continue;

					ret.Add(prov);
				}
				else
				{
					if ((type & EGetProvidersType.NormalProviders2)!=EGetProvidersType.NormalProviders2)
						continue;

                    if (!IsNotSkipThisProviderInAndroid(prov))
                        continue;


                    if (!(prov.Enabled || (type & EGetProvidersType.Disabled) == EGetProvidersType.Disabled))
						continue;

					ret.Add(prov);
				}
			}
			return ret;
		}

		public override string GetCaption()
		{
			return "Internet TV and Radio";
		}

		/// <summary>
		/// Writes each provider's Enabled flag under its IniEnabledName and the shared buffering
		/// time under "BufferingInMS".
		/// </summary>
		internal override void Save(ProvidersConfigFile ini, string key)
		{
			_IniKeyName = key;
			_Ini = ini;

			base.Save(ini, key);

			foreach (InternetTVProvider prov in m_Lists)
			{
				ini.WriteBool(key, prov.IniEnabledName, prov.Enabled);
			}

			ini.WriteInt (key, "BufferingInMS", m_BufferingInMs);
		}

		/// <summary>
		/// Per-list defaults: Adult and InternetTV start disabled, Premium follows the pro-version
		/// flag, and every other list starts enabled; buffering is 3000 ms.
		/// </summary>
		private void SetDefault()
		{
			foreach (InternetTVProvider prov in m_Lists)
			{
				switch(prov.ListID)
				{
					case "Adult": prov.Enabled = false; break;
					case "Premium": prov.Enabled = PEMain.st.InitParameters.bIsProVersion; break;
					case "InternetTV": prov.Enabled = false; break;
					default: prov.Enabled = true; break;
				}

			}
			m_BufferingInMs = 3000;
		}

		/// <summary>
		/// Each read falls back to the current value, so the defaults from SetDefault survive
		/// missing keys; the buffering value goes through the setter and reaches every provider.
		/// </summary>
		internal override void Load(ProvidersConfigFile ini, string key)
		{
			_Ini = ini;
			_IniKeyName = key;

			base.Load(ini, key);

			foreach (InternetTVProvider prov in m_Lists)
			{
				prov.Enabled = ini.ReadBool(key, prov.IniEnabledName, prov.Enabled);
			}

			m_BufferingInMs = ini.ReadInt(key, "BufferingInMS", m_BufferingInMs);
        }
		
		/// <summary>
		/// Finds the user-list provider and runs a non-scan update on every provider its type
		/// returns for ScanAndUpdateProviderOnly, queuing all collected tasks at once; it does
		/// nothing when that provider or its type is missing.
		/// </summary>
		public static void UpdateProvidersAfterNewListFile()
		{
			Provider prov = ProvidersManager._m.FindProviderForDeviceID(VirtualDevID.g_InternetTVUserDeviceID.m_ID);
			if (prov != null)
			{
				ProviderType type = prov.GetProviderType();
				if (type != null)
				{
					List<Provider> provs = type.GetProvidersOfTuner(EGetProvidersType.ScanAndUpdateProviderOnly);
					List<Task> tasks = new List<Task>();
					foreach (Provider p in provs)
					{
						p.ScanOrUpdate(null, tasks, false);
					}
					TaskManager._m.AddTasks(tasks);
				}
			}
		}
	}
}
