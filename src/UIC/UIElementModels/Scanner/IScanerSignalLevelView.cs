/*
 * Scanner signal level view with value text and visibility. Its SetValue takes an integer level, a
 * second integer and a visibility flag together.
 */
namespace UIC.UIElementModels.Scanner
{
    public interface IScanerSignalLevelView
    {
        void SetValueText (string s);
        void SetVisible (bool v);
        void SetValue(int value, int lockedOrMinus, bool visble);
    }
}
