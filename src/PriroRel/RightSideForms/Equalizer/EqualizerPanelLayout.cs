/*
 * Builds and manages the grid for the equalizer panel: a buttons row that is always present, plus
 * an optional audio visualization and an optional bands panel that can be switched on and off.
 * FactoryCreate picks a TV, portrait or landscape subclass. The caller then uses DoCreateLayout to
 * get the root grid, and after that uses the Enable/Disable methods. Those methods add or remove
 * views through the subclass's abstract placement hooks, then recompute padding and sizes. Sizes
 * are also recomputed on each resize of the grid.
 */
using PriroRel.AudioVisualizationItems;
using System;
using System.Collections.Generic;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using PriroRel.MyViews;

namespace PriroRel.RightSideForms.Equalizer
{
    /// <summary>
    /// Holds the shared state. Subclasses decide only the grid shape, where each view goes, and how
    /// heights are derived.
    /// </summary>
    abstract class EqualizerPanelLayoutBase
    {
        protected EqualizerButtonsPanel _EqualizerButtonsPanel;
        internal EqualizerButtonsPanel EqualizerButtonsPanel => _EqualizerButtonsPanel;

        protected AudioVisualizationBaseItem _AudioVisualizationView = null;
        /// <summary>
        /// True only while a visualization view exists; it is set in EnableVisualizationView and
        /// cleared in DisableVisualizationView.
        /// </summary>
        internal bool IsVisualizationEnabled => _AudioVisualizationView != null;

        internal EqualizerBandsPanel _EqualizerBandsPanel = null;
        internal bool IsEqBandsEnabled => _EqualizerBandsPanel != null;

        protected Grid _RootLayout = new DefaultFrameworkGrid("EqualizerPanel");

        protected EqualizerPanel _EqualizerPanel;

        /// <summary>
        /// The buttons panel is made here, before any layout, because each subclass's CreateLayout
        /// places the result of its Create into the grid.
        /// </summary>
        public EqualizerPanelLayoutBase(EqualizerPanel eqPanel)
        {
            _EqualizerPanel = eqPanel;
            _EqualizerButtonsPanel = new EqualizerButtonsPanel(eqPanel);
        }

        protected abstract void CreateLayout();

        internal virtual void OnDestroy()
        {
            _EqualizerBandsPanel?.OnDestroy();
        }

        /// <summary>
        /// Hooks resize handling, lets the subclass build rows and columns, then clears both
        /// optional references so the panel always starts with neither visualization nor bands.
        /// </summary>
        public Microsoft.Maui.Controls.View DoCreateLayout()
        {
            _RootLayout.SizeChanged += _RootLayout_SizeChanged;
            CreateLayout();
            _EqualizerBandsPanel = null;
            _AudioVisualizationView = null;
            return _RootLayout;
        }

        protected abstract void SetPanelHeightParams();

        private void _RootLayout_SizeChanged(object sender, EventArgs e)
        {
            SetPanelHeightParams();
        }

        /// <summary>
        /// Padding is applied only when at least one part is visible; the top edge adds
        /// VerticalGroupsDiv. For example, a border of 8 and a divider of 4 give (8, 12, 8, 8). An
        /// empty panel gets zero padding.
        /// </summary>
        private void UpdatePadding()
        {
            if (_AudioVisualizationView != null || _EqualizerBandsPanel != null || _EqualizerButtonsPanel.IsAnyButtons)
                _RootLayout.Padding = new Microsoft.Maui.Thickness(UIC.Dimentions.LeftRightBorder, UIC.Dimentions.LeftRightBorder + UIC.Dimentions.VerticalGroupsDiv, UIC.Dimentions.LeftRightBorder, UIC.Dimentions.LeftRightBorder);
            else
                _RootLayout.Padding = new Microsoft.Maui.Thickness();
        }

        public void AudioVisualizationUpdateValues()
        {
            if (_AudioVisualizationView != null)
            {
                _AudioVisualizationView.Refresh();
            }
        }

        public abstract void AddTouchTransparencyView(Microsoft.Maui.Controls.View view);

        /// <summary>
        /// The TV mode of the buttons panel decides which visualization the factory makes. Sizes
        /// are set before the view is added to the grid.
        /// </summary>
        internal void EnableVisualizationView()
        {
            bool isTv = _EqualizerButtonsPanel.IsTvMode;
            _AudioVisualizationView = AudioVisualizationFactory.Create(isTv);
            SetPanelHeightParams();
            _AudioVisualizationView.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.FillAndExpand;
            AddAudioVisualizationToRootLayout(_AudioVisualizationView);
            UpdatePadding();
        }

        protected abstract void AddAudioVisualizationToRootLayout(Microsoft.Maui.Controls.View av);

