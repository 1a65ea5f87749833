/*
 * Turns list images into WinUI image sources. A node's logo falls back from its custom logo ID, to
 * the channel logo, to a radio, TV or folder icon. Named UI images are loaded from the skin or
 * from the packaged images folder. UwpMyImage caches by name, so repeated requests return the same
 * BitmapImage, while channel logos go through Convert and are not cached here.
 */
using ProgSharedRes;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using UIC.PlatformDepended;
using System;
using System.Collections.Generic;
using ChList;
using BaseTypes;
using static System.Net.Mime.MediaTypeNames;
using Tools;

namespace PriroRel.UWP.UwpChList
{
	internal class UwpChListImages
	{
		public static ImageSource?  GetNodeLogoImageOrTypeLogoFromResource(Node node,bool useChannelLogo)
		{
			// Non-channel nodes without a custom logo keep this folder icon.
			string imgName = "list_folder";
			string anyLogo = node.GetCustomLogoID();
			if (anyLogo != null) imgName = anyLogo;
			else
			{
				if (node.Type == Node.EType.Channel)
				{
					Channel ch = node.Channel;
					EChannelType ct = node.Channel.ChannelType;
					switch (ct)
					{
						case EChannelType.Radio: imgName = "list_radio"; break;
						case EChannelType.Tv: imgName = "list_tv"; break;
						// Channel types other than radio and TV get no fallback icon, so the
						// method returns null unless a channel logo loads.
						default: imgName = string.Empty;break;
					}
					// The channel logo is tried only when the caller asks for it and
					// screenshot/demo mode is off; a logo that loads wins over the type icon.
					if (useChannelLogo && !TALSALIA.Customization.GlobalCPC.bScreenShortModeOrDemoVideoMode)
					{
						ImageSource? ccc = LoadChLogoImage(ch);
						if (ccc != null) return ccc;
					}
				}
				
			}
			if (!string.IsNullOrEmpty(imgName)) return UwpMyImage(imgName);
			return null;
		}

		public static ImageSource? Convert(MyImageSource s)
		{
			if (s == null) return null;
			ImageSource? ret = null;
			try
			{
				// Only file-name sources become bitmaps: a stream-backed source gives null, and an
				// exception from a bad file name is swallowed.
				if (s.Stream == null && s.FileName != null)
				{
					ret = new BitmapImage(new Uri(string.Format(s.FileName)));
				}
			}
			catch
			{
			}
			// The source is disposed on every path after the attempt, so callers must not use it
			// again.
			s.Dispose();
			return ret;
		}

		public static ImageSource? LoadChLogoImage(BaseTypes.Channel channel)
		{
			ImageSource? ret = null;
			try
			{
				ret = Convert(Tools.ChLogos.ChannelLogosManager._m.GetImage(channel));
			}
			catch
			{
				// An exception from the logo manager is logged, and the method returns null
				// instead of throwing.
				TALSALIA.UILog.Log("Error in loading of logo image!");
			}
			return ret;
		}

		public static ImageSource? GetAttrImage(string? uiimage)
		{
			if (!string.IsNullOrEmpty(uiimage))
			{
				return UwpMyImage(uiimage);
			}
			return null;
		}

		/// <summary>
		/// Maps image names to loaded sources for the life of the process and has no eviction.
		/// </summary>
		private static Dictionary<string,ImageSource?> _UwpUIImagesCache = new Dictionary<string, ImageSource?>();
		private static string? g_ImagesRoot = null;

		public static ImageSource? UwpMyImage(string s)
		{
			ImageSource? img = null;
			if (_UwpUIImagesCache.TryGetValue(s,out img)) 
				return img;
			string? ff = UIImagesManager.GetUIImageNameFromSkinOrNull(s);
			if (ff == null)
			{
				// The root is built only once, on the first miss in the skin; a name such as
				// list_tv then resolves to list_tv.png under the package images folder.
				if (g_ImagesRoot == null) g_ImagesRoot = "ms-appx:///" + "ProgResources\\Images".Replace('\\', '/') + "/";
				ff = g_ImagesRoot + s + ".png";
			}
			img = new BitmapImage(new Uri(ff));
			_UwpUIImagesCache[s] = img;
			return img;
		}
	}
}
