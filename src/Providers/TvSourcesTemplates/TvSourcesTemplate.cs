using System.Collections.Generic;
using BaseTypes;
using Providers.Devices;

namespace Providers.TvSourcesTemplates
{
	/// <summary>
	/// A TV source template (.tvst file): a named set of playlists (with their guide links) that
	/// becomes one TV source. The file is ini text: a [Template] section (ID, Caption, Site,
	/// Grouped, Comment, DialogForAddNew) and one [UrlN] section a playlist (ID, Caption, Url,
	/// GuideUrl1, GuideUrl2, Radio, Enabled, Comment).
	/// </summary>
	public class TvSourcesTemplate
	{
		public class UrlItem
		{
			public ushort ID;
			public string Caption = "";
			public string Url = "";
			public string GuideUrl1 = "";
			public string GuideUrl2 = "";
			public bool IsRadioList;
			public bool DefaultEnabled = true;
			public bool Enabled2 = true;
			public string Comment = "";
		}

		public ushort ID;
		public string Caption = "";
		public string Site = "";
		public bool IsGrouped = true;
		public string Comment = "";
		public bool IsDialogForAddNew;
		public string FileName = "";
		public List<UrlItem> Urls = new List<UrlItem>();

		public DeviceIDWT GetDeviceID()
		{
			return new DeviceIDWT(ID, ENetProvID.Template, ETunerType.IPTV);
		}

		/// <summary>
		/// The template a file describes, or null when it has no playlist.
		/// </summary>
		public static TvSourcesTemplate Parse(ProvidersConfigFile ini)
		{
			var t = new TvSourcesTemplate();
			t.ID = (ushort)ini.ReadInt("Template", "ID", 0);
			t.Caption = ini.ReadString("Template", "Caption", "");
			t.Site = ini.ReadString("Template", "Site", "");
			t.IsGrouped = ini.ReadBool("Template", "Grouped", true);
			t.Comment = ini.ReadString("Template", "Comment", "");
			t.IsDialogForAddNew = ini.ReadBool("Template", "DialogForAddNew", false);
			for (int i = 0; ini.IsSectionPresent("Url" + i); i++)
			{
				string s = "Url" + i;
				var u = new UrlItem();
				u.ID = (ushort)ini.ReadInt(s, "ID", t.ID * 32 + i + 1);
				u.Caption = ini.ReadString(s, "Caption", "");
				u.Url = ini.ReadString(s, "Url", "");
				u.GuideUrl1 = ini.ReadString(s, "GuideUrl1", "");
				u.GuideUrl2 = ini.ReadString(s, "GuideUrl2", "");
				u.IsRadioList = ini.ReadBool(s, "Radio", false);
				u.DefaultEnabled = u.Enabled2 = ini.ReadBool(s, "Enabled", true);
				u.Comment = ini.ReadString(s, "Comment", "");
				if (!string.IsNullOrEmpty(u.Url))
					t.Urls.Add(u);
			}
			if (t.Urls.Count == 0 || t.ID == 0)
				return null;
			return t;
		}
	}
}
