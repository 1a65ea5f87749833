using System;
using System.Collections.Generic;
using System.IO;
using BaseTypes;
using NoPCL;
using Providers.Devices;

namespace Providers.TvSourcesTemplates
{
	/// <summary>
	/// The installed TV source templates (*.tvst in the TvSourcesTemplates folder of the
	/// application data); each one is offered as a TV source.
	/// </summary>
	public static class TvSourcesTemplateManager
	{
		private static List<TvSourcesTemplate> g_Templates;

		private static PclFolder GetFolder()
		{
			return PEMain.st.InitParameters.ApplicationDataPath.OpenOrCreateFolder("TvSourcesTemplates");
		}

		private static List<TvSourcesTemplate> Templates
		{
			get
			{
				if (g_Templates == null)
					FirstLoad();
				return g_Templates;
			}
		}

		public static void FirstLoad()
		{
			var list = new List<TvSourcesTemplate>();
			try
			{
				Tools.MyFolders.CheckOrInitTvSourcesTemplateDirectory(Tools.MyFolders.GetDataPath());
				PclFolder f = GetFolder();
				foreach (string name in f.GetShortFileNames("*.tvst"))
				{
					var t = TvSourcesTemplate.Parse(new ProvidersConfigFile(f.OpenFileInfo(name)));
					if (t != null && list.Find(x => x.ID == t.ID) == null)
					{
						t.FileName = name;
						list.Add(t);
					}
				}
			}
			catch (Exception ex)
			{
				ProvidersManager._m.g_Log.WriteLine("TvSourcesTemplates load error " + ex.Message);
			}
			g_Templates = list;
		}

		public static TvSourcesTemplate FindTemplate(DeviceID id)
		{
			return Templates.Find(t => t.ID == id.DllID);
		}

		public static void GetMetaProvider(List<NetProviders.MetaProvider> list)
		{
			foreach (TvSourcesTemplate t in Templates)
				list.Add(new NetProviders.MetaProvider(t.Caption, t.GetDeviceID()));
		}

		public static bool IsRequestDialogForAddNew(DeviceID id)
		{
			TvSourcesTemplate t = FindTemplate(id);
			return t != null && t.IsDialogForAddNew;
		}

		public static string GetProviderComment(DeviceID id)
		{
			TvSourcesTemplate t = FindTemplate(id);
			return t == null ? "" : t.Comment;
		}

		/// <summary>
		/// Copies a template file (or the stream's text) into the templates folder and loads it.
		/// </summary>
		public static bool Install(PclFile file, Stream streamOrNull, out TvSourcesTemplate template, string shortName = null)
		{
			template = null;
			try
			{
				string text;
				if (streamOrNull != null)
				{
					using (var r = new StreamReader(streamOrNull))
						text = r.ReadToEnd();
				}
				else
				{
					text = file.ReadAllText();
				}
				var t = TvSourcesTemplate.Parse(new ProvidersConfigFile(null, text));
				if (t == null)
					return false;
				string name = shortName ?? (file != null ? file.GetShortFileName2() : t.Caption + ".tvst");
				if (!name.EndsWith(".tvst", StringComparison.OrdinalIgnoreCase))
					name += ".tvst";
				GetFolder().OpenFileInfo(name).WriteAllTextUtf8(text);
				t.FileName = name;
				Templates.RemoveAll(x => x.ID == t.ID);
				Templates.Add(t);
				template = t;
				return true;
			}
			catch (Exception ex)
			{
				ProvidersManager._m.g_Log.WriteLine("TvSourcesTemplate install error " + ex.Message);
				return false;
			}
		}
	}
}
