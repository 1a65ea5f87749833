using Microsoft.Maui.Controls;
using PriroRel.MyViews;
using UIC.UIElementModels;
using UIC.UIElementModels.TopPanel;

namespace PriroRel.UIElements.TopPanel
{
	/// <summary>
	/// A caption text in a tool bar: it takes the width left by the buttons and hides when
	/// there is none.
	/// </summary>
	public class SimpleToolBarLabelView : IToolBarLabelView
	{
		readonly CaptionLabel _Label = new CaptionLabel() { VerticalOptions = LayoutOptions.Center, MaxLines = 1 };

		public SimpleToolBarLabelView(IGroup group)
		{
			group.AddStarChild(_Label, false);
		}

		public void SetText(string s)
		{
			_Label.Text = s;
		}

		/// <summary>The caption takes what is left, so it pulls no width from the buttons.</summary>
		public bool ITopPanelItem_UpdateWidthPull(ref double parentWidth)
		{
			return false;
		}

		public bool ApplyWidth(double parentWidth)
		{
			bool visible = parentWidth > UIC.Dimentions.ToolBarButtonSize && !string.IsNullOrEmpty(_Label.Text);
			_Label.IsVisible = visible;
			if (visible)
				_Label.MaximumWidthRequest = parentWidth;
			return visible;
		}

		public void UpdateAfterScale()
		{
			_Label.ISkinUpdate_Update();
		}
	}
}
