/*
 * Scanner progress view moved by step number; the step count is given when the factory creates it.
 */
namespace UIC.UIElementModels.Scanner
{
    public interface IScanerStateView
    {
        void SetValue (int step);
    }
}
