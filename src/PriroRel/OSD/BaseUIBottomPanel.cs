using Microsoft.Maui.Controls;
using UIC.AppWindows;
using UIC.Helpers;
using UIC.OSD;

namespace PriroRel.OSD
{
	/// <summary>
	/// Base of the OSD panels at the bottom of the video (channel info, guide info, volume, zoom,
	/// colours, equalizer, text info): the OSD manager creates the view, shows it animated in
	/// ViewContainer and hands it keys, timer ticks and information updates.
	/// </summary>
	abstract class BaseUIBottomPanel : IBaseBottomPanel
	{
		protected readonly AppWindow OwnerAppWindow;
		public ViewContainer ViewContainer;

		protected BaseUIBottomPanel(AppWindow o)
		{
			OwnerAppWindow = o;
		}

		public abstract View CreateView();
		public virtual void AfterCreate() { }
		public virtual void OnDestroy() { }
		public virtual void OnTimer() { }
		public virtual void UpdateInformation(object param) { }
		public virtual bool IsPossibleForAutoHide() => true;
		public virtual bool IsTimeShiftVisible() => false;
		public virtual bool OsdOnKeypress(UICKeyEventArgs args, ref bool ProcessByGui) => false;
	}
}
