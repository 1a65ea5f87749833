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
	}
}
