using System;
using System.Collections.Generic;
using TALSALIA;
using static TALSALIA.Loc;
using Tools;
using ChList.Helpers;
using System.Security.Cryptography;
using Providers.Devices;
using BaseTypes;
using Providers;
using TALSALIA.Engines;
using System.Runtime.Versioning;

namespace ChList
{
	/// <summary>
	/// List of channels imported in the last 7 days, grouped into folders by import time.
	/// </summary>
	[SupportedOSPlatform("windows7.0")]
	public class ChListLastImported : ChannelTree
	{
		public static string FILE_NAME = "LastImported.tree";

		/// <summary>
		/// Recomputed on every read, so the 7-day window moves with the clock.
		/// </summary>
		static uint MIN_TIME_FOR_LIST { get { return ImportTimeTools.DateTime2ImportTime(DateTime.UtcNow - TimeSpan.FromDays(7)); } }

		public ChListLastImported()
		{
			Parameters.m_SortType = ChList.Tree.ESortType.AsInSource;
			Parameters.m_GroupType = ChList.Tree.EGroupType.ImportedTime;
			Parameters.m_FileName = FILE_NAME;
			m_NameForSave3 = Parameters.m_FileName;
		}

		public override string GetTreeCaption()
		{
			return PredefindedTreeCaptions._m.GetLastImportedCaption();
		}

		public override void SetTreeCaption(string s)
		{
			PredefindedTreeCaptions._m.SetLastImportedCaption(s);
		}

		public override EListCaps Info_GetCaps(ChList.Node n, bool isMask, out ChList.Tree.EGroupType[] groups)
		{
			EListCaps listCaps = base.Info_GetCaps(n, isMask, out groups);
			groups = null;
			listCaps &= ~(EListCaps.Sortable | EListCaps.Renumber | EListCaps.RecordList | EListCaps.ProgramGuide | EListCaps.GuideDatesList | EListCaps.AddTreeMenu | EListCaps.RenameChannel | EListCaps.FavoritesMenu);
			return listCaps;
		}

		/// <summary>
		/// uint.MaxValue marks "not computed yet"; the offset is read once and ignores later DST or
		/// zone changes.
		/// </summary>
		static uint TimeZoneShift = uint.MaxValue;
		static public uint ConvertTimeForLocalFile(uint t)
		{
			if (TimeZoneShift == uint.MaxValue)
			{
				TimeZoneShift = (uint)(int)TimeZoneInfo.Local.BaseUtcOffset.TotalSeconds;
			}
			// Turns seconds into a local day number, e.g. with a +3h shift, 86000+10800 = 96800,
			// and 96800/86400 = day 1. A negative offset, cast through int to uint, wraps, and the
			// addition relies on that wraparound.
			return (t + TimeZoneShift) / (60 * 60 * 24);
		}


		// Формируем папки с датами в виде { "2016.08.12 - 10:30", "2016.11.23 - 18:05", ... }
		// --------------------------------------------------------
		public static void CreateChannelsFolders(ChannelTree tree, List<BaseTypes.Channel> channel_list, out SortedDictionary<uint, string> daysTestTable)
		{
			// Keys come from both the incoming list and the tree's current channels, so existing
			// folders survive; the SortedDictionary also drops duplicates and orders by time.
			daysTestTable = new SortedDictionary<uint, string>();
			SortedDictionary<uint, string> temp = new SortedDictionary<uint, string>();
			try
			{
				// Сперва собираем в отсортированную таблицу уже достаточно преобразованные
				// долны отсортировать нормально.
				foreach (BaseTypes.Channel channel in channel_list)
				{
					temp[channel.m_ImportTime] = "";
				}
				foreach (BaseTypes.Channel channel in tree.Enums_GetNotUniqueAllChannels())
				{
					temp[channel.m_ImportTime] = "";
				}
				foreach (KeyValuePair<uint, string> row in temp)
				{
					DateTime dtTime = ImportTimeTools.ImportTime2DateTime(row.Key).ToLocalTime();
					// Gives "yyyy.MM.dd - HH:mm" in local time.
					string caption = string.Format("{0:d2}.{1:d2}.{2:d2} - {3:d2}:{4:d2}", dtTime.Year, dtTime.Month, dtTime.Day, dtTime.Hour, dtTime.Minute);
					daysTestTable[row.Key] = caption;
				}
			}
			catch (Exception e)
			{
				UILog.Log("CreateFolders Error! " + e.ToString());
			}
		}


