using Microsoft.Maui.Controls;
using UIC.AppWindows;
using UIC.UIElementModels;
using UIC.UIElementModels.TopButtons;

namespace PriroRel.UIElements.TopPanel
{
	/// <summary>The time of day in the tool bar, renewed on the OSD timer.</summary>
	public class TopPanelClockView : ITopPanelItem
	{
		readonly MyViews.CaptionLabel _Label = new MyViews.CaptionLabel() { VerticalOptions = LayoutOptions.Center, MaxLines = 1 };

		public TopPanelClockView(IGroup parent, AppWindow wnd)
		{
			parent.AddChild(_Label);
			OnTimer();
		}

		public void OnTimer()
		{
			string s = Tools.TimeFormat.ShortTimeStringUtc(System.DateTime.UtcNow);
			if (_Label.Text != s)
				_Label.Text = s;
		}

		public void OnDestroy() { }

		/// <summary>Takes the width of its text from the free width, when it fits.</summary>
		public bool ITopPanelItem_UpdateWidthPull(ref double parentWidth)
		{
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
