/*
 * Contract that returns the video renderer's identifier as a string.
 */
namespace UIC.DialogPanels.OptionsDlgPanels.Helpers
{
    public interface IGetVideoRendererID
    {
        string IGetVideoRendererID_Get();
    }
}
