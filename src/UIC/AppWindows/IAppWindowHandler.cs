namespace UIC.AppWindows
{
    /// <summary>
    /// The native window (handler) of one app window, handed in by the platform when it creates
    /// the window's page; the platform's window handler implements it.
    /// </summary>
    public interface IAppWindowHandler
    {
    }
}
