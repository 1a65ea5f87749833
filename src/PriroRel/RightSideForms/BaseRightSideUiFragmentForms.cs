using UIC.AppWindows;
using UIC.RightSide;
using UIC.UIElementModels;

namespace PriroRel.RightSideForms
{
	/// <summary>
	/// Base of the MAUI panels of the right side (video, radio, guide, scheduler, options): the
	/// right side manager asks the panel for its view and puts it in the OSD parent panel.
	/// </summary>
	public abstract class BaseRightSideUiFragmentForms : UicRightSideUiFragment, ICreateView
	{
		protected BaseRightSideUiFragmentForms(AppWindow wnd) : base(wnd)
		{
		}

		public abstract Microsoft.Maui.Controls.View CreateView(MyBundle state);
	}
}
