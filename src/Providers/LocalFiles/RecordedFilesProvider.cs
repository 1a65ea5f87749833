using System;
using System.Collections.Generic;
using BaseTypes;
using ChList;
using ExchangeHub;
using Providers.Devices;
using Task = ExchangeHub.Task;

namespace Providers.LocalFiles
{
	/// <summary>
	/// The recordings: the files of the record folder (recording formats and videos) as a list.
	/// </summary>
	public class RecordedFilesProvider : LocalFilesProviderBase
	{
		public RecordedFilesProvider(DeviceIDWT devID, ProviderType pt)
			: base(devID, pt)
		{
		}

		public override string GetRootFolder()
		{
			return TALSALIA.Engines.Settings.EnginesSettings.Record.RecordPath ?? "";
		}

		protected override bool IsGoodFileNameExt(string ext)
		{
			return Array.IndexOf(RECORDED_EXT, ext.ToLowerInvariant()) >= 0 || IsSupportedVideoOrAudio(ext);
		}

		public static bool IsRecordedTree(ChannelTree t)
		{
			return t != null && t.Parameters.IsDevIDPresent(NetProviders.g_LocalFiles_Recorded.m_BaseDeviceID.m_ID.All);
		}

		/// <summary>
		/// Reads the record folder again (a recording started or the folder changed).
		/// </summary>
		public static void CreateListOrRefreshIfNeed()
		{
			var p = ProvidersManager._m.FindProviderForDeviceID(NetProviders.g_LocalFiles_Recorded.m_BaseDeviceID.m_ID) as RecordedFilesProvider;
			if (p == null)
				return;
			var tasks = new List<Task>();
			p.ScanOrUpdate(null, tasks, false);
			if (tasks.Count > 0)
				TaskManager._m.AddTasks(tasks);
		}
	}

	public class RecordedFilesProviderType : LocalFilesProviderTypeBase
	{
		public RecordedFilesProviderType(DeviceIDWT devID)
			: base(devID)
		{
			m_SingleProvider = new RecordedFilesProvider(devID, this);
		}
	}
}
