/*
 * Callback that receives one step of a video list, marked as first or not, with its VOD path.
 */
using System.Collections.Generic;
using VOD;

namespace Providers.YouTube
{
    public interface IVideosReceiver
    {
        void Youtube_ReceiveVideoList(FilmsReceiverParams.EListStep state, List<YoutubeVideo> videoList, bool isFirst, VodPath vodPath);
    }
}
