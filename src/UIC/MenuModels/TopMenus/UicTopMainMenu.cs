using TALSALIA.Customization;
using UIC.AppWindows;
using UIC.MenuModels.TopMenus;
using UIC.PlatformDepended;

namespace UIC.TopMenu
{
	/// <summary>
	/// Base of the window's main menu bar. In full screen the bar hides and comes back while the
	/// pointer is near the top edge.
	/// </summary>
	public abstract class UicTopMainMenu : ITopMainMenu
	{
		/// <summary>The OS gives the app a header area (desktop windows).</summary>
		public static bool IsGoodOS4AppHeader
		{
			get
			{
				var p = GlobalCPC.CpcPlatform;
				return p == ECpcPlatform.Windows_WinUI3 || p == ECpcPlatform.macOS || p == ECpcPlatform.iOS_Mac;
			}
		}

		/// <summary>Popup menus can open over the views (desktop windows).</summary>
		public static bool IsGoodForContextMenuOverSelfMaui
		{
			get { return IsGoodOS4AppHeader; }
		}

		/// <summary>The window shows the menu in its own header.</summary>
		public static bool IsAppHeaderPossible(AppWindow wnd)
		{
			return wnd != null && IsGoodOS4AppHeader && (GlobalCPC.CpcPlatform == ECpcPlatform.Windows_WinUI3 || Options.bShowAppMenuHeader);
		}

		public AppWindow OwnerAppWindow;
		protected RootTopMainMenu.ECase _Case = RootTopMainMenu.ECase.Normal;
		protected MainMenuVisibleController _MainMenuVisibleController;

		protected bool IsChannelListPresent
		{
			get { return OwnerAppWindow.ChannelListState != null; }
		}

		protected UicTopMainMenu(AppWindow wnd)
		{
			OwnerAppWindow = wnd;
			_MainMenuVisibleController = new MainMenuVisibleController(this);
		}

		public virtual void OnMouseMove(double y) { }
		public virtual void ClickInMiddlePanel() { }
		public virtual void OnMainMenuSubMenuClick() { }
		public virtual void RefreshMainMenu() { }
		public virtual void SetVisible(bool visible) { }
		public virtual void OnDestroy() { }
		public virtual bool IsSomeSubMenusOpened() { return false; }

		/// <summary>
		/// Shows the bar in a normal window; in full screen only while the pointer is within the
		/// top zone.
		/// </summary>
		public class MainMenuVisibleController
		{
			UicTopMainMenu _Owner;
			bool? _Visible;

			public MainMenuVisibleController(UicTopMainMenu owner) { _Owner = owner; }

			public void AfterInit()
			{
				Update(double.MaxValue);
			}

			public void OnMouseMove(double y)
			{
				Update(y);
			}

			void Update(double y)
			{
				var api = _Owner.OwnerAppWindow.PlatformDependedWindowApi;
				bool full = api != null && api.IAppMainWindow_GetFullscreenMode() != EAppMainWindowFullScreenMode.Normal;
				bool v = !full || y <= Dimentions.ToolBarButtonSize;
				if (_Visible != v)
				{
					_Visible = v;
					_Owner.SetVisible(v);
				}
			}
		}
	}
}
