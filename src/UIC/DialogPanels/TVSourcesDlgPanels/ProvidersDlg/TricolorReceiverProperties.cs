/*
 * Settings panel for a receiver provider with one host field, filled with a fixed default when the
 * stored host is empty. The second custom button saves the host and switches the app to channel
 * searching for this provider.
 */
using static TALSALIA.Loc;
using Providers;

namespace UIC.DialogPanels.TVSourcesDlgPanels.ProvidersDlg
{
	public class TricolorReceiverProperties : BaseProviderProperties
	{
		private UIElementModels.UrlPanelModel _UrlBox;

		public TricolorReceiverProperties(BaseDlgPanel.ContextParams cp, DlgPanelInitParams imps) : base(cp, imps)
		{
			TricolorTVProvider ip = _Provider as TricolorTVProvider;

			_UrlBox = new UIElementModels.UrlPanelModel(this, Creator.RootGroup, g.GetString("Host"), string.IsNullOrEmpty(ip.m_Host) ? "192.168.0.100" : ip.m_Host, "", "Options_URL", null, null, true, "m3u:m3u8:xspf:json");
			AddStatusLine();
		}

		/// <summary>
		/// The panel title is the provider's own caption.
		/// </summary>
		public override string GetCaption()
		{
			return _Provider.GetCaption();
		}

		protected override bool ApplyProviderParams()
		{
			string sValue = _UrlBox.GetValueFromUI();
			(_Provider as TricolorTVProvider).m_Host = sValue;
			return true;
		}

		/// <summary>
		/// The host must be saved before the mode switch, because the search reads the provider.
		/// The provider type is registered before the switch.
		/// </summary>
		public override bool DoSecondCustomButton()
		{
			ApplyProviderParams();

			DlgPanelInitParams imps = new DlgPanelInitParams();
			imps.Provider = _Provider;

			ProvidersManager.AddNewProviderTypeBeforeAction(_Provider.GetProviderType());
			OwnerAppWindow.IUIMainApi_SwitchMode(UIC.LeftSide.ELeftSideMode.ChannelSearching, UIC.RightSide.ERightSideMode.NoneNone, imps);

			return true;
		}
	}
}
