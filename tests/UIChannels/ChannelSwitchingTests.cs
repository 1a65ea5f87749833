using System.Collections.Generic;
using System.IO;
using BaseTypes;
using ChList.Import;
using TALSALIA.Engines;
using Xunit;

namespace Tests.UIChannels
{
    public class ChannelSwitchingTests
    {
        /// <summary>
        /// A playlist's TV channel plays in the video panel and a radio one in the radio panel after
        /// the next start too: the channel base gives back the type the import gave.
        /// </summary>
        [Fact]
        public void PlaylistChannelsKeepTvOrRadioInTheChannelBase()
        {
            if (NoPCL.API.Owner == null)
                NoPCLImp.NoPCLImplementation.Init(null);
            var p = new BaseImportedChannel.ConvertParams();
            p.m_DevID.m_TunerType = ETunerType.IPTV;
            var imported = new List<BaseImportedChannel>
            {
                new BaseImportedChannel { Name = "News", Url = "http://127.0.0.1:9/news.ts" },
                new BaseImportedChannel { Name = "Jazz", Url = "http://127.0.0.1:9/jazz.mp3", IsTV = false },
            };
            var stream = new MemoryStream();
            var bw = new BinaryWriter(stream);
            foreach (var ch in BaseImportedChannel.Convert(imported, p))
                global::ChList.File.Channel2FileTags.Write(bw, ch);
            stream.Position = 0;
            var br = new BinaryReader(stream);
            var tv = global::ChList.File.Channel2FileTags.Read(br);
            var radio = global::ChList.File.Channel2FileTags.Read(br);
            Assert.Equal(("News", EChannelType.Tv), (tv.m_Caption, tv.ChannelType));
            Assert.Equal(("Jazz", EChannelType.Radio), (radio.m_Caption, radio.ChannelType));
        }

        /// <summary>
        /// The end of playback reaches the listeners of the current channel with the stop request
        /// (the channel list and the description panel read it), not with nothing.
        /// </summary>
        [Fact]
        public void StopReachesTheCurrentChannelListenersWithTheStopRequest()
        {
            var got = new List<SetChannelParams>();
            CurrentChannelStore.CurrentChannelChangedHandler h = got.Add;
            CurrentChannelStore.CurrentChannelChanged += h;
            try
            {
                // what Main hands on when the engine has stopped
                CurrentChannelStore.OnSetChannel(SetChannelParams.ParamsForStopAll(), BaseEngine.GraphID.Current());
            }
            finally
            {
                CurrentChannelStore.CurrentChannelChanged -= h;
            }
            var stop = Assert.Single(got);
            Assert.NotNull(stop);
            Assert.False(stop.IsPlayback);
            Assert.Null(CurrentChannelStore.UI_GetCurrent_Channel());
        }
    }
}
