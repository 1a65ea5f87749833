/*
 * A base for providers that turn files under a folder tree into channels. ReadFolders walks
 * GetFolders through ReadFolders2, and ConvertFiles stores each url relative to GetRootFolder with
 * '/' separators. RestoreFileName rebuilds the full path when a channel is opened, and
 * SetNewFileUrl performs the reverse after a rename. Scans are queued as CollectLocalFilesTask
 * instances, and the static helpers classify files by extension.
 */
using System;
using System.Collections.Generic;
using BaseTypes;
using NoPCL;
using TALSALIA.Customization;
using TALSALIA.Engines;
using ExchangeHub;
using Providers.OTTBase;
using ChList;
using ChList.Storage;
using Tools;
using ChList.Tree;
using Task = ExchangeHub.Task;

namespace Providers.LocalFiles
{
	public abstract class LocalFilesProviderBase : Provider
	{
		/// <summary>
		/// These lists are matched with IndexOf, so membership means a substring match on a
		/// lowercase extension that includes its dot.
		/// </summary>
		public static string AUDIO_EXT = ".aac.mp3.mpa.m4a.m4b.flac.ape.wav.ac3.mp2.wma.ogg.cue";
		public static string VIDEO_EXT = ".ts.mkv.mp4.webm.mpg.mpeg.avi.vob.divx.dash.3gp";
		public static string[] RECORDED_EXT = new[] { ".ts", ".aac", ".mpa", ".ac3" };

		public static string ALL_EXT
		{
			get
			{
				return VIDEO_EXT + AUDIO_EXT;
			}
		}

		/// <summary>
		/// Audio is checked first, then video; for example, ".mkv" gives Tv, while no or unknown
		/// extension gives Other.
		/// </summary>
		public static EChannelType GetImageByExt(string fname)
		{
			string ext = CfgString.ToLower(System.IO.Path.GetExtension(fname));
			if (ext.Length > 0)
			{
				if (AUDIO_EXT.IndexOf(ext) >= 0)
				{
					return EChannelType.Radio;
				}

				if (VIDEO_EXT.IndexOf(ext) >= 0)
				{
					return EChannelType.Tv;
				}
			}

			return EChannelType.Other;
		}

		/// <summary>
		/// The rtsp, mms and mmsh schemes count as video regardless of extension, and ".ts" is the
		/// one video extension excluded.
		/// </summary>
		public static bool IsVideoAndNotTS(string fname)
		{
			if (fname.IndexOf("://") > 0)
			{
				var prefix = CfgString.ToLower(fname.Substring(0, fname.IndexOf("://")));
				if (prefix == "rtsp" || prefix == "mms" || prefix == "mmsh")
				{
					return true;
				}
			}

			string ext = CfgString.ToLower(System.IO.Path.GetExtension(fname));
			if (ext.Length > 0)
			{
				if (ext != ".ts" && VIDEO_EXT.IndexOf(ext) >= 0)
				{
					return true;
				}
			}

			return false;
		}

		public static bool IsSupportedVideoOrAudio(string ext)
		{
			return VIDEO_EXT.IndexOf(ext) >= 0 || AUDIO_EXT.IndexOf(ext) >= 0;
		}

		public static bool IsTS(string fname)
		{
			string ext = CfgString.ToLower(System.IO.Path.GetExtension(fname));
			return ext == ".ts";
		}

		public bool m_bHideExt = true;
		public bool m_bHideFirstNumberInCaption = false;
		public bool m_bUseCaptionFromTags = true;
		/// <summary>
		/// _bFirstTime makes GetTaskListForProviderUpdate queue a scan only once per provider
		/// instance.
		/// </summary>
		bool _bFirstTime = true;
		/// <summary>
		/// The next ScanOrUpdate passes this flag to its task and then resets it.
		/// </summary>
		protected bool _bDelayNeedSetChannel;

		public LocalFilesProviderBase(DeviceIDWT devID, ProviderType pt)
			: base(devID, pt)
		{
		}

		protected virtual bool IsNeedFilePosition(SetChannelParams.ECondition condition)
		{
			return condition == SetChannelParams.ECondition.FirstSetChannel;
		}

		/// <summary>
		/// Only the copy receives the full path, while the original keeps its relative url; the
		/// resume position is read only on the first set-channel.
		/// </summary>
		public override bool UpdateDynamicUrlBeforeOpenChannel(GetUrlBaseParams prms, IGetUrlBaseCommandResult resultApi, bool forceNewSession)
		{
			prms.CopyOfChannel.m_Url = RestoreFileName(prms.OriginalChannel, GetRootFolder());
			if (IsNeedFilePosition(prms.Condition))
			{
				prms.FilePosition = TimeSpan.FromSeconds(prms.OriginalChannel.m_OriginalChannelNumberOrFilePositionInSeconds);
			}

			return true;
		}

