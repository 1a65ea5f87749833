/*
 * Thin model for a horizontal divider in a top panel group. It gets its view from the view factory
 * and forwards visibility changes to it.
 */
namespace UIC.UIElementModels.TopPanel
{
	public class HorizontalDivModel
	{
		IHorizontalDivView _View;

		public HorizontalDivModel(IGroup group, double widthOrMinus)
		{
			_View = UIElementModelsViewCreator.Factory.CreateHorizontalDivView(group, widthOrMinus);
		}

		/// <summary>
		/// Same as calling the other constructor with -1.
		/// </summary>
		public HorizontalDivModel(IGroup group)
		{
			_View = UIElementModelsViewCreator.Factory.CreateHorizontalDivView(group, -1);
		}
		public void SetVisible(bool v)
		{
			_View.IHorizontalDivView_SetVisible(v);
		}
	}
}
