/*
 * Platform picture-in-picture control: check support, check the current mode, and switch it on or
 * off with a bool result.
 */
namespace UIC.PlatformDepended
{
    public interface IOsPictureInPicture
    {
        bool IsPossible ();
        bool IsPipMode ();
        bool EnablePip (bool enable);
    }
}
