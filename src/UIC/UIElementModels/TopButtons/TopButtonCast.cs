/*
 * Toolbar cast button whose icon and visibility follow the number of allowed Chromecast devices
 * and whether casting is active. Device-count events and clicks both recompute the state. Only an
 * actual change of state triggers a visibility update and an image refresh.
 */
namespace UIC.UIElementModels.TopButtons
{
	using TALSALIA.Engines;


	using DialogPanels;


	public class TopButtonCast : TopButtonBase
	{
		enum ECastIconState
		{
			Unknow,
			None,
			Allow,
			Working
		}

		/// <summary>
		/// Starts at the default Unknow, so the constructor's first UpdateCastState always differs
		/// and applies visibility.
		/// </summary>
		ECastIconState _CastIconState;
		/// <summary>
		/// Set in OnDestroy so events that arrive late no longer touch the view.
		/// </summary>
		bool _Puased;

		public TopButtonCast(IGroup group, TopButtonsParams prms) : base(group, prms)
		{
			_Puased = false;
			CpcChromecast.CountOfChromecastDevicesChanged += OnUpdateChromecastDevices;

			UpdateCastState();
		}

		public override void OnDestroy()
		{
			_Puased = true;
			CpcChromecast.CountOfChromecastDevicesChanged -= OnUpdateChromecastDevices;
		}

		public override bool IsNeedLongClick() { return true; }

		public override string GetImageName()
		{
			if (_CastIconState == ECastIconState.Working)
				return "toolbar_cast_work";

			return "toolbar_cast_allow";
		}

		public override string GetToolTipText()
		{
			return "";
		}

		public override void OnClick()
		{
			TALSALIA.PlatformDepended.Chromecast.CastClick(false);
			UpdateCastState();
		}

		public override void OnLongClick(UIElementModels.List.EClickSource eClickSource)
		{
			// A long click passes true to CastClick, a normal click passes false.
			TALSALIA.PlatformDepended.Chromecast.CastClick(true);
		}

		void OnUpdateChromecastDevices(int c)
		{
			UpdateCastState();
		}

		void UpdateCastState()
		{
			if (_Puased) return;

			ECastIconState n = ECastIconState.None;
			// No allowed devices gives None. Otherwise the state is Working while casting and
			// Allow when not.
			if (TALSALIA.PlatformDepended.Chromecast.AllowedDevicesCount() > 0)
				n = Main.IsChromecast ? ECastIconState.Working : ECastIconState.Allow;

			if (_CastIconState != n)
			{
				_CastIconState = n;
				OnUpdateVisible(_ButtonBaseParams.OwnerAppWindow.IUIMainApi_GetMenuMode(), RightSide.ERightSideMode.Unknow);
				_TopButtonView.ITopButtonView_UpdateImage(true);
			}
		}

		public override void OnUpdateVisible(LeftSide.ELeftSideMode p, RightSide.ERightSideMode vmp)
		{
			// Only the None state hides the button.
			_bEnabled = _CastIconState != ECastIconState.None;
			ApplyVisible();
		}
	}
}
