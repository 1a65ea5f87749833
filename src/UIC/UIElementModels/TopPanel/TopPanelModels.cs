/*
 * Models for two top panel items that implement ITopPanelItem by forwarding width, scaling and
 * text calls to views created by the view factory. The clock sets its text at once and then
 * refreshes it from channel time every second, with each tick queued to the UI thread. OnDestroy
 * disposes the timer under a lock and nulls the field, and the queued update checks that field
 * under the same lock. That check stops a tick queued before destruction from writing text
 * afterwards. The caption model only forwards caption and visibility to its view.
 */
using UIC.AppWindows;
using UIC.Managers;
using UIC.UIElementModels.TopButtons;

namespace UIC.UIElementModels.TopPanel
{
	public class ClockModel : UIC.UIElementModels.TopButtons.ITopPanelItem
	{
		IToolBarLabelView _View;
		System.Threading.Timer _Timer;

		public ClockModel(AppWindow wnd, IGroup group)
		{
			_View = UIElementModelsViewCreator.Factory.CreateTopLabelView(group);
			SetTimeText();
			// A due time of 0 fires one tick straight away, in addition to the direct SetTimeText
			// call above.
			_Timer = new System.Threading.Timer(OnTimer, this, 0, 1000);
		}

		private void SetTimeText()
		{
			_View.SetText(Tools.TimeFormat.ShortTimeStringUtc(CrossPlatformCpp.ChannelTime.UtcNow()));
		}

		private void OnTimer(object p)
		{
			TALSALIA.PlatformDepended.Sync.UIRunAsync(delegate
			{
				lock (this)
				{
					if (_Timer != null)
					{
						SetTimeText();
					}
				}
			});
		}


		public bool ITopPanelItem_UpdateWidthPull(ref double parentWidth)
		{
			return _View.ITopPanelItem_UpdateWidthPull(ref parentWidth);
		}

		public bool ITopPanelItem_RequestFocusIfVisible()
		{
			return false;
		}

		public void ITopPanelItem_UpdateAfterScale()
		{
			_View.UpdateAfterScale();
		}

		public void OnDestroy()
		{
			lock (this)
			{
				_Timer.Dispose();
				_Timer = null;
			}
		}
		public bool ApplyWidth(double parentWidth)
		{
			return _View.ApplyWidth(parentWidth);
		}

	}
}

namespace UIC.UIElementModels.TopPanel
{
	public class LeftMenuCaptionModel : UIC.UIElementModels.TopButtons.ITopPanelItem
	{
		ILeftMenuCaptionView _View;

		public LeftMenuCaptionModel(AppWindow wnd, IGroup group)
		{
			_View = UIElementModelsViewCreator.Factory.CreateLeftMenuCaptionView(wnd, group);
		}

		public void SetCaption(string s)
		{
			_View.SetCaption(s);
		}
		public void SetVisible(bool visible)
		{
			_View.SetVisible(visible);
		}

		public bool ITopPanelItem_UpdateWidthPull(ref double parentWidth)
		{
			return _View.ITopPanelItem_UpdateWidthPull(ref parentWidth);
		}

		public bool ITopPanelItem_RequestFocusIfVisible()
		{
			return false;
		}

		public void ITopPanelItem_UpdateAfterScale()
		{
			_View.UpdateAfterScale();
		}

		public void OnDestroy()
		{
		}

		public bool ApplyWidth(double parentWidth)
		{
			return _View.ApplyWidth(parentWidth);
		}
	}
}
