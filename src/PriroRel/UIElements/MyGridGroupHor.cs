using Microsoft.Maui;
using Microsoft.Maui.Controls;
using UIC.UIElementModels;

namespace PriroRel.UIElements
{
	/// <summary>
	/// An element group over a grid row: each child gets its own column (auto, or star for
	/// AddStarChild), as the tool bars and header buttons need.
	/// </summary>
	public class MyGridGroupHor : IGroup
	{
		protected Grid _Layout;

		public MyGridGroupHor(Grid parent)
		{
			_Layout = parent;
		}

		public virtual void AddChild(object o)
		{
			_Layout.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
			FrameworkConverter.GridAdd(_Layout, (View)o, _Layout.ColumnDefinitions.Count - 1, 0);
		}

		public virtual int AddStarChild(object child, bool toLastUsedItem = false)
		{
			int index = _Layout.ColumnDefinitions.Count;
			_Layout.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
			FrameworkConverter.GridAdd(_Layout, (View)child, index, 0);
			return index;
		}

		public virtual void SetVisible(int index, bool visible)
		{
			_Layout.ColumnDefinitions[index].Width = visible ? GridLength.Star : 0;
		}

		public object IGroup_GetParent()
		{
			return _Layout;
		}

		public int GetChildCount()
		{
			return _Layout.Children.Count;
		}

		public object IGroup_GetChild(int index)
		{
			return _Layout.Children[index];
		}

		public virtual void ClearChilds()
		{
			_Layout.ColumnDefinitions.Clear();
			_Layout.Children.Clear();
		}
	}
}
