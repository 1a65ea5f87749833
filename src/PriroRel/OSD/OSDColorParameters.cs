/*
 * Builds a bottom on-screen panel of track bars for video color parameters, either only brightness
 * or every parameter the controller returns, plus a reset button. Each ColorParameterTrackBar is
 * bound to one ColorParameter. Touch drags write values into the parameter, and the parameter's
 * OnChanged event refreshes the numeric text and the drawn bar. The panel keeps a focused index
 * over the track bars plus one extra slot, equal to the list count, that stands for the reset
 * button. D-pad up and down cycle that index, left and right step the focused parameter, and Enter
 * either resets or closes. Key handling works on the list that CreateView fills.
 */
using PriroRel.MyViews;
using UIC.Actions;
using UIC.AppWindows;

using FormsState = PriroRel.Code.FTVDisplayState;
using UIC.Helpers;
using UIC.Managers;
using UIC.LeftSide;
using System;
using System.Collections.Generic;
using NoPCL;
using System.Linq;

namespace PriroRel.OSD
{
	class OSDColorParameters : BaseUIBottomPanel
	{
		/// <summary>
		/// Starts as the inverse of isManual. CreateView also sets it when only one parameter ends
		/// up in the list, and that switches to the single-row layout with the reset button beside
		/// the track bar.
		/// </summary>
		bool _bOnlyBrightness;
		/// <summary>
		/// One grid row: the value text in column 0, the drawn bar in column 1 and, when there are
		/// several tracks, the caption in column 2.
		/// </summary>
		private class ColorParameterTrackBar : FocusableGrid
		{
			UIC.Managers.VideoColorsController.ColorParameter _ColorParameter;
			public UIC.Managers.VideoColorsController.ColorParameter ColorParameter { get { return _ColorParameter; } }
			AppWindow OwnerAppWindow;

			ColorParameterCustomView _ValueView;
			DescriptionLabel _Description = new DescriptionLabel();
			DescriptionLabel _ValueTextView = new DescriptionLabel();

			public ColorParameterTrackBar(AppWindow wnd, UIC.Managers.VideoColorsController.ColorParameter colorParameter, bool isSingleTrack)
			{
				_ColorParameter = colorParameter;
				OwnerAppWindow = wnd;
				_ValueView = new ColorParameterCustomView(colorParameter);
				_ValueView.WidthRequest = UIC.Dimentions.ToolBarVolumeMaxWidth;
				_ValueTextView.WidthRequest = UIC.Dimentions.TextBox2NumberWidth;
				_ValueTextView.HorizontalTextAlignment = Microsoft.Maui.TextAlignment.End;

				_ValueTextView.VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.Center;

				Padding = new Microsoft.Maui.Thickness(UIC.Dimentions.LeftRightBorder, 0, UIC.Dimentions.LeftRightBorder, 0);
				ColumnSpacing = UIC.Dimentions.LeftRightBorder;
				ColumnDefinitions.Add(new Microsoft.Maui.Controls.ColumnDefinition { Width = _ValueTextView.WidthRequest });
				ColumnDefinitions.Add(new Microsoft.Maui.Controls.ColumnDefinition { Width = _ValueView.WidthRequest });
				// The caption column is added only when there are several tracks, so a lone track
				// shows no caption.
				if (!isSingleTrack)
					ColumnDefinitions.Add(new Microsoft.Maui.Controls.ColumnDefinition { Width = Microsoft.Maui.GridLength.Auto });

				_ValueView.HeightRequest = Math.Min(UIC.Dimentions.ToolBarVolumeHeight, UIC.Dimentions.ToolBarButtonSize);
				_ValueView.VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.Center;
				_ValueView.TouchChanging += OnValueChanging;

				FrameworkConverter.GridAdd(this, _ValueView, 1, 0);
				FrameworkConverter.GridAdd(this, _ValueTextView, 0, 0);
				if (!isSingleTrack)
				{
					FrameworkConverter.GridAdd(this, _Description, 2, 0);
					_Description.VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.Center;
					_Description.Text = _ColorParameter.Caption;
				}
				SetText();
				// Whatever raises the parameter's OnChanged, whether touch, DoIncStep, DoDecStep
				// or Reset, refreshes both the text and the bar through this handler.
				colorParameter.OnChanged += OnChanged;
			}

