using System.Collections.Generic;
using ExchangeHub;
using Providers;
using UIC.UIElementModels;

namespace UIC.DialogPanels.TVSourcesDlgPanels.Helpers
{
    /// <summary>
    /// The guide (XMLTV) links of the list providers on one page: one URL row per link and one
    /// empty row per provider for a new link, the provider's name above its rows. Without a list
    /// provider given, every list provider is shown. SetParameters writes the rows back and saves
    /// the sources; the status line shows a guide update.
    /// </summary>
    public class GlobalGuideLinksHelper
    {
        public StatusLineModel _StatusLine;
        readonly List<KeyValuePair<CustomListProvider, List<UrlPanelModel>>> _Rows = new List<KeyValuePair<CustomListProvider, List<UrlPanelModel>>>();

        public GlobalGuideLinksHelper(BaseDlgPanel owner, UIElementModelsViewCreator creator, string caption, Provider providerOrNull = null)
        {
            new LabelModel(owner, creator.RootGroup, caption, true);
            var providers = new List<CustomListProvider>();
            if (providerOrNull is CustomListProvider one)
                providers.Add(one);
            else
                foreach (Provider p in ProvidersManager._m.GetProviders())
                    if (p is CustomListProvider clp)
                        providers.Add(clp);

            List<string> hist = TALSALIA.Engines.Storage.InputHistory._m.GetHistory(TALSALIA.Engines.Storage.InputHistory.Aliases.GuideUrl);
            int i = 0;
            foreach (CustomListProvider p in providers)
            {
                var rows = new List<UrlPanelModel>();
                var links = new List<XmlTvSource>(p.m_XmlTvLinks);
                links.Add(new XmlTvSource());
                foreach (XmlTvSource link in links)
                {
                    var url = new UrlPanelModel(owner, creator.RootGroup, rows.Count == 0 ? p.GetCaption() : "", link.Url, "",
                        "GlobalGuide" + i++, hist, link, true, UrlPanelModel.EXTS_GUIDE_LISTS);
                    url.Enable(!link.bFromM3u);
                    url.Tag = link;
                    rows.Add(url);
                }
                _Rows.Add(new KeyValuePair<CustomListProvider, List<UrlPanelModel>>(p, rows));
            }
            _StatusLine = new StatusLineModel(owner, creator.RootGroup);
        }

        /// <summary>
        /// True when a link was added, changed or removed; then the sources are saved.
        /// </summary>
        public bool SetParameters()
        {
            bool changed = false;
            foreach (var pr in _Rows)
            {
                var newLinks = new List<XmlTvSource>();
                foreach (UrlPanelModel panel in pr.Value)
                {
                    var link = (XmlTvSource)panel.Tag;
                    string url = panel.GetValueFromUI();
                    if (string.IsNullOrEmpty(url))
                    {
                        changed |= pr.Key.m_XmlTvLinks.Contains(link);
                        continue;
                    }
                    changed |= link.Url != url || !pr.Key.m_XmlTvLinks.Contains(link);
                    link.Url = url;
                    string alias = panel.GetEpgAliasValueOrNull();
                    if (alias != null)
                        link.Alias = alias;
                    newLinks.Add(link);
                    TALSALIA.Engines.Storage.InputHistory._m.AddHistory(TALSALIA.Engines.Storage.InputHistory.Aliases.GuideUrl, url);
                }
                pr.Key.m_XmlTvLinks.Clear();
                pr.Key.m_XmlTvLinks.AddRange(newLinks);
            }
            if (changed)
                TvSourcesManager._m.SaveTree(null, null);
            return changed;
        }

        public void OnDestroy()
        {
            _StatusLine.OnDestroy();
        }
    }
}
