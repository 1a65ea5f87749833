using Microsoft.Maui.Controls;

namespace PriroRel.MyViews
{
	/// <summary>
	/// The plain stack layout of the panels; the name only helps when the view tree is dumped.
	/// </summary>
	public class DefaultFrameworkStackLayout : StackLayout
	{
		public readonly string DebugName;

		public DefaultFrameworkStackLayout(string debugName)
		{
			DebugName = debugName;
			Spacing = 0;
		}
	}
}
