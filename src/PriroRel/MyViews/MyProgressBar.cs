using Microsoft.Maui.Controls;

namespace PriroRel.MyViews
{
	/// <summary>
	/// A progress bar set in percent (Value100, bindable), in the colours of the skin.
	/// </summary>
	public class MyProgressBar : ProgressBar
	{
		public static readonly BindableProperty Value100Property = BindableProperty.Create(nameof(Value100), typeof(double), typeof(MyProgressBar), 0.0,
			propertyChanged: (b, o, n) => ((MyProgressBar)b).Progress = System.Math.Clamp((double)n / 100.0, 0, 1));

		public MyProgressBar()
		{
			if (ProgSharedRes.MyColors.ProgressBarForeground != null)
				ProgressColor = ProgSharedRes.MyColors.ProgressBarForeground;
			if (ProgSharedRes.MyColors.ProgressBarBackground != null)
				BackgroundColor = ProgSharedRes.MyColors.ProgressBarBackground;
		}

		public double Value100
		{
			get => (double)GetValue(Value100Property);
			set => SetValue(Value100Property, value);
		}
	}
}
