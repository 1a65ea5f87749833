using Microsoft.Maui.Controls;

namespace PriroRel.MyViews
{
	/// <summary>
	/// The plain grid of the panels; the name only helps when the view tree is dumped.
	/// </summary>
	public class DefaultFrameworkGrid : Grid
	{
		public readonly string DebugName;

		public DefaultFrameworkGrid(string debugName)
		{
			DebugName = debugName;
			RowSpacing = 0;
			ColumnSpacing = 0;
		}

		/// <summary>
		/// For narrow screens: what stands in the second column goes under the first one, which
		/// then takes the whole width.
		/// </summary>
		public static void MoveSecondColumn2SecondRow(Grid g)
		{
			if (g.ColumnDefinitions.Count < 2)
				return;
			int rows = System.Math.Max(1, g.RowDefinitions.Count);
			while (g.RowDefinitions.Count < rows * 2)
				g.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
			foreach (var c in g.Children)
				if (c is BindableObject b && Grid.GetColumn(b) == 1)
				{
					Grid.SetColumn(b, 0);
					Grid.SetRow(b, Grid.GetRow(b) + rows);
				}
			g.ColumnDefinitions[0].Width = GridLength.Star;
			g.ColumnDefinitions.RemoveAt(1);
		}
	}
}
