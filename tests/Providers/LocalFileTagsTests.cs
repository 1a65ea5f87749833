using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using BaseTypes;
using Providers;
using Providers.Devices;
using Xunit;

namespace Tests.Providers
{
	public class LocalFileTagsTests
	{
		/// <summary>
		/// A music folder's import (the program's CollectLocalFilesTask) hands its files to the tag
		/// reader: the channel of a tagged MP3 gets its title as caption (caption from tags) and its
		/// album, genre and performers, which the local file's Properties show.
		/// </summary>
		[Fact]
		public void AMusicFolderImportReadsTheTagsOfItsFiles()
		{
			using var env = new ProvidersEnv();
			var folder = Path.Combine(env.Dir, "music");
			Directory.CreateDirectory(folder);
			Tests.Host.HostSessionTests.WriteMp3(Path.Combine(folder, "01 track.mp3"), "Song Title", "Test Album", "Jazz", "Some Singer");
			DeviceIDWT dev = VirtualDevID.GetUniqDeviceID(NetProviders.g_LocalFiles_MyMusicFolder.m_BaseDeviceID);
			ProviderType pt = NetProviders.CreateProviderTypeDeviceID(dev);
			pt.DeviceInfo = new DeviceInfoWrapper(NetProviders.g_LocalFiles_MyMusicFolder, true) { m_ID = dev, Enabled = true };
			var prov = (global::Providers.LocalFiles.MyMusicFolderProvider)pt.GetProvidersOfTuner(EGetProvidersType.All)[0];
			prov.m_Folder = folder;
			TvSourcesManager._m.AddNewNetProviderTuner(pt);

			string error = null;
			Assert.True(new ExchangeHub.Tasks.CollectLocalFilesTask(prov, false).TryOfflineUpdate(new List<ExchangeHub.Task>(), ref error));
			var ch = ChList.ChannelList._m.GetDevGroup(prov.GetShortProviderID().m_DeviceID.All).Channels.Single();
			for (int i = 0; i < 200 && ch.FileMetaData?.m_Performers == null; i++)
				Thread.Sleep(100);
			Assert.NotNull(ch.FileMetaData);
			Assert.Equal("Song Title", ch.m_Caption);
			Assert.Equal(("Test Album", "Jazz", "Some Singer"), (ch.FileMetaData.m_Album, ch.FileMetaData.m_Genres, ch.FileMetaData.m_Performers));
		}
	}
}
