/*
 * Button for one port slot of a TV source item. Its caption is "#" plus the 1-based slot number,
 * optionally followed by the caption of the satellite set on that port. Clicking it opens LNB
 * properties for the slot and first creates an Lnb if the slot is empty.
 */
using System.Text;
using UIC.DialogPanels;
using TALSALIA.Customization;
using static TALSALIA.Loc;
using Providers.Satellite.Objects;
using Providers;

namespace UIC.UIElementModels
{
    class TvSourceItem : ButtonModel
    {
        Providers.TvSourceItem _ParentItem;
        int _Index;

        public TvSourceItem(BaseDlgPanel context, IGroup group, Providers.TvSourceItem ParentItem, int index)
            : base(context, group, "", ParentItem.GetPort(index) == null?"":ParentItem.GetPort(index).GetToolTip(), null, false, false)
        {
            _ParentItem = ParentItem;
            _Index = index;
            SetCaption(GetCaption(_ParentItem.GetPort(index)));
        }

        private string GetCaption(Providers.TvSourceItem it)
        {
            // Index 0 gives "#1 ", with a trailing space that stays even when nothing is appended.
            string st = string.Format("#{0} ", _Index + 1);
            // Only when this customization flag is on does the caption show the satellite on port
            // 0, or the localized "None" when the slot or that port is empty or not a
            // SatellitePosition.
            if (CpcEnginesCustomManager.Current.GetDefault_BoolValue(ECpcBool.Vostok_RequestSatelitteForLNB))
            {
                if (it != null)
                {
                    Providers.TvSourceItem sp = it.GetPort(0);
                    if ((sp != null) && (sp is SatellitePosition))
                        return st + ((SatellitePosition)sp).GetCaption();
                }
                return st + g.GetString("None");
            }
            else
                return st;
        }

        public override void OnClick()
        {
            DlgPanelInitParams p = new DlgPanelInitParams();
            // An empty slot gets a new Lnb owned by the parent item, so the properties page always
            // has an object to edit.
            if (_ParentItem.GetPort(_Index) == null)
            {
                _ParentItem.SetPort(_Index, new Providers.Satellite.Objects.Lnb(_ParentItem));
            }
            p.TvSourceItem = _ParentItem.GetPort(_Index);

            _Context.OwnerAppWindow.IUIMainApi_SwitchMode(LeftSide.ELeftSideMode.LnbProperties, RightSide.ERightSideMode.NoneExtOrRadio, p);
            // Only on the Windows_ProgDVB platform is the caption refreshed after the switch, so
            // it shows the satellite now set on the port.
            if (GlobalCPC.CpcPlatform == ECpcPlatform.Windows_ProgDVB)
            {
                SetCaption(GetCaption(_ParentItem.GetPort(_Index)));
            }
        }
    }
}