		/// <summary>
		/// A null url gives "", and an empty root returns the url unchanged. Otherwise '/' becomes
		/// the platform separator; for example, root "/music" with url "rock/a.mp3" gives
		/// "/music/rock/a.mp3".
		/// </summary>
		public string RestoreFileName(Channel ch)
		{
			string url = ch.m_Url;
			if (url == null)
			{
				return "";
			}

			var folder = GetRootFolder();
			if (string.IsNullOrEmpty(folder))
			{
				return url;
			}

			var fileName = System.IO.Path.Combine(folder, url.Replace('/', System.IO.Path.DirectorySeparatorChar));
			return fileName;
		}

		/// <summary>
		/// This is the same as the instance overload, except that the root comes from the caller
		/// and there is no null-url guard.
		/// </summary>
		public static string RestoreFileName(Channel ch, string rootFolder)
		{
			string url = ch.m_Url;

			if (string.IsNullOrEmpty(rootFolder))
			{
				return url;
			}

			var fileName = System.IO.Path.Combine(rootFolder, url.Replace('/', System.IO.Path.DirectorySeparatorChar));
			return fileName;
		}

		/// <summary>
		/// The url is expected to start with the root folder. The root and one leading separator
		/// are cut off, and separators become '/'; for example, root "C:\M" with "C:\M\r\b.mp3"
		/// gives "r/b.mp3".
		/// </summary>
		public void SetNewFileUrl(Channel ch, string url)
		{
			var folder = GetRootFolder();
			if (string.IsNullOrEmpty(folder))
			{
				ch.m_Url = url;
				return;
			}

			var subUrl = url.Substring(folder.Length);
			if (subUrl.Length > 0)
			{
				if (subUrl[0] == System.IO.Path.DirectorySeparatorChar)
				{
					subUrl = subUrl.Remove(0, 1);
				}
			}

			//convert to unity separator
			if (System.IO.Path.DirectorySeparatorChar != '/')
			{
				subUrl = subUrl.Replace(System.IO.Path.DirectorySeparatorChar, '/');
			}

			ch.m_Url = subUrl;
		}

		public override void ShowDialog(ProviderType.ShowBasicDialogParams p)
		{
			PEMain.st.Dialogs.ProviderPropertiesDlg(new ProvidersEngine.ProviderPropertiesDlgParams(p,
			                                                                                        this,
			                                                                                        Providers.Devices.VirtualDevID.g_BaseInternetTVDeviceID.m_ID));
		}

		public override AvailableFunctions GetAvailableFunctions()
		{
			return AvailableFunctions.SavePlaylist | AvailableFunctions.Subtitles;
		}

		public override void SetDefaultChannelTreeParams(ChListTreeParameters p)
		{
			base.SetDefaultChannelTreeParams(p);

			p.m_GroupType = ChList.Tree.EGroupType.Folder;
			p.m_SortType = ChList.Tree.ESortType.Caption;
		}

		public override bool ScanOrUpdate(ProvidersEngine.MyDialogOwner parent, List<Task> tasks, bool forscan)
		{
			if (tasks != null)
			{
				tasks.Add(new ExchangeHub.Tasks.CollectLocalFilesTask(this, _bDelayNeedSetChannel));
			}
			// The flag is cleared even when tasks is null, so the set-channel request is lost if
			// no task is created.
			_bDelayNeedSetChannel = false;

			return true;
		}

		public override void GetTaskListForProviderUpdate(UpdateProviderRequestParams p)
		{
			if (p.bNeedChannelList)
			{
				if (_bFirstTime)
				{
					var tasks = new List<Task>();
					ScanOrUpdate(null, tasks, false);
					_bFirstTime = false;
					p.Result.AddRange(tasks);
				}
			}
		}

		public virtual string GetRootFolder()
		{
			return "";
		}

		protected virtual string[] GetFolders()
		{
			var root = GetRootFolder();
			if (!string.IsNullOrEmpty(root))
			{
				return new[] { root };
			}

			return null;
		}

		/// <summary>
		/// Exceptions are logged and whatever channels were collected so far are returned.
		/// </summary>
		public virtual List<Channel> ReadFolders(ref bool bTerminate)
		{
			var result = new List<Channel>();
			ushort index = 0;

			string root = GetRootFolder();
			try
			{
				if (GetFolders() != null)
				{
					foreach (string path in GetFolders())
					{
						ReadFolders2(result, path, root, "", ref index, ref bTerminate);
					}
				}
			}
			catch (Exception e)
			{
				TaskManager._m.m_Log.WriteLine(e.ToString());
			}

			return result;
		}

