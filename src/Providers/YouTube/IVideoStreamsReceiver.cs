/*
 * Callback that receives a video's stream list, the caller's film and tag, and an error object or
 * null.
 */
using System.Collections.Generic;
using TALSALIA.Engines;
using VOD;

namespace Providers.YouTube
{
    public interface IVideoStreamsReceiver
    {
        void Youtube_ReceiveStreamsList(YoutubeVideoID id, List<YoutubeVideoStream> videoList, object film, ERequestDetailsTag tag, TextErrorMsg errorOrNull);
    }
}
