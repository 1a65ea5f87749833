/*
 * Builds one IPTV provider for each URL item in a TvSourcesTemplate and groups them under one
 * provider type. Each provider copies its URL, caption, guide URLs and radio flag from its item
 * when it is constructed (through SetDefault) and again after every Load, so the template's URL
 * and caption replace the loaded ones. The type saves and restores each item's Enabled2 flag under
 * a key built from the item ID. It uses that flag to choose which providers it reports and which
 * it queues for an update on the first load of its device.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NoPCL;
using Providers;
using Providers.Devices;
using BaseEngine;
using ProvidersEngine;
using BaseTypes;
using Tools;
using ChList.Tree;
using static Providers.TvSourcesTemplates.TvSourcesTemplate;
using Providers.TvSourcesTemplates;

namespace Providers.IPTV
{
	public class TemplateM3uListProvider : IptvProvider
	{
		TvSourcesTemplate m_Template = null;
		UrlItem m_TemplateItem = null;
		public TemplateM3uListProvider(DeviceIDWT dev, ProviderType pt, TvSourcesTemplate t, UrlItem item)
			: base(dev, pt)
		{
			m_Template = t;
			m_TemplateItem = item;
			// Runs after both fields are assigned because GetFromTemplate reads them.
			SetDefault();
		}

		internal UrlItem TemplateItem
		{
			get
			{
				return m_TemplateItem;
			}
		}

		public override string GetCaption()
		{
			return base.GetCaption();
		}

		public override string GetComplexCaptionForChannelTree()
		{
			TemplateM3uListProviderType pt = GetProviderType() as TemplateM3uListProviderType;
			if (pt == null)
			{
				return base.GetComplexCaptionForChannelTree();
			}
			// The tree caption gets the type caption and a dot as a prefix only when the type
			// holds two or more providers, e.g. "TemplateCaption.ItemCaption"; with one provider
			// it is just the provider caption.
			return pt.GetChannelTreeCaptionIfNeed() + base.GetCaption();
		}

		public override void SetDefaultChannelTreeParams(ChListTreeParameters p)
		{
			base.SetDefaultChannelTreeParams(p);
			// Channels are grouped from a column only when the template is marked as grouped;
			// otherwise no grouping is used.
			p.m_GroupType = m_Template.IsGrouped ? EGroupType.GroupsFromColumn : EGroupType.NoGroups;
		}

		protected override void SetDefault()
		{
			base.SetDefault();
			GetFromTemplate();
		}

		private void GetFromTemplate()
		{
			if (m_Template != null)
			{
				SetUrl(m_TemplateItem.Url);
				// An empty item caption falls back to the caption of the whole template.
				SetCaption(string.IsNullOrEmpty(m_TemplateItem.Caption) ? m_Template.Caption : m_TemplateItem.Caption);
				// Both guide URLs go through AddEpgSourceUrlIfNew, so repeated calls after each
				// Load do not add the same URL twice.
				AddEpgSourceUrlIfNew(m_TemplateItem.GuideUrl1);
				AddEpgSourceUrlIfNew(m_TemplateItem.GuideUrl2);
				m_bImportChannelsAsRadio = m_TemplateItem.IsRadioList;
			}
		}

		internal override void Save(ProvidersConfigFile ini, string key)
		{
			base.Save(ini, key);
		}
		internal override void Load(ProvidersConfigFile ini, string key)
		{
			base.Load(ini, key);
			// Template values are applied after the base load, so they take precedence over what
			// the config file held.
			GetFromTemplate();
		}

		public string GetComment()
		{
			if (m_TemplateItem != null)
			{
				return m_TemplateItem.Comment;
			}
			return "";
		}
	}

	public class TemplateM3uListProviderType : IptvProviderType
	{
		private TvSourcesTemplate m_Template = null;
		private List<TemplateM3uListProvider> _Providers = new List<TemplateM3uListProvider>();
		public TemplateM3uListProviderType(DeviceIDWT devID, TvSourcesTemplate t) :
			base(devID)
		{
			m_Template = t;
			foreach (UrlItem item in t.Urls)
			{
				// Each item gets its own device ID from the item ID, with the net provider ID and
				// tuner type of the parent device.
				var newDev = new DeviceIDWT(item.ID, devID.m_ID.NetProviderID, devID.m_TunerType);
				TemplateM3uListProvider provider = new TemplateM3uListProvider(newDev, this, t, item);
				_Providers.Add(provider);
			}
		}

		internal string GetChannelTreeCaptionIfNeed()
		{
			// With zero or one provider, the channel tree caption gets no prefix.
			if (_Providers.Count < 2)
			{
				return "";
			}
			return GetCaption() + ".";
		}

		public string WebSite
		{
			get
			{
				if (m_Template != null)
				{
					return m_Template.Site;
				}
				return "";
			}
		}

		public TvSourcesTemplate Template
		{
			get
			{
				return m_Template;
			}
		}

		public override List<Provider> GetProvidersOfTuner(Providers.EGetProvidersType type)
		{
			var list = new List<Provider>();
			foreach (var provider in _Providers)
			{
				// A request that includes the Disabled flag returns every provider; otherwise only
				// providers whose item is enabled are returned.
				if ((type & EGetProvidersType.Disabled) != 0 ||
					provider.TemplateItem.Enabled2)
				{
					list.Add(provider);
				}
			}
			return list;
		}

		public override string GetCaption()
		{
			if (m_Template != null)
			{
				return m_Template.Caption;
			}
			return "";
		}

		public override bool IsNeedSubItemsInTree()
		{
			return false;
		}

		public override bool IsPossibleMoreOneProviders()
		{
			return false;
		}

		public override bool IsRequestSetup()
		{
			return false;
		}

		internal override void Save(ProvidersConfigFile ini, string key)
		{
			base.Save(ini, key);
			foreach (UrlItem item in m_Template.Urls)
			{
				// One flag per item is stored under "Item_Enabled_" plus the item ID, e.g.
				// "Item_Enabled_5".
				ini.WriteBool(key, "Item_Enabled_" + item.ID.ToString(), item.Enabled2);
			}
		}
		internal override void Load(ProvidersConfigFile ini, string key)
		{
			base.Load(ini, key);
			foreach (UrlItem item in m_Template.Urls)
			{
				// An item with no stored flag takes its DefaultEnabled value.
				item.Enabled2 = ini.ReadBool(key, "Item_Enabled_" + item.ID.ToString(), item.DefaultEnabled);
			}
		}


		public override void StartupInitSettingsAndUpdateProvidersIfNeed(List<Provider> UpdatedProviders)
		{
			// Providers are queued only when EnabledNetDevicesList reports the first load of this
			// device; later startups add nothing.
			if (!EnabledNetDevicesList.IsFirstDeviceLoad(GetDeviceID(), true))
			{
				return;
			}
			foreach (TemplateM3uListProvider p in  _Providers)
			{
				if (p.TemplateItem.Enabled2)
				{
					UpdatedProviders.Add(p);
				}
			}
		}
	}

}
