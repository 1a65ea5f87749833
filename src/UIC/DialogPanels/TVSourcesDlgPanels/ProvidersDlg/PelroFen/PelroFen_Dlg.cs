/*
 * Two combo-box models let the user pick a server and a bitrate quality for a PelroFen provider.
 * Each keeps an array of allowed enum values and fills the popup with their captions in array
 * order. On OK it maps the chosen caption back to an enum value by comparing it with each value's
 * caption. The provider field is written and ChangedNeedRefreshChannel returned only when the
 * value differs; otherwise NoChanged is returned.
 */
using System.Collections.Generic;
using System.Text;

namespace UIC.DialogPanels.TVSourcesDlgPanels.ProvidersDlg.PelroFen
{
    class Server : UIC.UIElementModels.ComboBox.BaseModel
    {
        private Providers.PelroFenProvider _Provider;
        /// <summary>
        /// The order of this array is the order of the popup entries.
        /// </summary>
        private Providers.PelroFenProvider.EServers[] commands =
        {
            Providers.PelroFenProvider.EServers.SRV_0_Default,
            Providers.PelroFenProvider.EServers.SRV_1_Germany,
            Providers.PelroFenProvider.EServers.SRV_2_Czech,
            Providers.PelroFenProvider.EServers.SRV_3_Germany,
            Providers.PelroFenProvider.EServers.SRV_4_Spain,
            Providers.PelroFenProvider.EServers.SRV_5_Netherlands,
            Providers.PelroFenProvider.EServers.SRV_6_France
        };

        public Server(BaseDlgPanel a, Providers.PelroFenProvider item) : base(a)
        {
            _Provider = item;
            CreateView(a);
        }

        /// <summary>
        /// The current value is shown as the caption of the provider's stored server.
        /// </summary>
        protected override string GetValue()
        {
            return GetCaption(_Provider._Server);
        }
        protected override string GetValueName()
        {
            return "Prov_Server";
        }
        protected override string GetCaption()
        {
            return TALSALIA.Loc.g.GetString("Server");
        }

        /// <summary>
        /// Matching is by caption text, so captions must be unique; the two Germany servers differ
        /// by "(1)" and "(2)". A caption matching no entry leaves the provider unchanged.
        /// </summary>
        public override EApplyDialogResult OnOK()
        {
            string caption = GetValueFromUI();
            foreach (var item in commands)
            {
                if (caption == this.GetCaption(item))
                {
                    if (_Provider._Server != item)
                    {
                        _Provider._Server = item;
                        return EApplyDialogResult.ChangedNeedRefreshChannel;
                    }
                }
            }
            return EApplyDialogResult.NoChanged;
        }
        /// <summary>
        /// current is set to the list index an entry is about to take when its caption equals
        /// currentValue, e.g. France selected gives 6 on an empty list; if none matches, current
        /// keeps its incoming value.
        /// </summary>
        public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
        {
            foreach (var command in commands)
            {
                string caption = this.GetCaption(command);
                if (caption == currentValue)
                    current = list.Count;
                list.Add(caption);
            }
        }
        /// <summary>
        /// Captions are fixed strings; only the fallback for a value not listed is localized.
        /// </summary>
        private string GetCaption(Providers.PelroFenProvider.EServers cmd)
        {
            switch (cmd)
            {
                case Providers.PelroFenProvider.EServers.SRV_0_Default: return "Default";
                case Providers.PelroFenProvider.EServers.SRV_1_Germany: return "Germany(1)";
                case Providers.PelroFenProvider.EServers.SRV_2_Czech: return "Czech";
                case Providers.PelroFenProvider.EServers.SRV_3_Germany: return "Germany(2)";
                case Providers.PelroFenProvider.EServers.SRV_4_Spain: return "Spain";
                case Providers.PelroFenProvider.EServers.SRV_5_Netherlands: return "Netherlands";
                case Providers.PelroFenProvider.EServers.SRV_6_France: return "France";
            }
            return TALSALIA.Loc.g.GetString("None");
        }
    }
    /// <summary>
    /// Same pattern as Server, applied to the provider's _Quality with two choices.
    /// </summary>
    class Quality : UIC.UIElementModels.ComboBox.BaseModel
    {
        private Providers.PelroFenProvider _Provider;
        private Providers.PelroFenProvider.EQuality[] commands =
        {
            Providers.PelroFenProvider.EQuality.Middle,
            Providers.PelroFenProvider.EQuality.Origenal
        };

        public Quality(BaseDlgPanel a, Providers.PelroFenProvider item) : base(a)
        {
            _Provider = item;
            CreateView(a);
        }

        protected override string GetValue()
        {
            return GetCaption(_Provider._Quality);
        }
        protected override string GetValueName()
        {
            return "Prov_Quality";
        }
        protected override string GetCaption()
        {
            return TALSALIA.Loc.g.GetString("Bitrate");
        }

        public override EApplyDialogResult OnOK()
        {
            string caption = GetValueFromUI();
            foreach (var item in commands)
            {
                if (caption == this.GetCaption(item))
                {
                    if (_Provider._Quality != item)
                    {
                        _Provider._Quality = item;
                        return EApplyDialogResult.ChangedNeedRefreshChannel;
                    }
                }
            }
            return EApplyDialogResult.NoChanged;
        }
        /// <summary>
        /// With Origenal selected and an empty list, current becomes 1.
        /// </summary>
        public override void OpenPopupMenuHelper(string currentValue, List<string> list, ref int current)
        {
            foreach (var command in commands)
            {
                string caption = this.GetCaption(command);
                if (caption == currentValue)
                    current = list.Count;
                list.Add(caption);
            }
        }
        private string GetCaption(Providers.PelroFenProvider.EQuality cmd)
        {
            switch (cmd)
            {
                case Providers.PelroFenProvider.EQuality.Middle: return "Middle";
                case Providers.PelroFenProvider.EQuality.Origenal: return "Origenal";
            }
            return TALSALIA.Loc.g.GetString("None");
        }
    }
}
