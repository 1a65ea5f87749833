/*
 * A provider for an ad-hoc playlist of absolute file paths, given as an array or read from a text
 * file. Channels keep full paths as urls. Their folder names are taken relative to the deepest
 * directory that contains every file.
 */
using System;
using System.IO;
using System.Collections.Generic;
using BaseTypes;
using ExchangeHub;
using ChList.Helpers;
using Providers.Devices;
using ChList;
using ChList.Tree;
using Task = ExchangeHub.Task;

namespace Providers.LocalFiles
{
    public class FilesPlaybackListProvider : LocalFilesProviderBase
	{

		List<string> m_Files = new List<string>();

		public FilesPlaybackListProvider(DeviceIDWT devID, ProviderType pt)
			: base(devID, pt)
		{
		}

		public override string GetCaption()
		{
			return PredefindedTreeCaptions._m.GetPlaylistCaption();
		}

		/// <summary>
		/// _bDelayNeedSetChannel is raised before ScanOrUpdate, so the queued CollectLocalFilesTask
		/// carries the set-channel request; the base class clears the flag afterwards.
		/// </summary>
		private void ApplyListAndSetChannel(string[] list)
		{
			m_Files.Clear();
			m_Files.AddRange(list);

			var tasks = new List<Task>();
			_bDelayNeedSetChannel = true;

			ScanOrUpdate(null, tasks, false);
			TaskManager._m.AddTasks(tasks);

			var tree = ChannelList._m.FindTreeForProvider(this);
			if (tree != null)
			{
				ChannelList._m.SelectList(tree.Parameters.m_FileName, false);
			}
		}

		/// <summary>
		/// There is no folder to walk, because ReadFolders below builds channels from m_Files
		/// directly.
		/// </summary>
		protected override string[] GetFolders()
		{
			return new string[0];
		}

		public override void SetDefaultChannelTreeParams(ChListTreeParameters p)
		{
			base.SetDefaultChannelTreeParams(p);

			p.m_GroupType = ChList.Tree.EGroupType.Folder;
			p.m_SortType = ChList.Tree.ESortType.Caption;
		}

		private string SafeGetDirectoryName(string path)
		{
			return System.IO.Path.GetDirectoryName(path) ?? string.Empty;
		}

		/// <summary>
		/// This is an ordinal prefix test plus a boundary check. For root "/a/b", dir "/a/b/c"
		/// passes but "/a/bc" fails. An empty root accepts everything.
		/// </summary>
		private static bool IsUnderRoot(string dir, string root)
		{
			if (root.Length == 0)
			{
				return true;
			}
			if (dir.Length < root.Length || string.CompareOrdinal(dir, 0, root, 0, root.Length) != 0)
			{
				return false;
			}
			char last = root[root.Length - 1];
			return dir.Length == root.Length
				|| last == Path.DirectorySeparatorChar || last == Path.AltDirectorySeparatorChar
				|| dir[root.Length] == Path.DirectorySeparatorChar || dir[root.Length] == Path.AltDirectorySeparatorChar;
		}

		/// <summary>
		/// The common root starts at the first file's directory and is shortened until every file's
		/// directory lies under it. For example, "/m/x/1.mp3" and "/m/y/2.mp3" give "/m". Errors
		/// are logged and a partial result is returned.
		/// </summary>
		public override List<Channel> ReadFolders(ref bool bTerminate)
		{
			var result = new List<Channel>();
			ushort index = 0;

			try
			{
				if (m_Files.Count > 0)
				{
					string root = SafeGetDirectoryName(m_Files[0]);

					foreach (var f in m_Files)
					{
						string dir = SafeGetDirectoryName(f);
						// Walking root up until it is no longer than dir keeps it a real directory.
						while (dir.Length < root.Length)
						{
							root = SafeGetDirectoryName(root);
						}

						while (!IsUnderRoot(dir, root))
						{
							root = SafeGetDirectoryName(root);
							if (string.IsNullOrEmpty(root))
							{
								break;
							}
						}
					}

					// With isPlaylist true, ConvertFiles stores full paths as urls and folder
					// names relative to root.
					ConvertFiles(result, root, "", m_Files.ToArray(), ref index, ref bTerminate, true);
				}
			}
			catch (Exception e)
			{
				TaskManager._m.m_Log.WriteLine(e.ToString());
			}

			return result;
		}

		public override bool ScanOrUpdate(ProvidersEngine.MyDialogOwner parent, List<Task> tasks, bool forscan)
		{
			if (m_Files.Count > 0)
			{
				return base.ScanOrUpdate(parent, tasks, forscan);
			}

			return true;
		}

		public override void GetTaskListForProviderUpdate(UpdateProviderRequestParams p)
		{
		}

		/// <summary>
		/// A non-empty name replaces the list with that file's lines, one path per line. Nothing
		/// happens unless the playlist provider is registered, and true is returned either way.
		/// </summary>
		public static bool CreatePlaylistAndOpenFirst(string name, string[] list)
		{
			if (!string.IsNullOrEmpty(name))
			{
				list = System.IO.File.ReadAllLines(name);
			}

			var prv = ProvidersManager._m.FindProviderForDeviceID(NetProviders.g_LocalFiles_PlaybackList.m_BaseDeviceID.m_ID) as FilesPlaybackListProvider;
			if (prv != null)
			{
				prv.ApplyListAndSetChannel(list);
			}

			return true;
		}
	}

	public class FilesPlaybackListProviderType : LocalFilesProviderTypeBase
	{
		public FilesPlaybackListProviderType(DeviceIDWT devID)
		: base(devID)
		{
			m_SingleProvider = new FilesPlaybackListProvider(devID, this);
		}
	}
}
