using PriroRel.FtvAppWindows;
using PriroRel.MyViews;
using UIC.RightSide;

namespace PriroRel.Code
{
	/// <summary>
	/// The window background: the skin or scheme gradient behind the panels, and transparent
	/// while the video panel shows, so the video under the views stays visible.
	/// </summary>
	public class FtvBackgroudManager : ProgSharedRes.WFBackgroudManager
	{
		readonly AppWindowForms _Owner;
		ERightSideMode _Mode = ERightSideMode.NoneNone;

		public FtvBackgroudManager(AppWindowForms owner)
		{
			_Owner = owner;
		}

		public override void ApplyTheme(bool applyTheme)
		{
			Update(true);
		}

		public void OnChangeMode(ERightSideMode mode)
		{
			if (mode == ERightSideMode.NoChange)
				return;
			_Mode = mode;
			Update(false);
		}

		void Update(bool force)
		{
			EUseBackground use = _Mode == ERightSideMode.Video2 ? EUseBackground.Left : EUseBackground.Root;
			if (!force && use == _UseBackground)
				return;
			_UseBackground = use;
			_Owner.FtvPanelsLayout?.SetBackgroundType(use == EUseBackground.Root ? NativeGradientBackground.EBackgroundType.Main2 : NativeGradientBackground.EBackgroundType.Transparent, force);
		}
	}
}
