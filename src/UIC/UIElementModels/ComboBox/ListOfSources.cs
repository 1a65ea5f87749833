/*
 * Combo box model for choosing which provider a channel belongs to. The constructor collects
 * service, scan-and-update and VOD providers, keeps only those with the channel's tuner type, and
 * looks up the channel's current provider. OnSelectChannel refreshes that lookup for another
 * channel. UpdateChannel writes the chosen provider's short ID into _Channel.
 */
namespace UIC.UIElementModels.ComboBox {
    using System.Collections.Generic;
    using Providers;

    class ListOfSources : BaseModel {
        public BaseTypes.Channel _Channel;
        Provider _Provider;
        List<Provider> _ProviderList = new List<Provider>();

        public ListOfSources(UIC.DialogPanels.BaseDlgPanel context, BaseTypes.Channel ch) : base(context) {
            TvSourcesManager._m.PublicGetProviders(_ProviderList, EGetProvidersType.Service | EGetProvidersType.ScanAndUpdateProviderOnly | EGetProvidersType.VOD);
            // Decrementing i after RemoveAt makes the next pass check the element that moved into
            // the freed slot.
            for (int i = 0; i < _ProviderList.Count; i++) {
                if (ch.m_TunerType != _ProviderList[i].GetTunerType()) {
                    _ProviderList.RemoveAt(i--);
                    continue;
                }
            }

            // The current provider is looked up for any tuner type, so it may not be among the
            // filtered providers offered in the popup.
            _Provider = TvSourcesManager._m.FlexyFindProviderForChannelID(ch.m_ID, ch.m_TunerType, Providers.TvSourceItem.EObjectFindMode.Full2);

            _Channel = ch;
            CreateView(context, null);

            SetMinWidthID(ESetMinWidthIDParam.TextBoxLongWidth);
        }

        protected override string GetValue() {
            return _Provider.GetCaption();
        }

        protected override string GetValueName() {
            return "src";
        }

        protected override string GetCaption() {
            return TALSALIA.Loc.g.GetString("Source");
        }

        public void OnSelectChannel(BaseTypes.Channel ch) {
            // Only the shown provider changes; _Channel and the provider list still belong to the
            // constructor's channel.
            _Provider = TvSourcesManager._m.FlexyFindProviderForChannelID(ch.m_ID, ch.m_TunerType, Providers.TvSourceItem.EObjectFindMode.Full2);
            UpdateValue();
        }

        /// <summary>
        /// Returns true only when a different provider was chosen and written to the channel;
        /// choosing the current provider, or text that matches no caption, returns false.
        /// </summary>
        public bool UpdateChannel() {
            string m = GetValueFromUI();
            foreach (Provider prov in _ProviderList) {
                string capt = prov.GetCaption();
                if (m == capt) {
                    // Compares by identity, not by caption, so another provider with the same
                    // caption still counts as a change.
                    if (object.ReferenceEquals(_Provider, prov))
                        return false;

                    _Channel.SetShortProviderID(prov.GetShortProviderID(), prov.GetTunerType());
                    return true;
                }
            }

            return false;
        }

        public override void OpenPopupMenuHelper(string currentValue, System.Collections.Generic.List<string> list, ref int current) {
            foreach (Provider prov in _ProviderList) {
                string capt = prov.GetCaption();
                if (capt == currentValue)
                    current = list.Count;
                list.Add(capt);
            }
        }
    }
}
