/*
 * Arranges the menu panel, the OSD panel, the divider between them and a gradient background
 * inside one grid, and sizes them for each panel mode. The constructor stacks all four views in
 * cell (0,0). UpdateLayout then rebuilds the row and column definitions and moves the views, but
 * only when the mode or the right-menu option has changed. UpdatePanelSizes runs that layout step
 * first and turns the stored menu width fraction into a height or width request. It also sets the
 * shared safe-area paddings in FTVDisplayState, then refreshes the divider and asks the left side
 * and the OSD to apply those paddings. The panel views and the radio buttons panel belong to the
 * PanelsLayoutManagerForms passed in.
 */
namespace PriroRel.MainForm
{
	using TALSALIA;
	using TALSALIA.Customization;
	using Microsoft.Maui.Controls;
	using PriroRel.Code;
	using PriroRel.LeftSideForms;
	using PriroRel.MyViews;
	using System;
	using UIC;
	using UIC.AppWindows;

	internal class LeftSideAndOsdLayoutManager
	{
		private Grid _Grid = new DefaultFrameworkGrid("LeftSideAndOsdLayoutManager.Grid");
		private View _RightChListDescriptionFrame;
		private NativeGradientBackground _Background = new NativeGradientBackground();
		private PanelsLayoutManagerForms PanelsLayout;
		/// <summary>
		/// -1 means no menu width has been applied yet; UpdateLayout resets it so that the next
		/// UpdatePanelSizes sees a changed width for any non-negative fraction and recomputes the
		/// sizes.
		/// </summary>
		private float _LastWidthF = -1f;
		private double MinOsdPanelHeight = -1.0;
		private PanelsLayoutManager.EPLMMode _LastMode;
		private bool _bLastRightMenuMode;
		private bool _LastResizeMode;
		private bool _bInited;

		public Layout LeftMenuAndOsdLayout => this._Grid;

		private View MenuPanel => this.PanelsLayout._LeftPanel.Root2;

		private View OsdPanel => this.PanelsLayout._OsdParentPanel.Root2;

		private View DivPanel => this.PanelsLayout._ResizeDivFrame;

		/// <summary>
		/// Reads and writes the field on PanelsLayout rather than one of its own, so a radio
		/// buttons panel created here is also visible to that manager.
		/// </summary>
		private ButtonsPanelForRadio _ButtonsPanelForRadio { get => this.PanelsLayout._ButtonsPanelForRadio; set => this.PanelsLayout._ButtonsPanelForRadio = value; }

		public UIC.AppWindows.AppWindow OwnerAppWindow => this.PanelsLayout == null ? null : this.PanelsLayout.OwnerAppWindow;

		public LeftSideAndOsdLayoutManager(PanelsLayoutManagerForms p)
		{
			this.PanelsLayout = p;
			this._Background.VerticalOptions = LayoutOptions.FillAndExpand;
			// All views share cell (0,0) until UpdateLayout places them; the order in which they
			// are added sets the stacking, so the background is drawn first and the menu last.
			FrameworkConverter.GridAdd(this._Grid, (View)this._Background, 0, 0);
			FrameworkConverter.GridAdd(this._Grid, this.OsdPanel, 0, 0);
			FrameworkConverter.GridAdd(this._Grid, this.DivPanel, 0, 0);
			FrameworkConverter.GridAdd(this._Grid, this.MenuPanel, 0, 0);
			// Without an OSD no mode-change handler is attached, and the divider is then refreshed
			// only by size updates.
			if (this.OwnerAppWindow.OSD == null)
				return;
			this.OwnerAppWindow.OSD.OnChangeMode += new NoPCL.SimpleEventHandler(this.OSD_OnChangeMode);
		}

