using Microsoft.Maui.Controls;
using UIC.UIElementModels;

namespace PriroRel.UIElements
{
	/// <summary>A progress bar of a page (downloads, scanning): value out of max.</summary>
	public class ProgressBarView : IOptionsProgressBarView
	{
		readonly ProgressBar _Bar = new ProgressBar() { HorizontalOptions = LayoutOptions.Fill };
		int _Max = 100, _Value;

		public ProgressBarView(IGroup group, ProgressBarModel model)
		{
			if (ProgSharedRes.MyColors.ProgressBarForeground != null)
				_Bar.ProgressColor = ProgSharedRes.MyColors.ProgressBarForeground;
			if (ProgSharedRes.MyColors.ProgressBarBackground != null)
				_Bar.BackgroundColor = ProgSharedRes.MyColors.ProgressBarBackground;
			_Bar.Margin = new Microsoft.Maui.Thickness(UIC.Dimentions.LeftRightBorder, UIC.Dimentions.ButtonTBPadding);
			group.AddChild(_Bar);
		}

		void Update() => _Bar.Progress = _Max > 0 ? System.Math.Clamp((double)_Value / _Max, 0, 1) : 0;

		public void SetValue(int v) { _Value = v; Update(); }
		public void SetMax(int v) { _Max = v; Update(); }
		public void SetVisible(bool v) => _Bar.IsVisible = v;
	}
}
