/*
 * Empty internal model with only a parameterless constructor and no state or behavior.
 */
using UIC.AppWindows;
using UIC.Managers;
using UIC.UIElementModels.TopButtons;

namespace UIC.UIElementModels.TopPanel
{
	internal class LabelModel
	{
		public LabelModel()
		{
		}


	}
}