		/// <summary>
		/// Recursion is depth-first, with subdirectories handled before the current directory's
		/// files. With bMore2Levels, nested names are joined by '❚', as in "rock❚80s"; otherwise
		/// every deeper level keeps its top-level subfolder name. A directory-listing error is
		/// logged and the files are still read, while file-listing errors are ignored.
		/// </summary>
		public void ReadFolders2(List<Channel> result, string current, string root, string folderNameForChannel, ref ushort index, ref bool bTerminate)
		{
			try
			{
				if (!System.IO.Directory.Exists(current))
				{
					return;
				}

				foreach (String d in System.IO.Directory.GetDirectories(current))
				{
					string subdirName;
					if (GlobalCPC.bMore2Levels)
					{
						subdirName = folderNameForChannel;
						if (!string.IsNullOrEmpty(subdirName))
						{
							subdirName += "❚";
						}

						subdirName += System.IO.Path.GetFileName(d);
					}
					else
					{
						subdirName = string.IsNullOrEmpty(folderNameForChannel) ? System.IO.Path.GetFileName(d) : folderNameForChannel;
					}

					ReadFolders2(result, d, root, subdirName, ref index, ref bTerminate);

					if (bTerminate)
					{
						return;
					}
				}
			}
			catch (Exception e)
			{
				ChannelList.g_Log.WriteLine("ReadFolders2 Error! " + e.ToString());
			}

			try
			{
				String[] fls = System.IO.Directory.GetFiles(current);
				ConvertFiles(result, root, folderNameForChannel, fls, ref index, ref bTerminate);
			}
			catch
			{
			}
		}

		protected virtual bool IsGoodFileNameExt(string ext)
		{
			return true;
		}

		protected void ConvertFiles(List<Channel> result, string root, string folderNameForChannel,
				 string[] files, ref ushort index, ref bool bTerminate, bool isPlaylist = false)
		{
			var devID = GetDeviceIDWT();

			// subIndex skips the root plus one separator: root "/music" gives 7, so
			// "/music/rock/a.mp3" becomes "rock/a.mp3". A root ending in a separator is not
			// extended.
			var subIndex = root.Length;
			if (subIndex > 0 && root[subIndex - 1] != System.IO.Path.DirectorySeparatorChar)
			{
				subIndex++;
			}

			// Backslashes are converted only when there is a root to cut and the platform
			// separator is not '/'.
			var needConvert = subIndex > 0 && System.IO.Path.DirectorySeparatorChar != '/';

			foreach (var f in files)
			{
				var fext = System.IO.Path.GetExtension(f).ToLower();
				if (IsGoodFileNameExt(fext))
				{
					var ch = new Channel();
					ch.m_ID.m_DevID = devID.m_ID;
					// The transponder ID is derived from the full path, and every file channel
					// shares the same SID.
					ch.m_ID.GenTransponderID(f);
					ch.m_ID.m_SID = 0xABCD;
					ch.m_TunerType = devID.m_TunerType;
					ch.m_Caption = (m_bHideExt ? System.IO.Path.GetFileNameWithoutExtension(f) : System.IO.Path.GetFileName(f));
					if (m_bHideFirstNumberInCaption)
					{
						ch.m_Caption = Tools.MyStrings.RemoveNumberInStartOfString(ch.m_Caption);
					}
					if (isPlaylist)
					{
						ch.m_Url = f;
						var folder = System.IO.Path.GetDirectoryName(f);
						// Only files below the root get a folder name, and their separators are
						// replaced by '❚'.
						if (folder.Length > subIndex)
						{
							ch.m_FolderName = folder.Substring(subIndex).Replace(System.IO.Path.DirectorySeparatorChar, '❚');
						}
					}
					else
					{
						ch.m_FolderName = folderNameForChannel;
						var subfname = f.Substring(subIndex);
						if (needConvert)
						{
							subfname = subfname.Replace('\\', '/');
						}

						ch.m_Url = subfname;
					}

					ch.ChannelType = AUDIO_EXT.IndexOf(fext) >= 0 ? EChannelType.Radio : EChannelType.Tv;
					ch.m_IndexInSourceList = index++;
					// Zero makes the metadata reader treat any file write time as newer, so new
					// channels get their tags read.
					ch.m_ImportTime = 0;
					result.Add(ch);
				}

				if (bTerminate)
				{
					break;
				}
			}
		}
	}
}
