using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using NoPCL;
using PriroRel.FtvAppWindows.FtvTopMainMenu;
using PriroRel.MainForm;
using UIC.LeftSide;
using UIC.PlatformDepended;
using UIC.TopMenu;
using UIC.UIElementModels;

namespace PriroRel.FtvAppWindows.AppHeaderTopMenu
{
	/// <summary>
	/// The app header of the desktop window: the main menu bar, the playback buttons and volume
	/// of the TV mode, and the window buttons, in the top row of the window. While it exists it is
	/// the window's top menu and app header API; in full screen it shows only when the pointer is
	/// near the top.
	/// </summary>
	public class TopMenuAppHeader : UicTopMainMenu, IAppWindowHeader
	{
		readonly Grid _Root = new MyViews.DefaultFrameworkGrid("AppHeader") { HorizontalOptions = LayoutOptions.Fill };
		readonly MyTopMenuBar _MenuBar;
		readonly AppHeaderTvModeButtons _TvModeButtons = new AppHeaderTvModeButtons();
		readonly WindowHeaderButtons _WindowButtons;
		readonly List<SimpleEventHandler> _VisibleEvents = new List<SimpleEventHandler>();

		public TopMenuAppHeader(PanelsLayoutManagerForms layout) : base(layout.OwnerAppWindow)
		{
			_Root.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
			_Root.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
			_Root.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
			if (ProgSharedRes.MyColors.RadioTopPanel != null)
				_Root.BackgroundColor = ProgSharedRes.MyColors.RadioTopPanel;
			_MenuBar = new MyTopMenuBar(OwnerAppWindow) { VerticalOptions = LayoutOptions.Center };
			_Root.GridAdd(_MenuBar, 0, 0);
			_TvModeButtons.Create(OwnerAppWindow);
			_Root.GridAdd(_TvModeButtons.RootView, 1, 0);
			_WindowButtons = new WindowHeaderButtons(false, false, OwnerAppWindow, true);
			if (_WindowButtons._WindowHeaderButtons != null)
				_Root.GridAdd(_WindowButtons._WindowHeaderButtons, 2, 0);
			layout.RootLayout.GridAdd(_Root, 0, 0);
			OwnerAppWindow.TopMainMenuApi = this;
			OwnerAppWindow.AppWindowHeaderApi = this;
			_TvModeButtons.AfterCreate();
			RefreshMainMenu();
			_MainMenuVisibleController.AfterInit();
		}

		public void OnDisableAppHeader(PanelsLayoutManagerForms layout)
		{
			layout.RootLayout.Children.Remove(_Root);
			if (OwnerAppWindow.TopMainMenuApi == this)
				OwnerAppWindow.TopMainMenuApi = new NoTopMainMenu();
			if (OwnerAppWindow.AppWindowHeaderApi == this)
				OwnerAppWindow.AppWindowHeaderApi = new NoAppWindowHeader();
			OnDestroy();
			RaiseVisible();
		}

		public void SetAppCaption(string title)
		{
			_MenuBar.SetAppCaptionIsSingle(title);
		}

		public override void RefreshMainMenu()
		{
			_MenuBar.RefreshMainMenu(_Case, IsChannelListPresent);
		}

		public override void OnMouseMove(double y)
		{
			_MainMenuVisibleController.OnMouseMove(y);
		}

		public override void SetVisible(bool visible)
		{
			FromOSD_SetVisible(visible);
		}

		public override void OnDestroy()
		{
			_TvModeButtons.OnDestroy();
			_WindowButtons.OnDestroy();
		}

		void RaiseVisible()
		{
			foreach (var ev in _VisibleEvents.ToArray())
				ev();
		}

		public bool IsPossible() => true;
		public bool IsVisible() => _Root.IsVisible;
		public double GetHeight() => _Root.IsVisible ? (_Root.Height > 0 ? _Root.Height : UIC.Dimentions.ToolBarButtonSize) : 0;

		public bool FromOSD_SetVisible(bool visible)
		{
			if (_Root.IsVisible != visible)
			{
				_Root.IsVisible = visible;
				RaiseVisible();
			}
			return true;
		}

		public bool OnMenuButton(MenuEventParams menuEventParams) => false;

		public void OnAppWindowSize(double width, double height)
		{
			_TvModeButtons.OnUpdateFontSize();
		}

		public void AddVisibleEvent(SimpleEventHandler ev)
		{
			if (ev != null && !_VisibleEvents.Contains(ev))
				_VisibleEvents.Add(ev);
		}

		public void RemoveVisibleEvent(SimpleEventHandler ev)
		{
			_VisibleEvents.Remove(ev);
		}

		public void ResetBackButtonApi()
		{
		}

		public IGroup GetGroupForButtons() => _TvModeButtons.PanelButtonsGroup;
	}
}
