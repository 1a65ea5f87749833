/*
 * Callback that receives extended video info together with the caller's tag object.
 */
namespace Providers.YouTube
{
    public interface IYoutubeVideoExtInfoReceiver
    {
        void Youtube_ReceiveVideoExtInfo(YoutubeVideoExtInfo info, object tag);
    }
}
