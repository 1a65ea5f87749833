// The program keeps its managers in statics (ChannelList._m, ProvidersManager._m, ...): one test at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
