/*
 * Lets a view set its background color and report a temporary one.
 */
namespace PriroRel.MyViews.Helpers;

public interface IChangeColor
{
	void MySetBackgroundColor(Microsoft.Maui.Graphics.Color color);
	Microsoft.Maui.Graphics.Color GetTempBackgroundColor();

}
