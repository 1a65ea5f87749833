using Microsoft.Maui.Controls;
using UIC.AppWindows;
using UIC.OSD;

namespace PriroRel.OSD
{
	/// <summary>
	/// Base of the OSD panels at the top of the video (tool bar, playback info): the OSD manager
	/// creates the view, shows it animated in ViewContainer and gives it timer ticks.
	/// </summary>
	abstract class BaseUITopPanel : IBaseOSDPanel
	{
		protected readonly AppWindow OwnerAppWindow;
		public ViewContainer ViewContainer;

		protected BaseUITopPanel(AppWindow o)
		{
			OwnerAppWindow = o;
		}

		public abstract View CreateView();
		public virtual void AfterCreate() { }
		public virtual void OnDestroy() { }
		public virtual void OnTimer() { }
	}
}