		/// <summary>
		/// Same as CreateChannelsFolders but keyed by local day number, so there is one folder per
		/// date with no time shown.
		/// </summary>
		public static void CreateLocalFilesFolders(ChannelTree tree, List<BaseTypes.Channel> channel_list, out SortedDictionary<uint, string> daysTestTable)
		{
			daysTestTable = new SortedDictionary<uint, string>();
			SortedDictionary<uint, string> temp = new SortedDictionary<uint, string>();
			try
			{
				// Сперва собираем в отсортированную таблицу уже достаточно преобразованные
				// долны отсортировать нормально.
				foreach (BaseTypes.Channel channel in channel_list)
				{
					temp[ConvertTimeForLocalFile(channel.m_ImportTime)] = "";
				}
				foreach (BaseTypes.Channel channel in tree.Enums_GetNotUniqueAllChannels())
				{
					temp[ConvertTimeForLocalFile(channel.m_ImportTime)] = "";
				}
				foreach (KeyValuePair<uint, string> row in temp)
				{
					// The key already counts local days, so its date is the local date.
					DateTime dtTime = ImportTimeTools.ImportTimeDays2DateTime(row.Key);
					string caption = string.Format("{0:d2}.{1:d2}.{2:d2}", dtTime.Year, dtTime.Month, dtTime.Day);
					daysTestTable[row.Key] = caption;
				}
			}
			catch (Exception e)
			{
				UILog.Log("CreateFolders Error! " + e.ToString());
			}
		}
		// --------------------------------------------------------


		public void TotalRecreate2()
		{
			// Потом отфилтровать
			List<BaseTypes.Channel> global_channels = ChannelList._m.GetSubChannelListProc(ChList.Storage.ESubListType.All, null, null);
			List<BaseTypes.Channel> channel_list = new List<BaseTypes.Channel>();
			if (global_channels.Count > 0)
			{
				// только последние N дней
				uint min_time = MIN_TIME_FOR_LIST;

				// Relies on channels being ordered by device. For each device, channels from its
				// earliest import batch (its minimum m_ImportTime) are left out, so an initial
				// full scan does not appear as newly imported.
				uint devID = 0;
				uint max_time = int.MaxValue;
				List<BaseTypes.Channel> listTemp = new List<BaseTypes.Channel>();
				// каждое устройство отдельно, в конце последняя пачка 
				// предполагаем что они упорядочены
				foreach (BaseTypes.Channel chan in global_channels)
				{
					if (chan.m_ID.m_DevID.All != devID)
					{
						foreach (BaseTypes.Channel chtemp in listTemp)
						{
							if (chtemp.m_ImportTime != max_time)
							{
								channel_list.Add(chtemp);
							}
						}
						listTemp.Clear();
						// The first channel of a device starts that device's minimum.
						max_time = chan.m_ImportTime;
						devID = chan.m_ID.m_DevID.All;
					}
					else
					{
						max_time = Math.Min(max_time, chan.m_ImportTime);
					}
					// Only channels within the window are kept, but the minimum is taken over all
					// of the device's channels.
					if (chan.m_ImportTime >= min_time)
					{
						listTemp.Add(chan);
					}
				}
				// Flushes the last device, which no change in device ID would otherwise trigger.
				foreach (BaseTypes.Channel chtemp in listTemp)
				{
					if (chtemp.m_ImportTime != max_time)
					{
						channel_list.Add(chtemp);
					}
				}
			}

			lock (_csNodes)
			{
				Creator.FillGroupAndSoftFromList(channel_list, false);
			}

			IUIChannelTree uiTree = ChannelList._m.GetUiChannelTreeIfCurrent(this);
			if (uiTree != null)
				uiTree.TotalRecreate();
		}

		// ============================================================================================
		// After Import: 
		// ============================================================================================

		/// <summary>
		/// Проверяем наличие каналов, загруженных последние время, только быстрый проход по sql
		/// Если в GetSubChannelListProc всегда есть сортировка по времени, то можно будет
		/// убрать цикл.
		/// </summary>
		public static bool IsLastImportedPresent(List<BaseTypes.Channel> global_channels)
		{
			uint min_time = MIN_TIME_FOR_LIST;
			foreach (BaseTypes.Channel ch in global_channels)
			{
				// An early exit on the first channel within the window; this does not subtract the
				// earliest batch the way TotalRecreate2 does.
				if (ch.m_ImportTime >= min_time) // < вроде не попадающие не числить
				{
					return true;
				}
			}
			return false;
		}

