/*
 * Page that lists every known satellite position with its alias for one LNB, which is passed in as
 * imps.ObjectParam. ApplyOptions writes the aliases back as a flat list of pairs, position then
 * alias; for example, positions 10 and 20 give [10, a1, 20, a2]. It always returns NoChanged.
 */
using System.Collections.Generic;
using System.Text;
using BaseTypes;
using TALSALIA;
using Providers.Satellite;
using Providers.Satellite.Objects;
using Providers.Satellite.TranspondersBase;
using UIC.UIElementModels;

namespace UIC.DialogPanels.TVSourcesDlgPanels.ProvidersDlg.DVB
{
    class SatelliteListProperties : BaseDlgPanel
    {
        Providers.Satellite.Objects.Lnb _Lnb;

        public SatelliteListProperties(ContextParams cp, DlgPanelInitParams imps)
            :base(cp)
        {
            // imps must carry an Lnb, because the constructor reads its alias for each position.
            _Lnb = (Providers.Satellite.Objects.Lnb)imps.ObjectParam;

            foreach (var sat in MuxTablesManager._m.GetSatNames())
            {
                var position = sat.Key;
                var item = new UIC.UIElementModels.SatPositionItemModel(this, position, sat.Value, _Lnb.GetAliasForPosition(position));
                _SatPositionsModels.Add(item);
            }

        }
        public override EApplyDialogResult ApplyOptions()
        {
            List<int> aliases = new List<int>();
            var bChanged = EApplyDialogResult.NoChanged;

            foreach (var item in _SatPositionsModels)
            {
                var alias = item.GetAlias();
                aliases.Add(item._Position);
                aliases.Add(alias);
            }
            _Lnb.SetPositionsList(aliases);

            return bChanged;
        }
        public override string GetCaption()
        {
            return Loc.g.GetString("Satellite positions");
        }
        /// <summary>
        /// Initialised as a field, so it exists before the constructor body adds items to it.
        /// </summary>
        List<SatPositionItemModel> _SatPositionsModels = new List<SatPositionItemModel>();
    }
}
