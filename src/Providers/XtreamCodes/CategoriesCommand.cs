using System;
using System.Collections.Generic;
using Providers.OTTBase;
using Tools;
using VOD;

namespace Providers.XtreamCodes
{
	/// <summary>
	/// The film or series categories of the panel (get_vod_categories / get_series_categories),
	/// after an "all" entry.
	/// </summary>
	class CategoriesCommand : VodRequestGenresBaseCommand
	{
		private readonly XtreamCodesProvider.EListType m_ListType;

		internal CategoriesCommand(XtreamCodesProvider p, XtreamCodesProvider.EListType lt, ApiManagerBase m, OnReceiveGenresEventHandler proc)
			: base(m, proc)
		{
			m_ListType = lt;
		}

		protected override string MakeUrl()
		{
			var pt = (XtreamCodesProviderType)ApiManagerBase.GetProviderType();
			return string.Format("{0}/player_api.php?username={1}&password={2}&action={3}", pt.ApiServerUrl.TrimEnd('/'),
				Uri.EscapeDataString(pt.m_Login), Uri.EscapeDataString(pt.m_Password),
				m_ListType == XtreamCodesProvider.EListType.Series ? "get_series_categories" : "get_vod_categories");
		}

		protected override List<VodGenre> ParseText(string text, out string err)
		{
			err = "";
			var list = new List<VodGenre>() { VodGenre.All2(VodGenre.ELevel.Category) };
			try
			{
				string id = "", name = "";
				var j = new JsonReader(text ?? "");
				while (j.Read())
				{
					switch (j.Token)
					{
						case JsonReader.EToken.StartObject:
							id = name = "";
							break;
						case JsonReader.EToken.EndObject:
							if (id.Length > 0)
								list.Add(new VodGenre(id, name, VodGenre.ELevel.Category));
							id = name = "";
							break;
						case JsonReader.EToken.String:
						case JsonReader.EToken.NotString:
							switch (CfgString.ToLower(j.PropertyName ?? ""))
							{
								case "category_id": id = j.Value; break;
								case "category_name": name = j.Value; break;
							}
							break;
					}
				}
			}
			catch (Exception ex)
			{
				err = "Crash in categories parser " + ex.Message;
			}
			return list;
		}
	}
}
