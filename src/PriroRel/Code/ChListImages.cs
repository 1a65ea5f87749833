using Microsoft.Maui.Controls;
using ProgSharedRes;
using System;
using System.IO;
using Tools;

#if UWPFIXED || UNO
#else
#if WINDOWS
using Microsoft.Maui.Graphics.Win2D;
#endif
#endif

namespace PriroRel.Code
{
	/// <summary>
	/// Helper for images management
	/// </summary>
	public class ChListImages
	{
		static public ImageSource GetNodeLogoImageOrTypeLogoFromResource (ChList.Node node, bool useChannelLogo)
		{
			var imgsrc = UIImagesManager.GetChannelLogo (node, useChannelLogo);
			if (imgsrc == null)
				return (null);
			return (Convert2 (imgsrc, out var _));
		}


		static public Stream GetLogoImageStream (ChList.Node node, bool useChannelLogo)
		{
			var imgsrc = UIImagesManager.GetChannelLogo (node, useChannelLogo);
			if (imgsrc == null)
				return (null);
			if (imgsrc.Stream != null)
				return (imgsrc.Stream);
			var filename = imgsrc.FileName;
			if (imgsrc.ImageID != null)
				filename = UIImagesManager.UIImagesID2ImageSourceFromFileWithPath (imgsrc.ImageID);
			imgsrc.Dispose ();
			if (filename != null) {
				try {
					return (new FileStream (filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));
				} catch {}
			}
			return (null);
		}


		static public ImageSource Convert2 (MyImageSource s, out IDisposable p)
		{
			p = null;
			if (s == null) {
				return (null);
			}
			ImageSource t = null;
			try {
				if (s.Stream != null) {
					t = ImageSource.FromStream (() => { return (s.Stream); });
					p = s;
				} else { 
					if (s.ImageID != null)
						return (ImageSource.FromFile (UIImagesManager.UIImagesID2ImageSourceFromFile (s.ImageID)));
					if (s.FileName != null) {
						if (s.FileName.StartsWith ("content://", StringComparison.Ordinal))
							t = ImageSource.FromStream (() => { return (TALSALIA.PlatformDepended.FileSystem.OpenStreamForReadFromContentFile (s.FileName)); });
						else
							t = ImageSource.FromFile (s.FileName);
					}
					else
						t = null;
				}
			} catch { }
			return t;
		}
	}
}