		public void AddRightChListDescriptionFrame(View v)
		{
			this._RightChListDescriptionFrame = v;
			// In VideoTop2 the frame is only remembered, not added to the grid; UpdateLayout still
			// sets its cell if the frame is present.
			if (this._LastMode == PanelsLayoutManager.EPLMMode.VideoTop2)
				return;
			FrameworkConverter.GridAdd(this._Grid, v, this._bLastRightMenuMode ? 0 : 2, 0);
		}

		public void RemoveRightChListDescriptionFrame(View v)
		{
			this._RightChListDescriptionFrame = null;
			this._Grid.Children.Remove(v);
		}

		public void SetBackgroundType(
		  NativeGradientBackground.EBackgroundType type,
		  bool force)
		{
			this._Background.SetBackgroundType(type, force);
		}

		public void UpdateLayout(PanelsLayoutManager.EPLMMode mode)
		{
			// Skipped when neither the mode nor Options.RightMenuMode has changed, so the repeated
			// calls from UpdatePanelSizes do not rebuild the grid.
			if (this._LastMode == mode && this._bLastRightMenuMode == Options.RightMenuMode)
				return;
			this._bLastRightMenuMode = Options.RightMenuMode;
			this._LastMode = mode;
			this._LastWidthF = -1f;
			this._Grid.ColumnDefinitions.Clear();
			this._Grid.RowDefinitions.Clear();
			// Size requests of -1 clear the earlier fixed sizes, so the new definitions decide the
			// sizes until UpdatePanelSizes sets them again.
			this.MenuPanel.HeightRequest = -1.0;
			this.MenuPanel.WidthRequest = -1.0;
			this.OsdPanel.HeightRequest = -1.0;
			this.OsdPanel.WidthRequest = -1.0;
			// The radio buttons panel is dropped on every rebuild and is created again only for
			// RadioTop when the OSD buttons belong at the bottom.
			if (this._ButtonsPanelForRadio != null)
			{
				this._Grid.Children.Remove(this._ButtonsPanelForRadio.RootLayout);
				this._ButtonsPanelForRadio = null;
			}
			switch (mode)
			{
				case PanelsLayoutManager.EPLMMode.VideoTop2:
				case PanelsLayoutManager.EPLMMode.RadioTop:
				case PanelsLayoutManager.EPLMMode.EpgTop:
					// Three rows hold the OSD, the divider and the menu. RadioTop gives the star
					// row to the menu so the OSD keeps its natural height; the other two modes
					// give it to the OSD.
					this._Grid.RowDefinitions.Add(new RowDefinition()
					{
						Height = mode == PanelsLayoutManager.EPLMMode.RadioTop ? GridLength.Auto : GridLength.Star
					});
					this._Grid.RowDefinitions.Add(new RowDefinition()
					{
						Height = GridLength.Auto
					});
					this._Grid.RowDefinitions.Add(new RowDefinition()
					{
						Height = mode == PanelsLayoutManager.EPLMMode.RadioTop ? GridLength.Star : GridLength.Auto
					});
					Grid.SetColumn((BindableObject)this.OsdPanel, 0);
					Grid.SetRow((BindableObject)this.OsdPanel, 0);
					Grid.SetColumn((BindableObject)this.DivPanel, 0);
					Grid.SetRow((BindableObject)this.DivPanel, 1);
					Grid.SetColumn((BindableObject)this.MenuPanel, 0);
					Grid.SetRow((BindableObject)this.MenuPanel, 2);
					if (this._RightChListDescriptionFrame != null)
					{
						Grid.SetColumn((BindableObject)this._RightChListDescriptionFrame, 1);
						Grid.SetRow((BindableObject)this._RightChListDescriptionFrame, 3);
					}
					Grid.SetColumnSpan((BindableObject)this._Background, 1);
					Grid.SetRowSpan((BindableObject)this._Background, 3);
					// Adds a fourth auto-height row under the menu for the radio buttons panel.
					if (GlobalUI.bOsdButtonsInBottom && mode == PanelsLayoutManager.EPLMMode.RadioTop)
					{
						this._Grid.RowDefinitions.Add(new RowDefinition()
						{
							Height = GridLength.Auto
						});
						this._ButtonsPanelForRadio = new ButtonsPanelForRadio(this.OwnerAppWindow, false, true);
						FrameworkConverter.GridAdd(this._Grid, this._ButtonsPanelForRadio.RootLayout, 0, 3);
						break;
					}
					break;
				case PanelsLayoutManager.EPLMMode.VideoRight:
					// Three columns hold the OSD, the divider and the menu, mirrored when
					// RightMenuMode is set. The OSD column takes the star width and the menu
					// column follows its WidthRequest.
					this._Grid.ColumnDefinitions.Add(new ColumnDefinition()
					{
						Width = this._bLastRightMenuMode ? GridLength.Star : GridLength.Auto
					});
					this._Grid.ColumnDefinitions.Add(new ColumnDefinition()
					{
						Width = GridLength.Auto
					});
					this._Grid.ColumnDefinitions.Add(new ColumnDefinition()
					{
						Width = this._bLastRightMenuMode ? GridLength.Auto : GridLength.Star
					});
					Grid.SetColumn((BindableObject)this.OsdPanel, this._bLastRightMenuMode ? 0 : 2);
					Grid.SetRow((BindableObject)this.OsdPanel, 0);
					Grid.SetColumn((BindableObject)this.DivPanel, 1);
					Grid.SetRow((BindableObject)this.DivPanel, 0);
					Grid.SetColumn((BindableObject)this.MenuPanel, this._bLastRightMenuMode ? 2 : 0);
					Grid.SetRow((BindableObject)this.MenuPanel, 0);
					if (this._RightChListDescriptionFrame != null)
					{
						Grid.SetColumn((BindableObject)this._RightChListDescriptionFrame, 3);
						Grid.SetRow((BindableObject)this._RightChListDescriptionFrame, 1);
					}
					Grid.SetColumnSpan((BindableObject)this._Background, 3);
					Grid.SetRowSpan((BindableObject)this._Background, 1);
					break;
				// All views share one cell, so with the order set in the constructor the menu
				// covers the OSD.
				case PanelsLayoutManager.EPLMMode.MenuOverVideoOrOnlyMenu:
					this._Grid.RowDefinitions.Add(new RowDefinition()
					{
						Height = GridLength.Star
					});
					this._Grid.ColumnDefinitions.Add(new ColumnDefinition()
					{
						Width = GridLength.Star
					});
					Grid.SetColumn((BindableObject)this.MenuPanel, 0);
					Grid.SetRow((BindableObject)this.MenuPanel, 0);
					Grid.SetColumn((BindableObject)this.DivPanel, 0);
					Grid.SetRow((BindableObject)this.DivPanel, 0);
					Grid.SetColumn((BindableObject)this.OsdPanel, 0);
					Grid.SetRow((BindableObject)this.OsdPanel, 0);
					Grid.SetColumnSpan((BindableObject)this._Background, 1);
					Grid.SetRowSpan((BindableObject)this._Background, 1);
					break;
			}
		}