			void OnChanged()
			{
				SetText();
				_ValueView.MyInvalidate();
			}
			void SetText()
			{
				_ValueTextView.Text = _ColorParameter.GetValue().ToString();
			}
			public void Reset()
			{
				_ColorParameter.Reset();
			}

			/// <summary>
			/// The custom view reports a float, which FromFloat converts before it is stored. The
			/// owner window's auto-hide helper is notified on every touch change.
			/// </summary>
			void OnValueChanging(float value, bool up)
			{
				OwnerAppWindow.AutoHideLeftSide.OnKeyEvent();
				_ColorParameter.SetValue(UIC.Managers.VideoColorsController.FromFloat(value));
			}
		}

		private Microsoft.Maui.Controls.StackLayout _RootLayout = new Microsoft.Maui.Controls.StackLayout();
		private Microsoft.Maui.Controls.Grid _MainLayout = new Microsoft.Maui.Controls.Grid();
		private List<ColorParameterTrackBar> _ParametersView = new List<ColorParameterTrackBar>();
		private PriroRel.MyViews.TextButtonView _ResetButton = new PriroRel.MyViews.TextButtonView();
		/// <summary>
		/// -1 means nothing is focused. 0 to Count-1 select a track bar, and Count selects the
		/// reset button.
		/// </summary>
		private int _FocusedIndex = -1;

		public OSDColorParameters(AppWindow o, bool isManual) : base(o)
		{
			_bOnlyBrightness = !isManual;
		}

		public override Microsoft.Maui.Controls.View CreateView()
		{
			_MainLayout.Padding = new Microsoft.Maui.Thickness(UIC.Dimentions.LeftRightBorder);
			_MainLayout.RowSpacing = UIC.Dimentions.VerticalDivForElements;
			_MainLayout.BackgroundColor = ProgSharedRes.MyColors.ButtonBackColor;
			_MainLayout.ColumnDefinitions.Add(new Microsoft.Maui.Controls.ColumnDefinition { Width = Microsoft.Maui.GridLength.Auto });
			_MainLayout.ColumnDefinitions.Add(new Microsoft.Maui.Controls.ColumnDefinition { Width = Microsoft.Maui.GridLength.Auto });
			_MainLayout.ColumnSpacing = UIC.Dimentions.ButtonsDiv;
			_MainLayout.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.Fill;
			int mainLayotRow = 0;


			List<VideoColorsController.ColorParameter> controls;
			// In brightness-only mode the list holds at most one entry, and it is empty when
			// GetBrightnessColorParameter returns null.
			if (_bOnlyBrightness)
			{
				controls = new List<VideoColorsController.ColorParameter>();

				VideoColorsController.ColorParameter cp = VideoColorsController.GetBrightnessColorParameter();
				if (cp != null)
					controls.Add(cp);
			}
			else
			{
				controls = VideoColorsController.GetAllColorParameters();
			}

			// A manual request that yields a single parameter is treated like brightness-only, so
			// the reset button sits beside it.
			if (controls.Count == 1) 
				_bOnlyBrightness = true;

			foreach (VideoColorsController.ColorParameter c in controls)
			{
				// The third argument is true only for a single track, which drops the caption
				// column.
				ColorParameterTrackBar ctrl = new ColorParameterTrackBar(OwnerAppWindow, c, controls.Count == 1);
				_ParametersView.Add(ctrl);
				FrameworkConverter.GridAdd(_MainLayout, ctrl, 0, mainLayotRow++);
			}

			// Кнопка сброса
			_ResetButton.Text = TALSALIA.Loc.g.GetString("Relation reset");
			_ResetButton._FormsMyControlHelper.Click += ResetValues;
			ResetButtonBackground();
			// Brightness-only puts the reset button in column 1 of the last track row (row 0 when
			// the list is empty, via Math.Max). Otherwise it takes column 0 of a new row under all
			// tracks; for example, three tracks put it at row 3.
			if (_bOnlyBrightness)
				FrameworkConverter.GridAdd(_MainLayout, _ResetButton, 1, Math.Max(0, _ParametersView.Count - 1));
			else
				FrameworkConverter.GridAdd(_MainLayout, _ResetButton, 0, _ParametersView.Count);


			// The focus highlight starts only with several tracks. A single track keeps
			// _FocusedIndex at -1.
			if (_ParametersView.Count > 1) SetFocusIndex(0);

			_RootLayout.Children.Add(_MainLayout);
			_RootLayout.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.CenterAndExpand;
			return _RootLayout;
		}
		void ResetButtonBackground()
		{
			_ResetButton.BackgroundColor = ProgSharedRes.MyColors.Transparent;
		}
		/// <summary>
		/// Callers pass 0 to Count. The old slot's highlight is cleared first, with the reset
		/// button restored through ResetButtonBackground. Then the new slot is painted with
		/// FocusedColor.
		/// </summary>
		public void SetFocusIndex(int index)
		{
			if (_FocusedIndex == index) return;

			if (_FocusedIndex >= 0)
			{
				if (_FocusedIndex == _ParametersView.Count)
					ResetButtonBackground();
				else
					_ParametersView[_FocusedIndex].BackgroundColor = ProgSharedRes.MyColors.Transparent;
			}
			_FocusedIndex = index;
			if (_FocusedIndex == _ParametersView.Count)
				_ResetButton.BackgroundColor = ProgSharedRes.MyColors.FocusedColor;
			else
				_ParametersView[_FocusedIndex].BackgroundColor = ProgSharedRes.MyColors.FocusedColor;
		}

