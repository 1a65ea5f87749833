namespace PriroRel.MyViews.CLOLV
{
	/// <summary>The guide progress of the current programme under a channel of the list.</summary>
	internal class FormsMyProgressBar : MyProgressBar
	{
		public FormsMyProgressBar()
		{
			HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.Fill;
		}
	}
}
