/*
 * Settings panel for a media client provider. It edits host, port and password, and
 * ApplyProviderParams copies them back unchanged, except that the port text goes through
 * MyStrings.SafeToInt. It always reports a change.
 */
using static TALSALIA.Loc;
using Providers;

namespace UIC.DialogPanels.TVSourcesDlgPanels.ProvidersDlg
{
	public class ProgMediaClientProperties : BaseProviderProperties
	{
		private UIElementModels.TextBoxModel _Host = null;
		private UIElementModels.TextBoxModel _Port = null;
		private UIElementModels.PasswordModel _Password = null;

		public ProgMediaClientProperties(BaseDlgPanel.ContextParams cp, DlgPanelInitParams imps) : base(cp, imps)
		{
			if (imps.Provider != null)
			{
				// The cast throws if the passed provider is not a ProgMediaClientProvider, because
				// the constructor needs its fields right away.
				_Provider = (ProgMediaClientProvider)imps.Provider;
				_ResultAction = imps.ResultAction;
			}

			ProgMediaClientProvider ip = _Provider as ProgMediaClientProvider;
			_Host = new UIElementModels.TextBoxModel(this, Creator.RootGroup, g.GetString("Host"), ip.m_Url, "Options_Host");
			_Port = new UIElementModels.TextBoxModel(this, Creator.RootGroup, g.GetString("Port"), ip.m_Port.ToString(), "Options_Port");
			_Password = new UIElementModels.PasswordModel(this, Creator.RootGroup, UIElementModels.PasswordModel.EType.Single, ip.m_Password);

			new UIElementModels.LabelModel(this, Creator.RootGroup, g.GetString("Media client TooltipText"));
			AddStatusLine();
		}

		/// <summary>
		/// Only the port and password boxes get a fixed minimum width; the host box keeps its
		/// default.
		/// </summary>
		public override void AfterCreateLeftPanel()
		{
			if (_Password != null)
			{
				_Password.SetMinWidthID(UIElementModels.ESetMinWidthIDParam.TextBoxWidth);
			}

			if (_Port != null)
			{
				_Port.SetMinWidthID(UIElementModels.ESetMinWidthIDParam.TextBoxWidth);
			}
		}

		protected override bool ApplyProviderParams()
		{
			ProgMediaClientProvider ip = _Provider as ProgMediaClientProvider;
			ip.m_Url = _Host.GetValueFromUI();
			ip.m_Port = Tools.MyStrings.SafeToInt(_Port.GetValueFromUI());
			ip.m_Password = _Password.GetValueFromUI();
			return true;
		}
	}
}
