/*
 * Builds and reads back the tuner-position part of a DVB provider settings page. Init picks the
 * controls by tuner type. For satellite, it finds or creates the LNB and adds the satellite combo
 * box, LNB type, three LOF fields and, on Win32 platforms, an LNB power box. For ATSC, terrestrial
 * and cable, it adds one transponder-list combo box. GetParametersFromUI writes the UI values into
 * the LNB or into the tuner's providers, then refreshes every DVB provider from the tree. Init
 * subscribes to a file-update event that BeforeDestroy must remove.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BaseTypes;
using TALSALIA;
using TALSALIA.Customization;
using Providers;
using Providers.Satellite;
using Providers.Satellite.Objects;
using Tools;
using UIC.LeftSide;
using UIC.RightSide;
using UIC.UIElementModels;
using UIC.UIElementModels.CheckBox;
using UIC.UIElementModels.ComboBox;

namespace UIC.DialogPanels.TVSourcesDlgPanels.ProvidersDlg.DVB
{
    class LnbPropertiesHelper
    {
        /// <summary>
        /// Set by Init for the handled tuner types and cleared by Reset; while it is null, no UI
        /// values are read back.
        /// </summary>
        internal UIC.UIElementModels.ComboBox.DVBPosition _PositionComboBox;
        internal Providers.Satellite.Objects.Lnb _Lnb;
        ETunerType _TunerType;
        /// <summary>
        /// Created only on the Windows_ProgDVB platform and null elsewhere.
        /// </summary>
        ButtonModel _TransponderList = null;

        UIC.UIElementModels.ComboBox.LnbType _LnbType;
        UIC.UIElementModels.TextBoxModel _Lof1;
        UIC.UIElementModels.TextBoxModel _LofSwitch;
        UIC.UIElementModels.TextBoxModel _Lof2;
        internal UIC.UIElementModels.CheckBox.LnbPower _Power;
        DvbTunerProviderType _ProviderType;
        Providers.TvSourceItem _ParentTvSourceItem;
        /// <summary>
        /// A negative value means the LNB comes from the lnbIfNoPort argument instead of from a
        /// port of the parent item.
        /// </summary>
        int _PortIndex;

        BaseDlgPanel _Context;

        internal void Init(BaseDlgPanel context, UIC.UIElementModels.IGroup group, ETunerType tunerType, Providers.TvSourceItem ParentTvSourceItem, int portIndex, DvbTunerProviderType pt, Providers.Satellite.Objects.Lnb lnbIfNoPort)
        {
            _Context = context;
            _TunerType = tunerType;
            _ParentTvSourceItem = ParentTvSourceItem;
            _PortIndex = portIndex;
            _ProviderType = pt;
            switch (_TunerType)
            {
                case ETunerType.DVB_S:
                    {
                        // When the port holds something other than an LNB, the LNB is looked for
                        // at port 0 of that object.
                        if (_PortIndex >= 0)
                        {
                            if (_ParentTvSourceItem.GetPort(_PortIndex) != null)
                            {
                                _Lnb = _ParentTvSourceItem.GetPort(_PortIndex) as Lnb;
                                if (_Lnb == null)
                                {
                                    _Lnb = _ParentTvSourceItem.GetPort(_PortIndex).GetPort(0) as Lnb;
                                }
                            }
                        }
                        else
                        {
                            _Lnb = lnbIfNoPort;
                        }
                        // When no LNB is found, a new one is made and stored at port 0 of the
                        // parent item, whatever _PortIndex is.
                        if (_Lnb == null)
                        {
                            _Lnb = new Lnb(_ParentTvSourceItem);
                            _ParentTvSourceItem.SetPort(0, _Lnb);
                        }
                        _PositionComboBox = new UIC.UIElementModels.ComboBox.Satelitte(context, _Lnb, group);
                        // The satellite-positions button appears only off the Windows_ProgDVB
                        // platform, and AddTransponderListIfNeeded adds its button only on it, so
                        // exactly one of the two is shown for satellite.
                        if (TALSALIA.Customization.GlobalCPC.CpcPlatform != ECpcPlatform.Windows_ProgDVB)
                        {
                            new ButtonModel(context, group, Loc.g.GetString("Satellite positions"), "", MoreOnePositionClick);
                        }
                        AddTransponderListIfNeeded(context, group);

                        UIC.UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(group);

                        _LnbType = new UIC.UIElementModels.ComboBox.LnbType(context, _Lnb, group);
                        _LnbType.SetMinWidthID(UIC.UIElementModels.ESetMinWidthIDParam.TextBoxLongWidth);

                        // Stored LOF values are shown divided by 1000 with integer division and
                        // multiplied back on read. For example, 9750000 shows as 9750, and
                        // entering 10600 stores 10600000; any remainder below 1000 is lost after a
                        // round trip.
                        _Lof1 = new UIC.UIElementModels.TextBoxModel(context, group, Loc.g.GetString("LNB_LOF1"), (_Lnb.m_LOF1 / 1000).ToString(), "Lnb_Lof1", null);
                        _LofSwitch = new UIC.UIElementModels.TextBoxModel(context, group, Loc.g.GetString("LNB_Switch"), (_Lnb.m_Switch / 1000).ToString(), "Lnb_Switch", null);
                        _Lof2 = new UIC.UIElementModels.TextBoxModel(context, group, Loc.g.GetString("LNB_LOF2"), (_Lnb.m_LOF2 / 1000).ToString(), "Lnb_Lof2", null);
                        // The LNB type combo box is given the three LOF boxes, so they must be
                        // created before this call.
                        _LnbType.SetLofTexts(_Lof1, _LofSwitch, _Lof2);
                        if (GlobalCPC.IsWin32WindowsCpcPlatform)
                            _Power = new UIC.UIElementModels.CheckBox.LnbPower(context, group, _Lnb);
                    }
                    break;

                case ETunerType.ATSC:
                    {
                        // The provider type's own transponder list ID is used when it has one;
                        // otherwise a new ID with an empty name is made for the tuner's standard.
                        CTransponderListID transponderListID = _ProviderType.GetSingleProviderTransponderID();
                        if (transponderListID == null)
                        {
                            transponderListID = new CTransponderListID(BaseTypes.ETunerType.ATSC, "");
                        }
                        _PositionComboBox = new UIC.UIElementModels.ComboBox.ATSC(context, transponderListID, group);
                        AddTransponderListIfNeeded(context, group);
                    }
                    break;

                case ETunerType.DVB_T:
                // ISDB_T shares the terrestrial branch, and its default ID is created with the
                // DVB_T type.
                case ETunerType.ISDB_T:
                    {
                        CTransponderListID transponderListID = _ProviderType.GetSingleProviderTransponderID();
                        if (transponderListID == null)
                        {
                            transponderListID = new CTransponderListID(BaseTypes.ETunerType.DVB_T, "");
                        }
                        _PositionComboBox = new UIC.UIElementModels.ComboBox.Terristeral2(context, transponderListID, group);

                        AddTransponderListIfNeeded(context, group);
                    }
                    break;

                case ETunerType.DVB_C:
                    {
                        CTransponderListID transponderListID = _ProviderType.GetSingleProviderTransponderID();
                        if (transponderListID == null)
                        {
                            transponderListID = new CTransponderListID(BaseTypes.ETunerType.DVB_C, "");
                        }
                        _PositionComboBox = new UIC.UIElementModels.ComboBox.Cable(context, transponderListID, group);

                        AddTransponderListIfNeeded(context, group);
                    }
                    break;
            }
            // This custom setting hides the position combo box while keeping it in place for
            // reading values back.
            if (CpcEnginesCustomManager.Current.GetDefault_BoolValue(ECpcBool.Vostok_RequestSatelitteForLNB) == false)
            {
                _PositionComboBox.SetVisible(false);
            }
            // Only an instance with a combo box subscribes, so it is refreshed after files are
            // updated. The manager's event keeps this instance referenced until BeforeDestroy
            // unsubscribes.
            if (_PositionComboBox != null)
            {
                ExchangeHub.TaskReportManager._m.OnAfterUpdateFilesEvent += _m_OnAfterUpdateFilesEvent;
            }
        }

        private void _m_OnAfterUpdateFilesEvent()
        {
            if (_PositionComboBox != null)
                _PositionComboBox.Update();
        }
        /// <summary>
        /// Must be called when the page is torn down, so that the event stops calling into this
        /// helper.
        /// </summary>
        internal void BeforeDestroy()
        {
            ExchangeHub.TaskReportManager._m.OnAfterUpdateFilesEvent -= _m_OnAfterUpdateFilesEvent;
        }

        public void HideTranspondersList()
        {
            if (_TransponderList != null)
            {
                _TransponderList.SetVisible(false);
            }
        }
        void AddTransponderListIfNeeded(BaseDlgPanel context, UIC.UIElementModels.IGroup group)
        {
            // The transponder-list button is added only on the Windows_ProgDVB platform and only
            // once a position combo box exists.
            if (TALSALIA.Customization.GlobalCPC.CpcPlatform == ECpcPlatform.Windows_ProgDVB
                && _PositionComboBox != null)
            {
                _TransponderList = new ButtonModel(context, group, Loc.g.GetString("List of transponder"), "", TransponderListClick);
            }
        }

        /// <summary>
        /// Swaps in another provider type and clears the combo box. Afterwards, GetParametersFromUI
        /// reads nothing from the UI but still refreshes providers, and file-update events no
        /// longer refresh anything.
        /// </summary>
        internal void Reset(DvbTunerProviderType pt)
        {
            _ProviderType = pt;
            _PositionComboBox = null;
        }

        internal void GetParametersFromUI()
        {
            if (_PositionComboBox != null)
            {
                // For satellite, the values go into the _Lnb object; _Power is null off Win32
                // platforms and is skipped there.
                if (_TunerType == ETunerType.DVB_S)
                {
                    _LnbType.OnOK();
                    _Lnb.m_LOF1 = MyStrings.SafeToInt(_Lof1.GetValueFromUI()) * 1000;
                    _Lnb.m_Switch = MyStrings.SafeToInt(_LofSwitch.GetValueFromUI()) * 1000;
                    _Lnb.m_LOF2 = MyStrings.SafeToInt(_Lof2.GetValueFromUI()) * 1000;
                    _PositionComboBox.OnOK();
                    if (_Power != null)
                        _Power.OnOK();
                }
                else
                {
                    // For the other tuner types, every provider of the tuner gets the transponder
                    // list ID selected in the combo box.
                    foreach (Provider provider in _ProviderType.GetProvidersOfTuner(EGetProvidersType.All))
                    {
                        ((DvbTunerProvider)provider).SetTransponderID(_PositionComboBox.GetCurrentID());
                    }
                }
            }
            // Runs even without a combo box, so providers always pick up the current tree values;
            // providers that are not DvbTunerProvider are skipped.
            foreach (Provider provider in _ProviderType.GetProvidersOfTuner(EGetProvidersType.All))
            {
                var dvbProvider = (provider as DvbTunerProvider);
                if (dvbProvider != null)
                    dvbProvider.UpdateProviderParamsFromTree();
            }
        }

        /// <summary>
        /// Commits the current satellite choice before switching to the positions page for this
        /// LNB. It refreshes the combo box after the switch call returns, so changed positions show
        /// up.
        /// </summary>
        void MoreOnePositionClick(object sender, EventArgs ev)
        {
            _PositionComboBox.OnOK();

            DlgPanelInitParams ip = new DlgPanelInitParams();
            ip.ObjectParam = _Lnb;
            _Context.OwnerAppWindow.IUIMainApi_SwitchMode(ELeftSideMode.SatPositionsProperties, ERightSideMode.NoneNone, ip);

            _PositionComboBox.Update();
        }
        /// <summary>
        /// Loads the transponders of the selected list for this tuner's device into a new list. It
        /// then opens the transponder list editor on that list, captioned with the list's short
        /// name.
        /// </summary>
        void TransponderListClick(object sender, EventArgs ev)
        {
            var transponderList = new List<TransponderInfo>();

            var transponderListId = _PositionComboBox.GetCurrentID();

            DeviceID deviceID = _ProviderType.GetDeviceID();

            var loadTranspondersListParams = new Providers.Satellite.TranspondersBase.LoadTranspondersListParams(deviceID, transponderListId, transponderList);

            Providers.Satellite.TranspondersBase.MuxTablesManager._m.LoadTranspondersList(loadTranspondersListParams);

            var pars = new UIC.AppWindows.TransponderListEditorParams();
            pars.TransponderList = transponderList;
            pars.DeviceID = deviceID;
            pars.TransponderListID = transponderListId;
            pars.Caption = _PositionComboBox.GetCurrentID().GetShortName();
            var ip = new DlgPanelInitParams();
            ip.ObjectParam = pars;

            _Context.OwnerAppWindow.IUIMainApi_SwitchMode(ELeftSideMode.ProgDVB_TransponderList, ERightSideMode.NoneNone, ip);
        }
    }
}
