using Xunit;

namespace Tests.Host
{
    /// <summary>
    /// A later start plays the channel that played last (the default start option "last channel").
    /// </summary>
    public class RestoreLastChannelTests
    {
        [Fact]
        public void TheChannelPlayedFromTheListPlaysAgainAtTheNextStart()
        {
            using var server = new ServedFolder();
            server.Put("one.wav", ServedFolder.Wav(10));
            server.Put("two.wav", ServedFolder.Wav(10));
            string url = server.Root + "/";
            var requested = server.Requests;
            // run 1: the file given at start becomes a list of channels
            var (data, m3u, output) = ImportedList.Import("#EXTM3U\n#EXTINF:-1 tvg-chno=\"1\" group-title=\"News\",Chan One\n" + url + "one.wav\n" +
                "#EXTINF:-1 tvg-chno=\"2\" group-title=\"Music\",Chan Two\n" + url + "two.wav\n");
            try
            {
                Assert.Contains("left side: IPTV_Properties", output);

                // run 2: the channel list at the start (the TV tree holds channels) > the list > the folder Music > its channel
                var (exitCode, run2, _) = HostSession.Run(data, null, ("Enter", "- Music"), ("Enter", "- 2. Chan Two"), ("Enter", "left side: None"));
                Assert.True(exitCode == 0, run2);
                var last = run2.Split("==== screen")[^1];
                Assert.True(last.Contains("right side: Video2") || last.Contains("right side: Radio"), run2);

                // run 3: no keys; the first screen plays, and it is that channel's stream that is asked for
                lock (requested)
                    requested.Clear();
                bool Asked() { lock (requested) return requested.Count > 0; }
                using (var h = new HostSession(data))
                {
                    h.WaitFor(_ => Asked());
                    Assert.True(h.Quit() == 0, h.Output);
                    output = h.Output;
                }
                Assert.DoesNotContain("UI thread:", output);
                var first = output.Split("==== screen")[1];
                Assert.True(first.Contains("right side: Video2") || first.Contains("right side: Radio"), output);
                lock (requested)
                    Assert.Equal("GET /two.wav", Assert.Single(requested.Distinct()));
            }
            finally
            {
                ImportedList.Delete(data);
            }
        }
    }
}
