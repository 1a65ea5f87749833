/*
 * Settings page for a dish positioner. The constructor fills a USALS checkbox, country and city
 * combo boxes, longitude and latitude fields and a delay control from the DVB engine settings and
 * the common ini. Toggling USALS shows or hides the location controls. ApplyOptions always saves
 * the country and city names to the ini. It writes and reapplies the engine settings only when the
 * delay, the enabled flag or a coordinate changed.
 */
using System;
using System.Text;
using TALSALIA;
using Tools;

namespace UIC.DialogPanels.TVSourcesDlgPanels.ProvidersDlg.DVB
{
    public class PositionerProperties : BaseDlgPanel
    {
        UIC.UIElementModels.CheckBox.BaseModel2 _Usals;
        UIC.UIElementModels.ComboBox.UsalsCountrys _Country;
        UIC.UIElementModels.ComboBox.UsalsCity _City;
        UIC.UIElementModels.IDivLineView _Div0;
        UIC.UIElementModels.NumberUpDownPanel.PositionerDelay _PositionerDelay;

        const string INI_KEY = "Usals";
        public PositionerProperties(ContextParams cp, DlgPanelInitParams imps)
            : base(cp)
        {
            var usals = TALSALIA.Engines.Settings.EnginesSettings.DVBEngine.m_Usals;

            var creator = cp.Creator;
            _Usals = new UIC.UIElementModels.CheckBox.BaseModel2(this, "USALS", usals.m_bEnabled);

            // The city combo box is built over the country one, and the country is initialised
            // before the city.
            _Country = new UIC.UIElementModels.ComboBox.UsalsCountrys(this);
            _City = new UIC.UIElementModels.ComboBox.UsalsCity(this, _Country);
            _Country.Init(TALSALIA.Engines.Settings.CpcEnginesOptions.CommonIni.ReadString(INI_KEY, "Country", ""));
            _City.InitCity(TALSALIA.Engines.Settings.CpcEnginesOptions.CommonIni.ReadString(INI_KEY, "City", ""));
            // Coordinates are shown by scaling by 1000 and truncating to int before formatting;
            // for example, 50.4567 becomes 50456 for L1000toString.
            _City._Longitude = new UIC.UIElementModels.TextBoxModel(this, creator.RootGroup, Loc.g.GetString("Longitude"), UIC.UIElementModels.ComboBox.UsalsCity.L1000toString((int)(usals.m_Longitude * 1000)), "long");
            _City._Latitude = new UIC.UIElementModels.TextBoxModel(this, creator.RootGroup, Loc.g.GetString("Latitude"), UIC.UIElementModels.ComboBox.UsalsCity.L1000toString((int)(usals.m_Latitude * 1000)), "lat");

            _Usals.Changed += _Usals_Changed;
            _Div0 = UIC.UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(creator.RootGroup);
            _PositionerDelay = new UIC.UIElementModels.NumberUpDownPanel.PositionerDelay(this, creator.RootGroup);

            UpdateUsalsVisible();
        }
        public override string GetCaption()
        {
            return Loc.g.GetString("Positioner");
        }
        /// <summary>
        /// Every location control follows the checkbox's current UI value, not the saved setting.
        /// </summary>
        void UpdateUsalsVisible()
        {
            var bCountry = _Usals.GetValueFromUI();
            _Div0.IDivLineView_SetVisible(bCountry);
            _Country.SetVisible(bCountry);
            _City.SetVisible(bCountry);
            _City._Latitude.SetVisible(bCountry);
            _City._Longitude.SetVisible(bCountry);
        }
        private void _Usals_Changed(bool v)
        {
            UpdateUsalsVisible();
            // The page owner is told to lay out again after the visibility change.
            Creator.LeftMenuPageOwnerApi.ILeftMenuPageOwnerApi_UpdateAfterVisibleChange();
        }

        /// <summary>
        /// Coordinates closer than 0.1 count as unchanged: 50.03 and 50.10 differ by 0.07 and
        /// trigger no rebuild.
        /// </summary>
        bool IsSame(double v1, double v2)
        {
            return (Math.Abs(v1 - v2) < 0.1);
        }
        public override EApplyDialogResult ApplyOptions()
        {
            TALSALIA.Engines.Settings.CpcEnginesOptions.CommonIni.WriteString(INI_KEY, "City", _City.GetUIValue());
            TALSALIA.Engines.Settings.CpcEnginesOptions.CommonIni.WriteString(INI_KEY, "Country", _Country.GetUIValue());

            var usals = TALSALIA.Engines.Settings.EnginesSettings.DVBEngine.m_Usals;
            // The parsed text is divided by 10000.0 to get the value kept in the settings.
            double Latitude = MyStrings.SafeToDouble2(_City._Latitude.GetValueFromUI(), 4) / 10000.0;
            double Longitude = MyStrings.SafeToDouble2(_City._Longitude.GetValueFromUI(), 4) / 10000.0;

            // OnOK on the delay control is evaluated first and on every apply, regardless of the
            // other checks.
            bool bNeedRebuild = (_PositionerDelay.OnOK() != EApplyDialogResult.NoChanged);
            bNeedRebuild |= (usals.m_bEnabled != _Usals.GetValueFromUI());
            bNeedRebuild |= (!IsSame(Latitude, usals.m_Latitude));
            bNeedRebuild |= (!IsSame(Longitude, usals.m_Longitude));

            // Settings are written and reapplied only when something differs, so an unchanged page
            // returns NoChanged without touching the engine.
            if (bNeedRebuild)
            {
                usals.m_Latitude = Latitude;
                usals.m_Longitude = Longitude;
                usals.m_bEnabled = _Usals.GetValueFromUI();

                TALSALIA.Engines.Settings.EnginesSettings.DVBEngine.Save();
                TALSALIA.Engines.Settings.ProgDvbEngineSettings.ApplySettings2();
            }
            if (bNeedRebuild == false)
            {
                return EApplyDialogResult.NoChanged;
            }

            return EApplyDialogResult.Changed;
        }

    }
}