        internal void DisableVisualizationView()
        {
            if (_AudioVisualizationView != null)
                _RootLayout.Children.Remove(_AudioVisualizationView);
            _AudioVisualizationView = null;
            UpdatePadding();
            SetPanelHeightParams();
        }

        /// <summary>
        /// With en set, a new bands panel is sized, placed, and then initialised with api after it
        /// is in the grid. Otherwise it is destroyed, removed and cleared. When the buttons panel
        /// is not otherwise needed, its visibility follows the bands.
        /// </summary>
        internal void EnableEqBands2(bool en, bool save, IEqualizerIternalApi api)
        {
            if (en)
            {
                _EqualizerBandsPanel = new EqualizerBandsPanel(_EqualizerPanel.OwnerAppWindow);
                _EqualizerBandsPanel.VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.FillAndExpand;
                SetPanelHeightParams();
                AddEqBandsToRootLayout(_EqualizerBandsPanel);
                if (!_EqualizerButtonsPanel.bNeedButtons)
                    _EqualizerButtonsPanel.IsVisible = true;
                UpdatePadding();
                _EqualizerBandsPanel.Init(api);
            }
            else
            {
                if (_EqualizerBandsPanel != null)
                    _EqualizerBandsPanel.OnDestroy();
                if (!_EqualizerButtonsPanel.bNeedButtons)
                    _EqualizerButtonsPanel.IsVisible = false;
                _RootLayout.Children.Remove(_EqualizerBandsPanel);
                _EqualizerBandsPanel = null;
                UpdatePadding();
                SetPanelHeightParams();
            }
        }

        protected abstract void AddEqBandsToRootLayout(Microsoft.Maui.Controls.View av);

        /// <summary>
        /// Video2 right-side mode always gets the TV layout, whatever the orientation; otherwise
        /// portrait or landscape follows the window's display state.
        /// </summary>
        public static EqualizerPanelLayoutBase FactoryCreate(EqualizerPanel eqPanel)
        {
            if (eqPanel.OwnerAppWindow.RightSideManager.RightSideMode== UIC.RightSide.ERightSideMode.Video2)
                return new EqualizerPanelLayout_TV(eqPanel);
            else if (eqPanel.OwnerAppWindow.DisplayState.IsPortrait)
                return new EqualizerPanelLayout_RadioPortrait(eqPanel);
            return new EqualizerPanelLayout_RadioLandscape(eqPanel);
        }
    }

    /// <summary>
    /// Three rows: a star row 0 for visualization and touch views, an auto row 1 for bands, and an
    /// auto row 2 for buttons.
    /// </summary>
    class EqualizerPanelLayout_RadioLandscape : EqualizerPanelLayoutBase
    {
        public EqualizerPanelLayout_RadioLandscape(EqualizerPanel eqPanel) :base(eqPanel)
        {           
        }

        protected override void CreateLayout()
        {
            _RootLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            _RootLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            _RootLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            _RootLayout.GridAdd(_EqualizerButtonsPanel.Create(),0,2);
        }

        public override void AddTouchTransparencyView(View view)
        {
            _RootLayout.GridAdd(view, 0, 0);
        }

        protected override void AddAudioVisualizationToRootLayout(View av)
        {
            _RootLayout.GridAdd(_AudioVisualizationView,0,0);
        }
        protected override void AddEqBandsToRootLayout(View av)
        {
            _RootLayout.GridAdd(_EqualizerBandsPanel, 0, 1);
        }

        protected override void SetPanelHeightParams()
        {
            if (_EqualizerBandsPanel != null)
            {
                // Bands follow the grid's own height (half of it while the visualization is shown),
                // clamped to 0..300; Height is -1 before the first layout, hence the lower clamp.
                double bottomIsolationSize = _RootLayout.Height;
                if (IsVisualizationEnabled)
                    bottomIsolationSize /= 2;
                if (bottomIsolationSize < 0)
                    bottomIsolationSize = 0;
                if (bottomIsolationSize > 300)
                    bottomIsolationSize = 300;
                _EqualizerBandsPanel.HeightRequest = bottomIsolationSize;
            }
            // Caps the bands at 300 even if layout would give them more.
            if (_EqualizerBandsPanel != null)
                _EqualizerBandsPanel.MaximumHeightRequest = 300;
            // The visualization fills whatever the star row leaves over.
            if (_AudioVisualizationView != null)
                _AudioVisualizationView.VerticalOptions = LayoutOptions.FillAndExpand;
        }
    }

    /// <summary>
    /// All rows are auto, so each part's height comes only from the HeightRequest set in
    /// SetPanelHeightParams.
    /// </summary>
    class EqualizerPanelLayout_RadioPortrait : EqualizerPanelLayoutBase
    {
        private double _EqMaxHeightKoof;
        public EqualizerPanelLayout_RadioPortrait(EqualizerPanel eqPanel) : base(eqPanel)
        {
            _EqMaxHeightKoof = 0.5;
        }

