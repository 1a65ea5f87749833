/*
 * Scanner side label view with value text and visibility.
 */
namespace UIC.UIElementModels.Scanner
{
    public interface IScanerRightLabelView
    {
        void SetValueText(string s);
        void SetVisible (bool v);
    }
}
