using Microsoft.Maui.Controls;
using UIC.UIElementModels;

namespace PriroRel.UIElements
{
	/// <summary>
	/// A group of option elements in a vertical stack of its own, so the page can fill or empty
	/// it as a whole.
	/// </summary>
	public class MyGroupLayout : IMyGroupView
	{
		readonly StackLayout _Layout = new StackLayout() { Spacing = UIC.Dimentions.VerticalGroupsDiv, HorizontalOptions = LayoutOptions.Fill };
		readonly MyStackLayoutGroup _Group;

		public MyGroupLayout(IGroup parent, MyGroupModel model, bool addToParent)
		{
			_Group = new MyStackLayoutGroup(_Layout);
			if (addToParent)
				parent.AddChild(_Layout);
		}

		public IGroup IMyGroupView_GetGroup() => _Group;

		public void IMyGroupView_RemoveAll()
		{
			_Group.ClearChilds();
		}
	}
}
