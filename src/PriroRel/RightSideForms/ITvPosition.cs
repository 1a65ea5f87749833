/*
 * Places, resets and sets margins of a TV view inside a given Grid.
 */
namespace PriroRel.RightSideForms;

public interface ITvPosition
{
	void ITvPosition_Set(Microsoft.Maui.Controls.Grid parent);
	void ITvPosition_Reset();
	void ITvPosition_SetMargin(Microsoft.Maui.Thickness m);
}
