/*
 * Edits the login, password, server and quality of a PelroFenProvider. ApplyProviderParams stores
 * trimmed credentials on the provider, lets the server and quality controls commit, and reports
 * whether anything changed.
 */
using System;
using System.Text;
using UIC.AppWindows;
using UIC.DialogPanels.TVSourcesDlgPanels.Helpers;
using UIC.UIElementModels;
using UIC.UIElementModels.TextBox;
using UIC.UIElementModels.CheckBox;
using TALSALIA.Customization;
using Providers;
using static TALSALIA.Loc;

namespace UIC.DialogPanels.TVSourcesDlgPanels.ProvidersDlg
{
    public class PelroFenPropertiesM3U : BaseProviderProperties
    {
        TextBoxModel _Login;
        PasswordModel _Password;
        ProvidersDlg.PelroFen.Server _Server;
        ProvidersDlg.PelroFen.Quality _Quality;

        public PelroFenPropertiesM3U(ContextParams cp, DlgPanelInitParams imps): base(cp, imps)
        {
            PelroFenProvider prov = (PelroFenProvider)_Provider;
            // Both credential boxes start from the values stored on the provider.
            _Login = new TextBoxModel(this, Creator.RootGroup, g.GetString("Login"), prov._Login, "Options_Login");
            _Password = new PasswordModel(this, Creator.RootGroup, PasswordModel.EType.Single, prov._Password);
            UIC.UIElementModels.UIElementModelsViewCreator.Factory.CreateDivLiveView(Creator.RootGroup);
            _Server = new PelroFen.Server(this, prov);
            _Quality = new PelroFen.Quality(this, prov);

            AddStatusLine();
        }

        /// <summary>
        /// Метод ApplyProviderParams() - сохранения параметров диалога - возвращает флаг bChange - если изменились или нет 
        /// </summary>
        protected override bool ApplyProviderParams()
        {
            PelroFenProvider prov = (PelroFenProvider)_Provider;
            // Computed from the untrimmed box text against the stored values before they are
            // overwritten.
            bool bChange = prov._Login != _Login.GetValueFromUI() || prov._Password != _Password.GetValueFromUI();
            prov._Login = _Login.GetValueFromUI().Trim();
            prov._Password = _Password.GetValueFromUI().Trim();
            // Server and quality are committed in separate checks, so both run even once bChange
            // is true.
            if(_Server.OnOK() != EApplyDialogResult.NoChanged)
            {
                bChange = true;
            }
            if (_Quality.OnOK() != EApplyDialogResult.NoChanged)
            {
                bChange = true;
            }

            return bChange;
        }
    }
}
