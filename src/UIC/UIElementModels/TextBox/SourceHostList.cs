using System;
using System.Collections.Generic;

using static TALSALIA.Loc;
using Providers.OTTBase;
using UIC.DialogPanels;
using UIC.Managers;


namespace UIC.UIElementModels.TextBox
{
    class SourceHostList : TextBoxModel
    {
        /// <summary>
        /// Created together with the object, so it exists before InitNames runs. _Names serves as
        /// the marker that initialization has happened.
        /// </summary>
        private List<string> _Hosts = new List<string>();
        private List<string> _Names;

        private OTTBaseProviderType _ProvType
        {
            get
            {
                return (OTTBaseProviderType)_InitParam;
            }
        }

        public SourceHostList(BaseDlgPanel context, IGroup group, OTTBaseProviderType prov)
        : base(context, group,
               g.GetString("Host"), prov.GetApiServerUrlOrNull(),
               "host", prov)
        {
            // The base constructor showed the raw URL. This replaces it with its display name when
            // the URL is in the list.
            InitNames();

            string s = prov.GetApiServerUrlOrNull();
            int i = _Hosts.IndexOf(s);
            if (i >= 0)
            {
                s = _Names[i];
            }
            _View.SetValue(s);
        }

        public override bool IsComboBoxNeeded()
        {
            return true;
        }

        private void InitNames()
        {
            // Runs only once. AddRange throws on a null list, so the provider must return both
            // lists at this point.
            if (_Names == null)
            {
                _Names = new List<string>();
                _Names.AddRange(_ProvType.GetApiServerNamesCasesOrNull());

                _Hosts.AddRange(_ProvType.GetApiServerUrlCasesOrNull());
                // When there are fewer names than hosts, the names are dropped and the URLs
                // themselves are shown. This keeps index i of _Names matching index i of _Hosts.
                if (_Names.Count < _Hosts.Count)
                {
                    _Names.Clear();
                    _Names.AddRange(_Hosts);
                }
            }
        }

        public override List<string> GetItemsList(out int selected)
        {
            InitNames();
            int i = _ProvType != null ? _Hosts.IndexOf(_ProvType.GetApiServerUrlOrNull()) : -1;
            selected = -1;

            List<string> list = _Names;

            // On every platform except Windows_ProgDVB an "Edit" entry is prepended. Positions in
            // the returned list are then one higher than the same entries in _Names.
            if (TALSALIA.Customization.GlobalCPC.CpcPlatform != TALSALIA.Customization.ECpcPlatform.Windows_ProgDVB)
            {
                list = new List<string>();
                list.Add(g.GetString("Edit"));
                list.AddRange(_Names);
            }
            return list;
        }

        public override EApplyDialogResult OnOK()
        {
            string s = GetValueFromUI();

            // IndexOf finds the first match, so of two equal names the first host wins. Text that
            // is not among the names is kept as typed.
            int i = _Names.IndexOf(s);
            if (i >= 0)
            {
                s = _Hosts[i];
            }

            // Unlike SimpleHostEditor, no trailing slash is removed here.
            if (s.IndexOf("://") < 0)
            {
                s = "http://" + s;
            }

            if (_ProvType.GetApiServerUrlOrNull() == s)
            {
                return EApplyDialogResult.NoChanged;
            }
            else
            {
                _ProvType.SetApiServerUrl(s);
                return EApplyDialogResult.Changed;
            }
        }
    }
}