		public void UpdatePanelSizes(
		  PanelsLayoutManager.EPLMMode mode,
		  bool force,
		  bool inResizeTime)
		{
			// None leaves the layout and the sizes untouched.
			if (mode == PanelsLayoutManager.EPLMMode.None)
				return;
			this.UpdateLayout(mode);
			this._LastResizeMode = inResizeTime;
			float menuWidth = DisplayState.GetMenuWidth(this.OwnerAppWindow, this.PanelsLayout._MenuWithMode);
			// Sizes are recomputed only when forced, or when the menu width fraction has moved by
			// more than 0.0001 since the last stored value.
			if (force || Math.Abs(this._LastWidthF - menuWidth) > 0.0001f)
			{
				// During a user resize, 2 dip is taken off the menu size, and in VideoRight the
				// divider becomes 4 dip wide.
				double num1 = inResizeTime ? 2.0 : 0.0;
				double screenHeightDip = this.OwnerAppWindow.DisplayState.ScreenHeightDip;
				Thickness safeAreaPadding = FTVDisplayState.SafeAreaPadding;
				bool flag = UIC.PlatformDepended.API.MobileFullscreenMode.IsRequestSafeAreaPadding();
				// Paddings start at zero when the platform does not request safe-area padding; the
				// mode branches below may still add the OS header and footer heights.
				if (!flag)
				{
					FTVDisplayState.OsdSafeAreaPadding = new Thickness();
					FTVDisplayState.MenuSafeAreaPadding = new Thickness();
				}
				double num2;
				switch (mode)
				{
					case PanelsLayoutManager.EPLMMode.VideoTop2:
					case PanelsLayoutManager.EPLMMode.EpgTop:
						this.PanelsLayout._OsdParentPanel.IsVisible = true;
						// Menu height is the screen height times the width fraction, or 0 when the
						// menu place is empty. For example, 800 dip and 0.4 give 320, which
						// becomes 318 during a resize.
						num2 = this.PanelsLayout._LeftPanelMenuPlace.Children.Count == 0 ? 0.0 : screenHeightDip * (double)menuWidth;
						this.MenuPanel.HeightRequest = num2 - num1;
						this.MenuPanel.WidthRequest = -1.0;
						if (flag)
						{
							// With a safe area, the OSD on top takes the larger of the header
							// height and the top inset, and the menu below takes the larger of the
							// footer height and the bottom inset.
							FTVDisplayState.OsdSafeAreaPadding = new Thickness(safeAreaPadding.Left, Math.Max(FTVDisplayState.OsHeaderHeight, safeAreaPadding.Top), safeAreaPadding.Right, safeAreaPadding.Bottom);
							FTVDisplayState.MenuSafeAreaPadding = new Thickness(safeAreaPadding.Left, 0.0, safeAreaPadding.Right, Math.Max(FTVDisplayState.OsFooterHeight, safeAreaPadding.Bottom));
							break;
						}
						FTVDisplayState.OsdSafeAreaPadding = new Thickness(0.0, FTVDisplayState.OsHeaderHeight, 0.0, 0.0);
						FTVDisplayState.MenuSafeAreaPadding = new Thickness(0.0, 0.0, 0.0, FTVDisplayState.OsFooterHeight);
						break;
					case PanelsLayoutManager.EPLMMode.RadioTop:
						if (flag)
						{
							FTVDisplayState.OsdSafeAreaPadding = new Thickness(safeAreaPadding.Left, safeAreaPadding.Top, safeAreaPadding.Right, 0.0);
							FTVDisplayState.MenuSafeAreaPadding = new Thickness(safeAreaPadding.Left, 0.0, safeAreaPadding.Right, safeAreaPadding.Bottom);
						}
						else
						{
							FTVDisplayState.OsdSafeAreaPadding = new Thickness(0.0, FTVDisplayState.OsHeaderHeight, 0.0, 0.0);
							FTVDisplayState.MenuSafeAreaPadding = new Thickness(0.0, 0.0, 0.0, FTVDisplayState.OsFooterHeight);
						}
						this.PanelsLayout._OsdParentPanel.IsVisible = true;
						// RadioTop leaves the menu size to the grid rows and only refreshes the
						// divider through the size handler.
						this._OsdParentPanel_SizeChanged((object)null, (EventArgs)null);
						break;
					case PanelsLayoutManager.EPLMMode.VideoRight:
						this.DivPanel.WidthRequest = num1 * 2.0;
						this.PanelsLayout._OsdParentPanel.IsVisible = true;
						bool flag1 = this.PanelsLayout._LeftPanelMenuPlace.Children.Count == 0;
						// Menu width uses the root layout width, falling back to the screen width
						// while the root has no measured width. For example, 1000 dip and 0.3 give
						// 300.
						double num3 = flag1 ? 0.0 : ((double)this.PanelsLayout.MainRootLayout.Width <= 0.0 ? this.OwnerAppWindow.DisplayState.ScreenWidthDip : (double)this.PanelsLayout.MainRootLayout.Width) * (double)menuWidth;
						this.MenuPanel.WidthRequest = num3 - num1;
						// With an empty menu place, both panels get the full safe-area padding.
						if (flag1)
						{
							if (flag)
							{
								FTVDisplayState.MenuSafeAreaPadding = safeAreaPadding;
								FTVDisplayState.OsdSafeAreaPadding = safeAreaPadding;
								break;
							}
							break;
						}
						// Each panel drops the inset on the side that faces the other panel.
						if (Options.RightMenuMode)
						{
							if (flag)
							{
								FTVDisplayState.OsdSafeAreaPadding = new Thickness(safeAreaPadding.Left, safeAreaPadding.Top, 0.0, safeAreaPadding.Bottom);
								FTVDisplayState.MenuSafeAreaPadding = new Thickness(0.0, safeAreaPadding.Top, safeAreaPadding.Right, safeAreaPadding.Bottom);
								break;
							}
							break;
						}
						if (flag)
						{
							FTVDisplayState.OsdSafeAreaPadding = new Thickness(0.0, safeAreaPadding.Top, safeAreaPadding.Right, safeAreaPadding.Bottom);
							FTVDisplayState.MenuSafeAreaPadding = new Thickness(safeAreaPadding.Left, safeAreaPadding.Top, 0.0, safeAreaPadding.Bottom);
							break;
						}
						break;
					case PanelsLayoutManager.EPLMMode.MenuOverVideoOrOnlyMenu:
						if (flag)
						{
							FTVDisplayState.OsdSafeAreaPadding = safeAreaPadding;
							FTVDisplayState.MenuSafeAreaPadding = safeAreaPadding;
						}
						// The OSD is shown only when the OSD parent panel has content.
						this.OsdPanel.IsVisible = this.PanelsLayout._OsdParentPanel.Content != null;
						break;
				}
			}
			// These two modes never store the width, so every call recomputes their sizes and
			// paddings.
			if (mode != PanelsLayoutManager.EPLMMode.RadioTop && mode != PanelsLayoutManager.EPLMMode.MenuOverVideoOrOnlyMenu)
				this._LastWidthF = menuWidth;
			// Runs on every call, even when the sizes were unchanged, so the divider and the safe
			// areas follow the latest values.
			this.PanelsLayout.UpdateDivState2(this.PanelsLayout._OsdParentPanel.Root2);
			((LeftSideManagerForms)this.OwnerAppWindow.LeftSideManager).ApplySafeArea();
			if (this.OwnerAppWindow.OSD == null)
				return;
			this.OwnerAppWindow.OSD.ApplySafeArea();
		}

		private void OSD_OnChangeMode() => this.PanelsLayout.UpdateDivState2(this.PanelsLayout._OsdParentPanel.Root2);

		internal void _OsdParentPanel_SizeChanged(object sender, EventArgs e)
		{
			// The video context menu is attached to the OSD panel once, on the first call.
			if (!this._bInited)
			{
				this._bInited = true;
				FtvPopupMenus.SetVideoContextMenu(this.OsdPanel, BaseEngine.GraphID.Current(), this.OwnerAppWindow);
			}
			this.PanelsLayout.UpdateDivState2(this.PanelsLayout._OsdParentPanel.Root2);
		}

		/// <summary>
		/// Sets the OSD height request directly; UpdateLayout resets it to -1 on the next change of
		/// mode.
		/// </summary>
		public void OnRadioOnTopMinHeightChange(double h)
		{
			this.MinOsdPanelHeight = h;
			this.OsdPanel.HeightRequest = h;
		}
	}
}
