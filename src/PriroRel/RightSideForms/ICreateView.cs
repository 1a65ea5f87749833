/*
 * Builds a MAUI View from a MyBundle state.
 */
using UIC.UIElementModels;

namespace PriroRel.RightSideForms;

public interface ICreateView
{
	Microsoft.Maui.Controls.View CreateView(MyBundle state);
}