		private void ClearOldNodes()
		{
			// Удаляем из дерева каналы, которых в нем быть не должно
			List<Node> listDelete = new List<Node>();
			uint min_time = MIN_TIME_FOR_LIST;

			// Checks the root and one folder level below it; deeper nodes are not examined.
			foreach (Node n in RootNode.Nodes)
			{
				if (n.Type == Node.EType.Folder)
				{
					foreach (Node n2 in n.Nodes)
					{
						if (n2.Type == Node.EType.Channel &&
							n2.Channel.m_ImportTime < min_time)
						{
							listDelete.Add(n2);
						}
					}
				}
				else if (n.Type == Node.EType.Channel &&
					n.Channel.m_ImportTime < min_time)
				{
					listDelete.Add(n);
				}
			}

			if (listDelete.Count > 0)
				DeleteListOfNodes(listDelete, EDeleteChannelsMode.OnlyFromTree);
		}

		// вызывается в рабочем потоке
		private void AfterImport(List<Channel> chList, ShortProviderID scan_point)
		{
			try
			{
				lock (_csNodes)
				{
					// Old nodes are removed before new ones are added, under a single lock, so the
					// tree never shows both at once.
					ClearOldNodes();
					Creator.FillGroupAndSoftFromList(chList, true);
				}
				IUIChannelTree uiTree = ChannelList._m.GetUiChannelTreeIfCurrent(this);
				if (uiTree != null)
					uiTree.TotalRecreate();
			}
			catch
			{

			}
		}



		// ============================================================================================
		// Проверка списка 
		// ============================================================================================

		/// <summary>
		/// Несколько шагов: включено просмотр или нет
		///  и зависит от наличия новых каналов
		/// </summary>
		public static void RefreshLastImported()
		{
			if (ChListOptions._m.m_bShowLastImported)
			{
				CreateLastImportedIfNeed();
			}
			else
			{
				ChannelList._m.DeleteTree(TreesManager.GetLastImportedList());
			}
		}

		public static bool CreateLastImportedIfNeed()
		{
			// Не включен флаг создания списка:
			if (!ChListOptions._m.m_bShowLastImported)
				return false;

			// An existing tree is left alone; it is only updated through stAfterImport.
			if (TreesManager.GetLastImportedList() != null)
				return false;

			if (!IsLastImportedPresent(ChannelList._m.GetSubChannelListProc(ChList.Storage.ESubListType.All, null, null)))
				return false;

			ChListLastImported lastTree = new ChListLastImported();
			ChannelList._m.AddNewTree(lastTree, TALSALIA.Loc.g.GetString("ChannelList_LastImported"), false);
			lastTree.TotalRecreate2();

			SaveParameters sp = new SaveParameters();
			ChannelList._m.Save(sp);
			return true;
		}

		/// <summary>
		/// Можно вызывать каждый раз после при записи списка каналов.
		/// Создаем или удаляем список в зависимости от наличия каналов.
		/// -1 Оптимизация - только если добавились новые каналы (заметен на больших базах)
		/// </summary>
		/// 
		public static void stAfterImport(List<Channel> channels, ShortProviderID scan_point)
		{
			if (!ChListOptions._m.m_bShowLastImported)
				return;

			// Skipped providers and empty batches are ignored before any device lookup takes
			// place.
			if (NetProviders.IsSkipForImportHistory(scan_point.m_DeviceID))
				return;

			if (channels.Count == 0)
				return;

			// Быстрый анализ - созднание/удаление ничего не делаем - выход:
			// Проверка наличия новых каналов, - независимо от пришедших функцию вызвали
			// Делаем висками:
			// ... Из всех каналов на экране и пришедших
			ChList.Storage.DevChannelsGroup channels_dev = ChannelList._m.GetDevGroup(channels[0].m_ID.m_DevID.All);
			if (channels_dev == null || channels_dev.Count == 0)
				return;
			
			// The device's earliest import time; a batch stamped with it belongs to the initial
			// import, not to new channels.
			uint min_main = 0xFFFFFFFFU;
			foreach (Channel ch2 in channels_dev._Channels)
			{
				min_main = Math.Min(min_main, ch2.m_ImportTime);
			}

			// Only the first incoming channel is checked, on the assumption that the batch shares
			// one import time.
			if (channels[0].m_ImportTime == min_main)	// новых нету, когда идет сканирование
				return;

			// --------------

			ChListLastImported tree = TreesManager.GetLastImportedList();
			if (tree == null)
			{
				// Without an existing tree, the full check creates it with a complete rebuild
				// instead of an incremental update.
				RefreshLastImported();
				return;
			}

			// Очевидно что не обязательно согласно list, можно и через node'ы но так проще
			tree.AfterImport(channels, scan_point);
		}

	}
}
