using Microsoft.Maui.Controls;
using UIC.AppWindows;
using UIC.UIElementModels;
using UIC.UIElementModels.TopButtons;

namespace PriroRel.UIElements.TopPanel
{
	/// <summary>The battery level in percent in the tool bar, where the device has a battery.</summary>
	public class TopPanelBatteryLevelView : ITopPanelItem
	{
		readonly MyViews.CaptionLabel _Label = new MyViews.CaptionLabel() { VerticalOptions = LayoutOptions.Center, MaxLines = 1 };
		readonly bool _bNeed;

		public TopPanelBatteryLevelView(IGroup parent, AppWindow wnd)
		{
			_bNeed = FtvPlatformDepended.BatteryLevel.IsNeedBattery();
			_Label.IsVisible = _bNeed;
			parent.AddChild(_Label);
			OnTimer();
		}

		public void OnTimer()
		{
			if (!_bNeed)
				return;
			string s = ((int)System.Math.Round(FtvPlatformDepended.BatteryLevel.GetBatteryLevelF() * 100)).ToString() + "%";
			if (_Label.Text != s)
				_Label.Text = s;
		}

		public void OnDestroy() { }

		public bool ITopPanelItem_UpdateWidthPull(ref double parentWidth)
		{
			if (!_bNeed)
				return false;
			double w = _Label.Width > 0 ? _Label.Width : UIC.Dimentions.ToolBarButtonSize;
			_Label.IsVisible = parentWidth >= w;
			if (!_Label.IsVisible)
				return false;
			parentWidth -= w;
			return true;
		}

		public bool ITopPanelItem_RequestFocusIfVisible() => false;
		public void ITopPanelItem_UpdateAfterScale() { _Label.ISkinUpdate_Update(); }
	}
}