		public override void OnDestroy()
		{
			base.OnDestroy();
		}

		private void ResetValues()
		{
			foreach (ColorParameterTrackBar p in _ParametersView)
				p.Reset();
		}
		public override void UpdateInformation(object param)
		{
		}

		/// <summary>
		/// Always true, so up and down wrap around and the clamped branches are not taken.
		/// </summary>
		bool bCyclicMoving { get { return true; } }

		public override bool OsdOnKeypress(UICKeyEventArgs args, ref bool ProcessByGui)
		{
			// While a left-side menu mode is active, no key is handled here. Each handled key
			// returns true on both press and release but acts only on press.
			if (!LeftSideMode.IsNone(OwnerAppWindow.IUIMainApi_GetMenuMode())) return false;

			switch (args.UpdatedKey)
			{
				case MyKeycode.DpadLeft:
					if (args.bIsDown)
					{
						// When nothing is focused or the reset button is focused, left and right
						// first move focus to the first slot instead of changing a value.
						if (_ParametersView.Count == _FocusedIndex || _FocusedIndex < 0) 
							SetFocusIndex(0);
						else
							_ParametersView[_FocusedIndex].ColorParameter.DoDecStep();
					}
					return true;

				case MyKeycode.DpadRight:
					if (args.bIsDown)
					{
						if (_ParametersView.Count == _FocusedIndex || _FocusedIndex < 0)
							SetFocusIndex(0);
						else
							_ParametersView[_FocusedIndex].ColorParameter.DoIncStep();
					}
					return true;
				case MyKeycode.DpadUp:
					if (args.bIsDown)
						SetFocusIndex(bCyclicMoving ?
							(_FocusedIndex + _ParametersView.Count + 1 - 1) % (_ParametersView.Count + 1)
							: Math.Max(0, _FocusedIndex - 1));
					return true;
				case MyKeycode.DpadDown:
					if (args.bIsDown)
						SetFocusIndex(bCyclicMoving ? (_FocusedIndex + 1) % (_ParametersView.Count + 1)
							: Math.Min(_FocusedIndex + 1, _ParametersView.Count));
					return true;
				case MyKeycode.Enter:
					if (args.bIsDown)
					{
						// Enter on the reset button resets every parameter. On a track bar it
						// closes the panel.
						if (_ParametersView.Count == _FocusedIndex)
							ResetValues();
						else
							OwnerAppWindow.OSD.IOSDPanelOwner_Close();
					}
					return true;

				case MyKeycode.Back:
					if (args.bIsDown)
						OwnerAppWindow.OSD.IOSDPanelOwner_Close();
					return true;
			}
			return false;
		}

	}
}
