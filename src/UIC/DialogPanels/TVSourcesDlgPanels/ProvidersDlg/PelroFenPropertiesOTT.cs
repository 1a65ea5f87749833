/*
 * Edits the login and password of an OTT provider. These are held on the provider type returned by
 * GetProviderType rather than on the provider itself.
 */
using System;
using System.Text;
using UIC.AppWindows;
using UIC.DialogPanels.TVSourcesDlgPanels.Helpers;
using UIC.UIElementModels;
using UIC.UIElementModels.TextBox;
using UIC.UIElementModels.CheckBox;
using Providers;
using TALSALIA.Customization;
using static TALSALIA.Loc;

namespace UIC.DialogPanels.TVSourcesDlgPanels.ProvidersDlg
{
    /// <summary>
    /// Класс PelroFenPropertiesOTT - панель параметров OTT
    /// </summary>
    public class PelroFenPropertiesOTT : BaseProviderProperties
    {
        TextBoxModel _Login;
        PasswordModel _Password;

        public PelroFenPropertiesOTT(ContextParams cp, DlgPanelInitParams imps) : base(cp, imps)
        {
            // A direct cast, so a provider whose type is not an OTTBaseProviderType throws here.
            Providers.OTTBase.OTTBaseProviderType type = (Providers.OTTBase.OTTBaseProviderType)_Provider.GetProviderType();

            _Login = new TextBoxModel(this, Creator.RootGroup, g.GetString("Login"), type.m_Login, "Options_Login");
            _Password = new PasswordModel(this, Creator.RootGroup, PasswordModel.EType.Single, type.m_Password);

            AddStatusLine();
        }
        /// <summary>
        /// Метод ApplyProviderParams() - сохранения параметров диалога - возвращает флаг bChange - если изменились или нет 
        /// </summary>
        protected override bool ApplyProviderParams()
        {
            Providers.OTTBase.OTTBaseProviderType type = (Providers.OTTBase.OTTBaseProviderType)_Provider.GetProviderType();

            // Compared before the trimmed values overwrite the stored ones.
            bool bChange = type.m_Login != _Login.GetValueFromUI() || type.m_Password != _Password.GetValueFromUI();

            type.m_Login = _Login.GetValueFromUI().Trim();
            type.m_Password = _Password.GetValueFromUI().Trim();

            return bChange;
        }
    }
}
