using System;
using System.Collections.Generic;
using BaseTypes;
using EPG.Data;

namespace EPG
{
	/// <summary>The program guide of the application: its storage, its life cycle and the import entry points.</summary>
	public static class EpgInstance
	{
		const string INI_FOLDER = "EPG";
		public static EpgDataStorage MainStorage;
		public static EpgChannelsRelations g_Relations = new();
		static bool g_bReadOnly;

		static NoPCL.PclFolder GetFolder() { return Tools.MyFolders.GetDataPath().OpenOrCreateFolder("EPG"); }

		/// <summary>Reads the guide; a read-only guide is never written back. (api: the time-shift guide of the engine, which keeps it itself.)</summary>
		public static void Init(EpgDataStorage.ITimeshiftEpgApi api, bool bReadOnly)
		{
			g_bReadOnly = bReadOnly;
			var ini = TALSALIA.Engines.Settings.CpcEnginesOptions.OsIni;
			EpgDataStorage.bStoreArchiveMode = ini.ReadBool(INI_FOLDER, "StoreArchive", EpgDataStorage.bStoreArchiveMode);
			var folder = GetFolder();
			MainStorage = new EpgDataStorage(folder);
			MainStorage.MainBaseDefaultLanguage = new LanguageID((uint)ini.ReadInt(INI_FOLDER, "Language", (int)LanguageID.Default().UIntValue));
			g_Relations.Load(folder);
			MainStorage.LoadAll();
		}

		public static void Done()
		{
			if (MainStorage == null || g_bReadOnly) return;
			if (MainStorage.IsNeedSave()) MainStorage.SaveAll("Done");
			g_Relations.Save();
			SaveConfig();
		}

		public static void SaveConfig()
		{
			var ini = TALSALIA.Engines.Settings.CpcEnginesOptions.OsIni;
			ini.WriteBool(INI_FOLDER, "StoreArchive", EpgDataStorage.bStoreArchiveMode);
			if (MainStorage != null)
				ini.WriteInt(INI_FOLDER, "Language", (int)MainStorage.MainBaseDefaultLanguage.UIntValue);
		}

		/// <summary>
		/// Pairs the guide channels of a source with the channels of the base: by the channel ID in
		/// provider mode, else by the channel's guide alias (tvg-id, then name) or its caption.
		/// </summary>
		static List<KeyValuePair<ImportEpgChannel, Channel>> Map(EpgImportResult list, EpgAliasFileID alias, Providers.Provider prov, bool providerMode)
		{
			List<KeyValuePair<ImportEpgChannel, Channel>> res = new();
			if (list == null || ChList.ChannelList._m == null) return res;
			if (providerMode)
			{
				foreach (var ic in list)
				{
					var ch = ChList.ChannelList._m.FindChannel(ic.ChannelID);
					if (ch != null) res.Add(new(ic, ch));
				}
				if (res.Count > 0) return res;
			}
			Dictionary<string, ImportEpgChannel> bySym = new(), byName = new();
			foreach (var ic in list)
			{
				foreach (var cap in ic.ChannelsCaptions)
				{
					var a = new EpgAlias(alias, cap, ic.Xmltv_TvgID);
					g_Relations.Add(a);
					byName.TryAdd(a.GetCompareNamesStringWithoutFileI(), ic);
				}
				if (!string.IsNullOrEmpty(ic.Xmltv_TvgID))
					bySym.TryAdd(ic.Xmltv_TvgID, ic);
			}
			foreach (var ch in ChList.ChannelList._m.GetAllChannels())
			{
				ImportEpgChannel ic = null;
				EpgAlias a = ch.m_EpgAlias;
				if (a != null && !a.IsEmpty())
				{
					if (a.IsPossibleForCompareTvIDWithoutFileID())
						bySym.TryGetValue(a.GetCompareTvIDStringWithoutFileI(), out ic);
					if (ic == null)
						byName.TryGetValue(a.GetCompareNamesStringWithoutFileI(), out ic);
				}
				else
					byName.TryGetValue(new EpgAlias(alias, ch.m_Caption, "").GetCompareNamesStringWithoutFileI(), out ic);
				if (ic != null) res.Add(new(ic, ch));
			}
			return res;
		}

		/// <summary>The guide channels of the list that some channel takes its guide from (null for a null list).</summary>
		public static EpgImportResult PreImportItems2(EpgImportResult list, string url, EpgAliasFileID alias, Providers.Provider prov, bool providerMode)
		{
			if (list == null) return null;
			EpgImportResult res = new();
			res.AssignStateWithoutList(list);
			foreach (var kv in Map(list, alias, prov, providerMode))
				if (!res.Contains(kv.Key)) res.Add(kv.Key);
			return res;
		}

		/// <summary>Pairs the guide channels with the base channels and stores their events.</summary>
		public static void PreImportAndInportItems(EpgImportResult list, string url, EpgAliasFileID alias, Providers.Provider prov, bool providerMode)
		{
			if (MainStorage == null) return;
			foreach (var kv in Map(list, alias, prov, providerMode || prov != null))
				MainStorage.ImportChannel(kv.Value, kv.Key);
			MainStorage.AfterImport();
			g_Relations.Save();
		}

		/// <summary>Guide of a provider whose guide channels carry the channel IDs.</summary>
		public static void ImportEpgList2(EpgImportResult list, Providers.Provider prov)
		{
			if (MainStorage == null || list == null) return;
			foreach (var ic in list)
			{
				var ch = ChList.ChannelList._m?.FindChannel(ic.ChannelID);
				if (ch != null) MainStorage.ImportChannel(ch, ic);
			}
			MainStorage.AfterImport();
		}

		/// <summary>Engine callback: one guide event of the running stream.</summary>
		public static void AddNewEvent2(NewEpgEventParams p, EpgEvent ev) { MainStorage?.AddNewEvent(p, ev); }

		/// <summary>The guide data of the event running at utcTime, for naming a record (null when there is none).</summary>
		public static Tools.RecordFileNameGenerator.EpgParams GetEpgItemForRecord(ChannelID id, DateTime utcTime)
		{
			var ev = MainStorage?.FindGlobal(id)?.unsafeGetCurrentEventByChannelTime(utcTime);
			if (ev == null) return null;
			return new Tools.RecordFileNameGenerator.EpgParams
			{
				Caption = ev.GetDefaultCaption(MainStorage.MainBaseDefaultLanguage),
				Description = ev.GetDefaultDescription(MainStorage.MainBaseDefaultLanguage),
				UtcStartTime = ev.UtcTimeAsDT,
				Duration = ev.DurationAsTS
			};
		}
	}
}