        protected override void CreateLayout()
        {
            _RootLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            _RootLayout.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
            _RootLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            _RootLayout.GridAdd(_EqualizerButtonsPanel.Create(), 0, 2);
        }

        public override void AddTouchTransparencyView(View view)
        {
            _RootLayout.GridAdd(view, 0, 0);
        }

        protected override void AddAudioVisualizationToRootLayout(View av)
        {
            _RootLayout.GridAdd(_AudioVisualizationView, 0, 0);
        }
        protected override void AddEqBandsToRootLayout(View av)
        {
            _RootLayout.GridAdd(_EqualizerBandsPanel, 0, 1);
        }

        /// <summary>
        /// Uses the screen height clamped to 0..300, halved only when both optional parts are
        /// shown. For example, 800 dip gives 300, or 150 each when both are shown; 200 dip gives
        /// 200, or 100 each.
        /// </summary>
        protected override void SetPanelHeightParams()
        {
            double bottomIsolationSize = _EqualizerPanel.OwnerAppWindow.DisplayState.ScreenHeightDip;
            if (bottomIsolationSize < 0)
                bottomIsolationSize = 0;
            if (bottomIsolationSize > 300)
                bottomIsolationSize = 300;

            if (IsVisualizationEnabled && IsEqBandsEnabled)
                bottomIsolationSize /= 2;

            if (_EqualizerBandsPanel != null)
                _EqualizerBandsPanel.HeightRequest = bottomIsolationSize;

            if (_AudioVisualizationView != null)
                _AudioVisualizationView.HeightRequest = bottomIsolationSize;
        }
    }

    /// <summary>
    /// Two columns in a 2:1 ratio. Bands sit at column 0 and row 0, the visualization and touch
    /// views at column 1 and row 0, and the buttons at column 0 and row 1.
    /// </summary>
    class EqualizerPanelLayout_TV : EqualizerPanelLayoutBase
    {
        private double _EqMaxHeightKoof;
        public EqualizerPanelLayout_TV(EqualizerPanel eqPanel) : base(eqPanel)
        {
            // The height factor is half the screen in Normal size mode and a third in any other
            // mode.
            _EqMaxHeightKoof = eqPanel.OwnerAppWindow.DisplayState.SizeMode == UIC.DisplayState.ESizeMode.Normal ? 0.5 : 1.0 / 3.0;
        }

        protected override void CreateLayout()
        {
            _RootLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            _RootLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            _RootLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            _RootLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            _RootLayout.ColumnSpacing = UIC.Dimentions.LeftRightBorder;
            _RootLayout.GridAdd(_EqualizerButtonsPanel.Create(), 0, 1);
        }

        public override void AddTouchTransparencyView(View view)
        {
            _RootLayout.GridAdd(view, 1, 0);
        }

        protected override void AddAudioVisualizationToRootLayout(View av)
        {
            _RootLayout.GridAdd(_AudioVisualizationView, 1, 0);
        }
        protected override void AddEqBandsToRootLayout(View av)
        {
            _RootLayout.GridAdd(_EqualizerBandsPanel, 0, 0);
        }

        /// <summary>
        /// With both parts shown, the columns keep the 2:1 split. With one part, its column takes
        /// the star width and the empty one is auto, so it collapses. The height is the screen
        /// height times the factor, clamped to 300: 720 dip in Normal mode gives 360, clamped to
        /// 300, and gives 240 in other modes.
        /// </summary>
        protected override void SetPanelHeightParams()
        {
            if (_EqualizerBandsPanel != null && _AudioVisualizationView != null)
            {
                _RootLayout.ColumnDefinitions[0] = new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) };
                _RootLayout.ColumnDefinitions[1] = new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) };
            }
            else
            {
                _RootLayout.ColumnDefinitions[0] = new ColumnDefinition { Width = new GridLength(1, _EqualizerBandsPanel != null ? GridUnitType.Star : GridUnitType.Auto) };
                _RootLayout.ColumnDefinitions[1] = new ColumnDefinition { Width = new GridLength(1, _AudioVisualizationView != null ? GridUnitType.Star : GridUnitType.Auto) };
            }

            double bottomIsolationSize = _EqualizerPanel.OwnerAppWindow.DisplayState.ScreenHeightDip * _EqMaxHeightKoof;
            if (bottomIsolationSize < 0)
                bottomIsolationSize = 0;
            if (bottomIsolationSize > 300)
                bottomIsolationSize = 300;

            if (_EqualizerBandsPanel != null)
                _EqualizerBandsPanel.HeightRequest = bottomIsolationSize;

            if (_AudioVisualizationView != null)
                _AudioVisualizationView.HeightRequest = bottomIsolationSize;
        }
    }
}
