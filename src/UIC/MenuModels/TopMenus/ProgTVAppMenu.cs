using TALSALIA.Customization;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.RightSide;

namespace UIC.MenuModels.TopMenus
{
	/// <summary>
	/// Menu entries that depend on the application edition and host.
	/// </summary>
	public static class ProgTVAppMenu
	{
		/// <summary>
		/// True when the app runs inside the host program, whose own menu holds the window entries.
		/// </summary>
		public static bool UseProgTVMenu
		{
			get { return GlobalCPC.CpcPlatform == ECpcPlatform.Windows_ProgDVB; }
		}

		/// <summary>
		/// Adds the upgrade entry (opening the purchases page) when the edition is not the
		/// professional one and the customization shows it.
		/// </summary>
		public static void AddUpgradeToProfessionalIfNeed(UicMenuItemList menu)
		{
			if (Options.IsProVersion() || Manager.Current.IsHide(BaseCustom.EHideFlags.UpgradeToProfessional))
				return;
			var wnd = menu.OwnerAppWindow;
			menu.AddProcItem(Loc.GetUpgradeToPro(), () => wnd.IUIMainApi_SwitchMode(ELeftSideMode.PurchasesDlg, ERightSideMode.NoChange, new DlgPanelInitParams()));
		}
	}
}
