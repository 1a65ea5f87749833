using System;
using System.Linq;
using System.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;

#if USE_WINUI
using ContentControl = Microsoft.UI.Xaml.Controls.ContentControl;
#endif

namespace PriroRel.WinUI3Windows
{
    class WinUI3ElemetsTreeDump
	{
		public void DumpControl(Microsoft.UI.Xaml.UIElement element)
		{		
			StringBuilder sb;
			VisualTreePrinter.PrintTree(element, out sb);

			TALSALIA.UILog.Log(sb.ToString());
		}

		private static string D2I(double d)
		{
			if (double.IsNaN(d)) return "N";
			if (double.IsInfinity(d)) return "I";
			return ((int)d).ToString();
		}

		private static int g_ResetCounter = 1;

		public static class VisualTreePrinter
		{
			/// <summary>
			/// Prints the visual tree starting from the specified root element, including any child elements recursively.
			/// </summary>
			/// <remarks>This method outputs the hierarchy of UI elements in a tree-like format, making it
			/// easier to visualize the structure of a WinUI 3 application's visual elements. The method handles various
			/// control types by including specific properties for common control types like Grid, StackPanel, etc., enhancing the
			/// clarity of the tree structure.</remarks>
			/// <param name="root">The root element of the visual tree to print. If null, the method returns without printing anything.</param>
			public static void PrintTree(UIElement root, out StringBuilder output)
			{
				output = new StringBuilder();

				if (root == null) return;
								
				output.AppendLine(GetElementDescriptor(root));
				
				int count = VisualTreeHelper.GetChildrenCount(root);
				for (int i = 0; i < count; i++)
				{
					var child = VisualTreeHelper.GetChild(root, i);
					
					BuildTree(child, output, "", i == (count - 1));
				}
			}
			/// <summary>
			/// Builds a representation of an element in the visual tree, including its child elements, formatted to show hierarchy.
			/// </summary>
			/// <remarks>This method generates a string representation of the visual tree, with each element's type
			/// and name. The tree structure is represented using lines that indicate parent-child relationships,
			/// making it easier to visualize the hierarchy.</remarks>
			/// <param name="element">The element to represent in the visual tree.</param>
			/// <param name="sb">The StringBuilder instance to which the tree representation will be appended.</param>
			/// <param name="indent">The indentation level used for formatting the tree structure.</param>
			/// <param name="isLast">A boolean indicating whether the element is the last child of its parent, affecting the formatting.</param>
			private static void BuildTree(DependencyObject element, StringBuilder sb, string indent, bool isLast)
			{
				sb.Append(indent);
				sb.Append(isLast ? "└── " : "├── ");
				sb.AppendLine(GetElementDescriptor(element));

			
				string nextIndent = indent + (isLast ? "    " : "│   ");

				int count = VisualTreeHelper.GetChildrenCount(element);
				for (int i = 0; i < count; i++)
				{
					var child = VisualTreeHelper.GetChild(element, i);
					BuildTree(child, sb, nextIndent, i == count - 1);
				}
			}
			
			private static string GetElementDescriptor(DependencyObject element)
			{
				string typeName = element.GetType().FullName ?? element.GetType().Name;

				if (element is not FrameworkElement fe)
				{
					return typeName;
				}

				string namePart = !string.IsNullOrEmpty(fe.Name) ? $" (Name: \"{fe.Name}\")" : string.Empty;

				string heightPart = GetHeightDescriptor(fe);
				string layoutPart = GetLayoutCoordinates(fe);

				string extraion = 
					fe switch
					{
						Grid grid => $" [Grid: {grid.RowDefinitions.Count} Rows x {grid.ColumnDefinitions.Count} Cols]",
						StackPanel panel => $" [StackPanel: {panel.Orientation}]",
						VariableSizedWrapGrid wrap => $" [WrapGrid: {wrap.Orientation}]",
						TextBlock text => $" [Text: \"{text.Text}\"]",
						TextBox tb => $" [Text: \"{tb.Text}\"]",
						Button btn when btn.Content is string s => $" [Content: \"{s}\"]",
						ContentControl cc when cc.Content is string s => $" [Content: \"{s}\"]",
						_ => string.Empty
					};

				return $"{typeName}{namePart}{heightPart}{layoutPart}{extraion}";
			}

			private static string GetHeightDescriptor(FrameworkElement fe)
			{
				string setHeight = double.IsNaN(fe.Height) ? "Auto" : $"{fe.Height:F0}px";
				string actualHeight = $"{fe.ActualHeight:F0}px";

				return $" [Height: Actual={actualHeight}, Set={setHeight}]";
			}

			private static string GetLayoutCoordinates(FrameworkElement fe)
			{
				StringBuilder sb = new StringBuilder();

				int row = Grid.GetRow(fe);
				int col = Grid.GetColumn(fe);
				int rowSpan = Grid.GetRowSpan(fe);
				int colSpan = Grid.GetColumnSpan(fe);

				if (row > 0 || col > 0 || rowSpan > 1 || colSpan > 1)
				{
					sb.Append($" [Grid.Row={row}");
					if (rowSpan > 1) sb.Append($", Span={rowSpan}");
					sb.Append($" | Grid.Col={col}");
					if (colSpan > 1) sb.Append($", Span={colSpan}");
					sb.Append("]");
				}

				double left = Canvas.GetLeft(fe);
				double top = Canvas.GetTop(fe);
				if (!double.IsNaN(left) || !double.IsNaN(top))
				{
					sb.Append($" [Canvas Pos: X={(double.IsNaN(left) ? 0 : left)}, Y={(double.IsNaN(top) ? 0 : top)}]");
				}

				return sb.ToString();
			}
		}
	}
}
