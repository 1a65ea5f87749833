using UIC.UIElementModels.List;

namespace PriroRel.MyViews
{
	/// <summary>
	/// Base of the item models that the MAUI lists (MyListView) show; the cells bind to their
	/// properties and to BackColor.
	/// </summary>
	public abstract class FTVListItemModelBase : ListItemBaseModel
	{
		protected FTVListItemModelBase(ListStateAndBackground own, IListItemBaseModelClickReceiver cr) : base(own, cr)
		{
		}
	}
}
