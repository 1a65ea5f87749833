using System.Collections.Generic;
using System.IO;
using Microsoft.Maui.Controls;
using Tools;

namespace ProgSharedRes
{
	/// <summary>
	/// Finds the UI images by their IDs (UIC.UIImages): first in the folder of the current skin,
	/// then among the program's own images; and picks the logo or type icon of a list node.
	/// An image whose file is missing gives no source, so its view stays blank.
	/// </summary>
	public class UIImagesManager
	{
		static readonly Dictionary<string, ImageSource> _Cache = new Dictionary<string, ImageSource>();
		static string g_AppImagesFolder;

		public static void Reset()
		{
			lock (_Cache)
				_Cache.Clear();
		}

		static string FileNameOf(string id)
		{
			// A leading DISABLED_CHAR asks for the disabled look of the same image.
			if (!string.IsNullOrEmpty(id) && id[0] == UIC.UIImages.DISABLED_CHAR)
				id = id.Substring(1);
			return Path.HasExtension(id) ? id : id + ".png";
		}

		static string FixSeparators(string path)
		{
			return Path.DirectorySeparatorChar == '/' ? path.Replace('\\', '/') : path;
		}

		public static string GetUIImageNameFromSkinOrNull(string id)
		{
			if (!TALSALIA.Managers.SkinManager.g_bSkinMode || string.IsNullOrEmpty(UIC.UIImages.UIImageFolder) || string.IsNullOrEmpty(id))
				return null;
			string f = Path.Combine(FixSeparators(UIC.UIImages.UIImageFolder), FileNameOf(id));
			return File.Exists(f) ? f : null;
		}

		public static string UIImagesID2ImageSourceFromFileWithPath(string id)
		{
			if (string.IsNullOrEmpty(id))
				return null;
			string f = GetUIImageNameFromSkinOrNull(id);
			if (f != null)
				return f;
			if (g_AppImagesFolder == null)
				g_AppImagesFolder = Path.Combine(System.AppContext.BaseDirectory, FixSeparators(MyFolders.ProgResourcesImages));
			string folder = !TALSALIA.Managers.SkinManager.g_bSkinMode && !string.IsNullOrEmpty(UIC.UIImages.UIImageFolder)
				? FixSeparators(UIC.UIImages.UIImageFolder) : g_AppImagesFolder;
			f = Path.Combine(folder, FileNameOf(id));
			if (!File.Exists(f))
				f = Path.Combine(g_AppImagesFolder, FileNameOf(id));
			return f;
		}

		public static string UIImagesID2ImageSourceFromFile(string id)
		{
			return UIImagesID2ImageSourceFromFileWithPath(id);
		}

		public static ImageSource MyImageFromResource(string id)
		{
			if (string.IsNullOrEmpty(id))
				return null;
			lock (_Cache)
			{
				if (_Cache.TryGetValue(id, out var img))
					return img;
				string f = UIImagesID2ImageSourceFromFileWithPath(id);
				img = f != null && File.Exists(f) ? ImageSource.FromFile(f) : null;
				_Cache[id] = img;
				return img;
			}
		}

		/// <summary>
		/// The node's own logo ID first, then the channel logo (not in screenshot or demo mode), then
		/// the icon of the channel type; a node that is no channel shows the folder icon.
		/// </summary>
		public static MyImageSource GetChannelLogo(ChList.Node node, bool useChannelLogo)
		{
			if (node == null)
				return null;
			string id = node.GetCustomLogoID();
			if (id != null)
				return MyImageSource.FromUIImageID(id);
			if (node.Type != ChList.Node.EType.Channel)
				return MyImageSource.FromUIImageID(UIC.UIImages.list_folder);
			if (useChannelLogo && !TALSALIA.Customization.GlobalCPC.bScreenShortModeOrDemoVideoMode)
			{
				try
				{
					var logo = Tools.ChLogos.ChannelLogosManager._m.GetImage(node.Channel);
					if (logo != null)
						return logo;
				}
				catch
				{
					TALSALIA.UILog.Log("Error in loading of logo image!");
				}
			}
			switch (node.Channel.ChannelType)
			{
				case BaseTypes.EChannelType.Radio: return MyImageSource.FromUIImageID(UIC.UIImages.list_radio);
				case BaseTypes.EChannelType.Tv: return MyImageSource.FromUIImageID(UIC.UIImages.list_tv);
				default: return null;
			}
		}
	}
}
