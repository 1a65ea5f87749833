using Microsoft.Maui;
using Microsoft.Maui.Controls;
using UIC.AppWindows;
using UIC.Helpers;

namespace PriroRel.OSD
{
	/// <summary>
	/// The bottom OSD panel with only the timeshift bar: the arrows move the position, OK jumps
	/// there. It stays while the user moves the position.
	/// </summary>
	class OSDTimeshift : BaseUIBottomPanel
	{
		readonly bool _bManual;
		TimeShiftTrackBarView _Bar;

		public OSDTimeshift(AppWindow o, bool manual) : base(o)
		{
			_bManual = manual;
		}

		public override View CreateView()
		{
			_Bar = new TimeShiftTrackBarView(OwnerAppWindow, false) { HorizontalOptions = LayoutOptions.Fill };
			var root = new MyViews.DefaultFrameworkGrid("OSDTimeshift")
			{
				Padding = new Thickness(UIC.Dimentions.LeftRightBorder),
				VerticalOptions = LayoutOptions.End,
			};
			if (ProgSharedRes.MyColors.OSDTimeshiftBackground != null)
				root.BackgroundColor = ProgSharedRes.MyColors.OSDTimeshiftBackground;
			root.Children.Add(_Bar);
			return root;
		}

		public override void OnTimer()
		{
			_Bar?.Model.UpdateTime();
		}

		public override bool IsTimeShiftVisible() => true;

		public override bool IsPossibleForAutoHide()
		{
			return !OwnerAppWindow.OSD.TimeShiftTimeWindow.IsTrakingMode;
		}

		public override bool OsdOnKeypress(UICKeyEventArgs args, ref bool ProcessByGui)
		{
			return _Bar != null && _Bar.Model.OsdOnKeypressU(args, false);
		}

		public override void OnDestroy()
		{
			_Bar?.Model.OnDestroy2();
			_Bar = null;
			base.OnDestroy();
		}
	}
}
