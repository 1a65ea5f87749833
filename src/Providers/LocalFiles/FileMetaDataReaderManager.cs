/*
 * Reads tags from local media files on a low-priority background thread and copies title,
 * description, album, genres, performers and replay-gain peak into channel records. Work comes in
 * through OnSetChannel, which Init subscribes to channel or file changes, and through AfterImport.
 * Both push file-name and channel pairs onto _ChannelsStack under a lock on that list. ThreadProc
 * pops the most recently added item, and ProcessChannel re-reads a file only when its last-write
 * time is newer than the channel's m_ImportTime. Done unsubscribes, stops the thread and clears
 * _m, which later calls re-create.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using BaseEngine;
using BaseTypes;
using TALSALIA.Customization;
using TALSALIA.Engines;
using ChList;

namespace Providers.LocalFiles
{
	class FileMetaDataReaderManager
	{
		/// <summary>
		/// An extension counts as supported when it occurs anywhere in this string, so the check is
		/// a substring search rather than a list lookup; for example, ".flac" matches.
		/// </summary>
		private const string SUPPORTED_EXTS = ".aac.mp3.mpa.m4a.m4b.flac.ape.ogg.mp4.avi.mkv.webm";
		private static FileMetaDataReaderManager _m = new FileMetaDataReaderManager();
		private Thread _Thread;
		/// <summary>
		/// _LastDeviceID and _LastProvider cache the provider of the last processed device, so
		/// ParseByTagLib can read its caption options without a provider lookup for every file;
		/// only the worker thread touches them.
		/// </summary>
		private uint _LastDeviceID;
		private MyMusicFolderProvider _LastProvider;
		public static void Init()
		{
			// This is a global TagLib switch, set once before any file is parsed.
			TagLib.ByteVector.UseBrokenLatin1Behavior = true;
			Main.OnAfterChannelOrFileChange += OnSetChannel;
		}

		public static void Done()
		{
			Main.OnAfterChannelOrFileChange -= OnSetChannel;
			if (_m != null)
			{
				_m.Stop();
			}

			_m = null;
		}

		/// <summary>
		/// The file's last-write time is converted to import-time units so it can be compared
		/// directly with Channel.m_ImportTime in ProcessChannel.
		/// </summary>
		private static uint GetPacketTime(string fname)
		{
			return ImportTimeTools.DateTime2ImportTime(System.IO.File.GetLastWriteTime(fname));
		}

		/// <summary>
		/// Because &amp;&amp; binds tighter than ||, the outer test passes for a non-empty name on
		/// a LocalFiles tuner, or for any name that Tools.MyUrl.IsLocalStrict accepts; the
		/// extension must then be in SUPPORTED_EXTS. Exceptions from extension parsing yield false.
		/// </summary>
		private static bool IsLocalFileName(string fileName, ETunerType tunerType)
		{
			if (tunerType == ETunerType.LocalFiles && !string.IsNullOrEmpty(fileName) || Tools.MyUrl.IsLocalStrict(fileName))
			{
				try
				{
					var ext = System.IO.Path.GetExtension(fileName).ToLower();
					bool supported = SUPPORTED_EXTS.IndexOf(ext) >= 0;
					return supported;
				}
				catch
				{
					return false;
				}
			}

			return false;
		}

		private static bool IsGoodFileExt(string fileName)
		{
			return true;
		}

		/// <summary>
		/// A list channel is swapped for the instance held by ChannelList, so updates land on the
		/// stored object, and its full path is rebuilt from the provider root; without a provider,
		/// fname stays "". A plain file gets a temporary Channel holding only its url. In all cases
		/// an item is queued, and ProcessChannel drops those whose url is not local.
		/// </summary>
		public static void OnSetChannel(GraphID graphID, Channel ch, string fname, bool is_file,
		                                bool isCurrentChannel, bool usedEngine)
		{
			if (ch != null && !is_file && IsLocalFileName(ch.m_Url, ch.m_TunerType))
			{
				var antch = ChannelList._m.FindChannel(ch.m_ID);
				if (antch != null)
				{
					ch = antch;
				}

				fname = "";
				if (ProvidersManager._m.FindProviderForDeviceID(ch.m_ID.m_DevID) is LocalFilesProviderBase provider)
				{
					string root = provider.GetRootFolder();
					fname = LocalFilesProviderBase.RestoreFileName(ch, root);
				}
			}
			else if (is_file && IsLocalFileName(fname, ETunerType.UNKNOW))
			{
				var c = new Channel();
				c.m_Url = fname;
				ch = c;
			}

			// Done sets _m to null, so a late event creates a fresh manager and worker thread
			// here.
			if (_m == null)
			{
				_m = new FileMetaDataReaderManager();
			}

			lock (_m._ChannelsStack)
			{
				_m._ChannelsStack.Add(new ReaderStackItem(fname, ch));
			}

			// This wakes the worker if it is waiting on an empty list.
			_m.m_evDataPresent.Set();
		}

		/// <summary>
		/// The tuner type of the first channel decides for the whole group. Channels are copied to
		/// a separate list before iterating, and any exception is swallowed. No event is set here;
		/// the worker's one-second wait picks up the items.
		/// </summary>
		public static void AfterImport(ChList.Storage.DevChannelsGroup devGroup)
		{
			try
			{
				if (devGroup.Channels.Count > 0
				    && devGroup.Channels[0].m_TunerType == ETunerType.LocalFiles)
				{
					var devID = devGroup.Channels[0].m_ID.m_DevID;

					string root = "";
					if (ProvidersManager._m.FindProviderForDeviceID(devID) is LocalFilesProviderBase provider)
					{
						root = provider.GetRootFolder();
					}

					var list = new List<Channel>();
					list.AddRange(devGroup.Channels);
					foreach (var ch in list)
					{
						if (IsLocalFileName(ch.m_Url, ch.m_TunerType))
						{
							string fname = LocalFilesProviderBase.RestoreFileName(ch, root);
							if (_m == null)
							{
								_m = new FileMetaDataReaderManager();
							}

							lock (_m._ChannelsStack)
							{
								_m._ChannelsStack.Add(new ReaderStackItem(fname, ch));
							}
						}
					}
				}
			}
			catch
			{
			}
		}

		private AutoResetEvent m_evLock = new AutoResetEvent(true);
		/// <summary>
		/// The event starts signalled; the worker resets it only when it finds the list empty.
		/// </summary>
		private ManualResetEvent m_evDataPresent = new ManualResetEvent(true);
		private bool m_bWorking = true;

		/// <summary>
		/// Shared by event callers and the worker and always accessed under a lock on this list. It
		/// is used as a stack: the last item added is processed first.
		/// </summary>
		private List<ReaderStackItem> _ChannelsStack = new List<ReaderStackItem>();

		private class ReaderStackItem
		{
			public string FileName;
			public Channel Channel;

			public ReaderStackItem(string fname, Channel ch)
			{
				FileName = fname;
				Channel = ch;
			}
		}

		/// <summary>
		/// The thread starts immediately; because the static field _m is initialized with an
		/// instance, a worker runs as soon as the class is first used.
		/// </summary>
		internal FileMetaDataReaderManager()
		{
			m_bWorking = true;
			_Thread = new Thread(ThreadProc);
			_Thread.Priority = ThreadPriority.Lowest;
			_Thread.Start();
		}

		/// <summary>
		/// Stop waits at most two seconds. On timeout it only logs and drops the reference; the
		/// loop exits once it next checks m_bWorking.
		/// </summary>
		public void Stop()
		{
			m_bWorking = false;
			if (_Thread != null)
			{
				if (!_Thread.Join(2000))
				{
					ChannelList.g_Log.WriteLine("FileMetaDataReader too slow Sop");
				}

				_Thread = null;
			}
		}

		/// <summary>
		/// procCount and startT measure one batch. The first pop records the list size and the
		/// start time, and when the list runs empty, the log shows that count and the elapsed
		/// milliseconds. Example: 40 queued items logs "finished 40 files". Items added mid-batch
		/// are not counted.
		/// </summary>
		private void ThreadProc()
		{
			var startT = DateTime.MinValue;
			int procCount = 0;
			while (m_bWorking)
			{
				ReaderStackItem item = null;
				lock (_ChannelsStack)
				{
					if (_ChannelsStack.Count > 0)
					{
						if (procCount == 0)
						{
							startT = DateTime.UtcNow;
							procCount = _ChannelsStack.Count;
						}

						item = _ChannelsStack[_ChannelsStack.Count - 1];
						_ChannelsStack.RemoveAt(_ChannelsStack.Count - 1);
					}
					else
					{
						if (procCount > 0)
						{
							int msec = (int)(DateTime.UtcNow - startT).TotalMilliseconds;
							ChannelList.g_Log.WriteLine(
							                            $"FileMetaDataReader finished {procCount} files for {msec} ms");
							procCount = 0;
						}

						m_evDataPresent.Reset();
					}
				}

				if (item != null)
				{
					// Busy or idle state is reported to the state store on every pass, before the
					// item is processed or the wait begins.
					ExchangeHub.TaskManager._m.m_StateInfoStore.OnFileMetaDataProcess(true);
					ProcessChannel(item.FileName, item.Channel);
				}
				else
				{
					ExchangeHub.TaskManager._m.m_StateInfoStore.OnFileMetaDataProcess(false);
					// The one-second timeout bounds how long an idle worker takes to notice Stop
					// or items queued without a signal.
					m_evDataPresent.WaitOne(1000);
				}
			}
		}

		private void ProcessChannel(string fname, Channel ch)
		{
			if (ch != null && IsLocalFileName(ch.m_Url, ch.m_TunerType))
			{
				try
				{
					// A missing file, including an empty fname, clears existing metadata; a save
					// and a refresh happen only if there was metadata to clear.
					if (!System.IO.File.Exists(fname))
					{
						if (ch.FileMetaData != null)
						{
							ch.FileMetaData = null;
							ChannelList._m.MarkForSave(ch);
							CurrentChannelStore.RaiseUpdateCurrentChannelFieldsIfNeed(ch);
						}
					}
					else
					{
						uint packetTime = GetPacketTime(fname);
						// m_ImportTime is advanced before parsing, so a file whose tags fail to
						// parse is not re-read until it is written again.
						if (packetTime > ch.m_ImportTime)
						{
							ch.m_ImportTime = packetTime;

							bool chchanged = false;

							if (IsGoodFileExt(fname))
							{
								ChannelList.g_Log.WriteLine("FileMetaDataReader : " + fname);

								// The provider is re-fetched only when the device changes. A
								// provider that is not a MyMusicFolderProvider leaves
								// _LastProvider null, which disables captions from tags.
								if (ch.m_ID.m_DevID.All != _LastDeviceID)
								{
									_LastDeviceID = ch.m_ID.m_DevID.All;
									_LastProvider = ProvidersManager._m.StrictFindProviderForDeviceID(ch.m_ID.m_DevID) as MyMusicFolderProvider;
								}

								ParseByTagLib(fname, ch, ref chchanged);
							}

							if (chchanged)
							{
								ChannelList._m.MarkForSave(ch);
								CurrentChannelStore.RaiseUpdateCurrentChannelFieldsIfNeed(ch);
							}
							else
							{
								// With no tag changes, only the quick BaseTag save is attempted
								// instead of a full mark-for-save.
								ChannelList._m.TrySaveSingleChannelFromBase(ch,
								                                            ChList.Storage.ChannelsStorage
								                                                   .EQickSaveFields.BaseTag, false);
							}
						}
					}
				}
				catch (Exception e)
				{
					// Any read error is logged and clears the channel's metadata, so stale values
					// are not kept.
					ChannelList.g_Log.WriteLine("FileMetaDataReader reader crash! " + e.ToString());
					if (ch.FileMetaData != null)
					{
						ch.FileMetaData = null;
						ChannelList._m.MarkForSave(ch);
						CurrentChannelStore.RaiseUpdateCurrentChannelFieldsIfNeed(ch);
					}
				}
			}
		}

		/// <summary>
		/// Empty tag values never clear an existing caption or description. The title replaces the
		/// caption only when the provider enables captions from tags, with a leading number
		/// stripped if the provider is set to hide it. The metadata block is created or updated
		/// only when album, genres, performers or peak is non-empty; if all are empty, an existing
		/// block stays as it is.
		/// </summary>
		public void ParseByTagLib(string fname, Channel ch, ref bool changed)
		{
			using (var f = TagLib.File.Create(fname, TagLib.ReadStyle.Average))
			{
				var tag = f.Tag;
				if (!string.IsNullOrEmpty(tag.Title))
				{
					if (_LastProvider != null && _LastProvider.m_bUseCaptionFromTags)
					{
						if (_LastProvider.m_bHideFirstNumberInCaption)
						{
							tag.Title = Tools.MyStrings.RemoveNumberInStartOfString(tag.Title);
						}

						if (ch.m_Caption != tag.Title)
						{
							ch.m_Caption = tag.Title;
							changed = true;
						}
					}
				}

				if (!string.IsNullOrEmpty(tag.Description))
				{
					if (ch.m_Description != tag.Description)
					{
						ch.m_Description = tag.Description;
						changed = true;
					}
				}

				var album = tag.Album != null ? tag.Album : "";
				byte peek100 = GetPeek100(tag);
				string genres = ArrayToString(tag.Genres);
				string performers = ArrayToString(tag.Performers);
				if (!string.IsNullOrEmpty(album)
				    || !string.IsNullOrEmpty(genres)
				    || !string.IsNullOrEmpty(performers)
				    || peek100 != 0)
				{
					var fm = ch.FileMetaData;
					if (fm == null || fm.m_Album != album || fm.m_Genres != genres
					    || fm.m_Performers != performers || fm.m_VolumePeek100 != peek100)
					{
						if (fm == null)
						{
							ch.FileMetaData = fm = new Channel.FileMetaDataBlock();
						}

						fm.m_Album = album;
						fm.m_Genres = genres;
						fm.m_Performers = performers;
						fm.m_VolumePeek100 = peek100;
						changed = true;
					}
				}
			}
		}

		/// <summary>
		/// Track gain is preferred over album gain; float.MaxValue means neither is present.
		/// </summary>
		private float GetGain(TagLib.Tag tag)
		{
			if (!double.IsNaN(tag.ReplayGainTrackGain))
			{
				return (float)tag.ReplayGainTrackGain;
			}

			if (!double.IsNaN(tag.ReplayGainAlbumGain))
			{
				return (float)tag.ReplayGainAlbumGain;
			}

			return float.MaxValue;
		}

		/// <summary>
		/// The peak is scaled by 100 and truncated, with track peak preferred over album peak; for
		/// example, 0.987 gives 98. A result of 0 means no peak.
		/// </summary>
		private byte GetPeek100(TagLib.Tag tag)
		{
			if (!double.IsNaN(tag.ReplayGainTrackPeak))
			{
				return (byte)(tag.ReplayGainTrackPeak * 100);
			}

			if (!double.IsNaN(tag.ReplayGainAlbumPeak))
			{
				return (byte)(tag.ReplayGainAlbumPeak * 100);
			}

			return 0;
		}

		/// <summary>
		/// A single element is returned as it is; several are joined with ", ", so {"Rock","Pop"}
		/// gives "Rock, Pop".
		/// </summary>
		private static string ArrayToString(string[] array)
		{
			if (array == null || array.Length == 0)
			{
				return string.Empty;
			}

			if (array.Length == 1)
			{
				return array[0];
			}

			var builder = new System.Text.StringBuilder();
			foreach (var str in array)
			{
				if (builder.Length > 0)
				{
					builder.Append(", ");
				}

				builder.Append(str);
			}

			return builder.ToString();
		}
	}
}
