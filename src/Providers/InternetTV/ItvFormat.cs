using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using BaseTypes;
using ChList.Import;
using NoPCL;

namespace Providers.InternetTV
{
	/// <summary>
	/// The files of the internet TV lists (InternetTV/&lt;list&gt;.m3u in the application data,
	/// downloaded or put there by the user) and their reading.
	/// </summary>
	public class ItvFormat
	{
		public enum EChannelTypeSelector
		{
			All,
			TV,
			Radio
		}

		public static ItvFormat _m = new ItvFormat();

		public static PclFile GetListFileName(string listID)
		{
			return PEMain.st.InitParameters.ApplicationDataPath.OpenOrCreateFolder("InternetTV").OpenFileInfo(listID + ".m3u");
		}

		/// <summary>
		/// True when the list file changed since the last call (new download or copy); its hash is
		/// kept in EnabledDevices.ini.
		/// </summary>
		public bool IsUpdateMd5AndDetectIfChanged(string listID)
		{
			PclFile f = GetListFileName(listID);
			string md5 = "";
			if (f.IsExists())
				md5 = Convert.ToHexString(MD5.HashData(f.ReadAllBytes()));
			var ini = Devices.EnabledNetDevicesList.Ini;
			string old = ini.ReadString("ItvMd5", listID, "");
			if (old == md5)
				return false;
			ini.WriteString("ItvMd5", listID, md5);
			ini.Save();
			return md5.Length > 0;
		}

		public static List<COnlineTvChannel> Load5(string listID, PclFile file, EChannelTypeSelector sel)
		{
			var res = new List<COnlineTvChannel>();
			if (file == null || !file.IsExists())
				return res;
			var prov = new Provider(ListIDManager.GetVirtualDeviceID(listID), null);
			var prm = new ImportParams() { File = file, Codepage = 65001, EpgFileID = new EpgAliasFileID("itv_" + listID) };
			List<Channel> list = M3uFormat.ReadChannels(prm, new M3uFormat.M3uFileInfo(), prov);
			if (list == null)
				return res;
			bool radioList = listID == "InternetRadio";
			foreach (Channel ch in list)
			{
				if (radioList)
					ch.ChannelType = EChannelType.Radio;
				var c = new COnlineTvChannel(ch);
				if (sel == EChannelTypeSelector.All || (sel == EChannelTypeSelector.Radio) == c.IsRadio)
					res.Add(c);
			}
			return res;
		}

		public static List<Channel> GetNormalChannels(List<COnlineTvChannel> list)
		{
			return list.ConvertAll(c => c.Channel);
		}
	}
}
