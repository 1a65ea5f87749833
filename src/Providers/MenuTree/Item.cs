using System.Collections.Generic;

namespace Providers.MenuTree
{
	/// <summary>
	/// A node of the TV sources menu: a tuner with its providers, a provider, or "all" of a group
	/// (its tag is a GroupProvidersItemTag).
	/// </summary>
	public class Item
	{
		public string Text = "";
		public object Tag;
		public bool IsAll;
		public EImages Image = EImages.Empty_Slot;
		public List<Item> Nodes = new List<Item>();

		public Item(string text, object tag)
		{
			Text = text;
			Tag = tag;
		}

		public string GetText()
		{
			return Text;
		}
	}

	/// <summary>
	/// The providers an "all" item of the menu stands for.
	/// </summary>
	public class GroupProvidersItemTag : List<Provider>
	{
		public GroupProvidersItemTag(IEnumerable<Provider> list) : base(list)
		{
		}
	}
}
