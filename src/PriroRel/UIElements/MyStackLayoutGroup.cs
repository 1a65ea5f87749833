/*
 * Adapts MAUI layouts to the IGroup interface the element views add themselves to.
 * MyStackLayoutGroup appends views to a StackLayout and has no per-row sizing, so AddStarChild
 * acts like AddChild and returns -1, and SetVisible by index does nothing. MyGridGroupVert stacks
 * views in column 0 of a Grid, with an Auto row for each normal child and a Star row for each star
 * child. It returns the star child's row index so SetVisible can later collapse or restore that
 * row.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui;
using UIC.UIElementModels;
using Microsoft.Maui.Layouts;

namespace PriroRel.UIElements
{
    //==================================================================
    internal class MyStackLayoutGroup : IGroup
    {
        protected StackLayout _Layout;
        //==================================================================
        public MyStackLayoutGroup(StackLayout parent)
        {
            _Layout = parent;
        }

        //==================================================================
        public void AddChild(object o)
        {
            // Children are cast to View, so anything that is not a MAUI View throws
            // InvalidCastException.
            _Layout.Children.Add((Microsoft.Maui.Controls.View)o);
        }
        //==================================================================
        public int AddStarChild(object child, bool toLastUsedItem)
        {
            _Layout.Children.Add((Microsoft.Maui.Controls.View)child);
            // A value of -1 tells the caller there is no row index to pass to SetVisible.
            return -1;
        }
        //==================================================================
        public void SetVisible(int index, bool visible)
        {
        }
        //==================================================================
        public object IGroup_GetParent()
        {
            return _Layout;
        }
        //==================================================================
        public int GetChildCount()
        {
            return _Layout.Children.Count;
        }
        //==================================================================
        public object IGroup_GetChild(int index)
        {
            // The index must lie within the current child count, or the list indexer throws.
            return _Layout.Children[index];
        }
        //==================================================================
        public void ClearChilds()
        {
            _Layout.Children.Clear();
        }
    }//class MyStackLayoutGroup


    //==================================================================
    public class MyGridGroupVert : IGroup
    {
        protected Grid _Layout;
        //==================================================================
        public MyGridGroupVert(Grid parent)
        {
            _Layout = parent;
        }

        public virtual void AddChild(object o)
        {
            // The row is added first so the view goes into the new last row; with 3 rows already
            // present, for example, the view lands in row 3.
            _Layout.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            FrameworkConverter.GridAdd(_Layout, (View)o, 0, _Layout.RowDefinitions.Count - 1);
        }

        public virtual int AddStarChild(object child, bool toLastUsedItem)
        {
            // The count is read before the row is added, so it equals the new row's index.
            int index = _Layout.RowDefinitions.Count;
            _Layout.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Star });
            FrameworkConverter.GridAdd(_Layout, (View)child, 0, index);
            return index;
        }
        public virtual void SetVisible(int index, bool visible)
        {
            // Showing the row restores Star height and hiding it sets 0. A row added as Auto
            // becomes Star if it is passed here as visible.
            _Layout.RowDefinitions[index].Height = visible ? GridLength.Star : 0;
        }

        public object IGroup_GetParent()
        {
            return _Layout;
        }

        public int GetChildCount()
        {
            // This counts children, not row definitions.
            return _Layout.Children.Count;
        }

        public object IGroup_GetChild(int index)
        {
            return _Layout.Children[index];
        }

        public virtual void ClearChilds()
        {
            // Rows and children are cleared together so the next AddChild starts again at row 0.
            _Layout.RowDefinitions.Clear();
            _Layout.Children.Clear();
        }
    } //class MyGrid
} //namespace PriroRel::UIElements
