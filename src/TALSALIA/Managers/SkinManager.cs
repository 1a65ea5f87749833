/*
 * Finds the per-platform skin folders, lists the .progtvskin files in them by caption, and copies
 * new skins into the writable skin folder, either from a zip archive or from a skin file plus its
 * companion directory. GetSkinsList reads the installed folder before the user folder, so a user
 * skin with the same file name replaces the installed caption. The import methods create the user
 * folder when it is absent and report failure by returning false instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.IO.Compression;

namespace TALSALIA.Managers
{
    public class SkinManager
    {
		public static bool g_bSkinMode = false;

		/// <summary>
		/// Cached value for g_SkinFolder, where empty means not resolved yet. On a platform that
		/// matches no case it stays empty, so the switch runs again on every read and the property
		/// returns an empty string.
		/// </summary>
		static string g___SkinFolder = "";
		public static string g_SkinFolder
		{
			get
			{
				if (string.IsNullOrEmpty(g___SkinFolder))
				{
					// Every listed platform except the two iOS ones uses a "Skins" subfolder of
					// the application data path.
					switch (Customization.GlobalCPC.CpcPlatform)
					{
						case Customization.ECpcPlatform.Windows_UWP_Win:
						case Customization.ECpcPlatform.Windows_UWP_XBOX:
						case Customization.ECpcPlatform.Windows_ProgDVB:
						case Customization.ECpcPlatform.Windows_WinUI3:
							g___SkinFolder = Tools.MyFolders.GetDataPath().OpenDirInfo("Skins").GetPath();
							break;
						case Customization.ECpcPlatform.Windows_WPF:
							g___SkinFolder = Tools.MyFolders.GetDataPath().OpenDirInfo("Skins").GetPath();
							break;
						case Customization.ECpcPlatform.Android:
						case Customization.ECpcPlatform.macOS:
							g___SkinFolder = Tools.MyFolders.GetDataPath().OpenDirInfo("Skins").GetPath();
							break;
						case Customization.ECpcPlatform.iOSmobile:
						case Customization.ECpcPlatform.iOS_Mac:
							// The iOS platforms put skins under the user's Documents folder
							// instead of the data path.
							g___SkinFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Skins");
							break;
					}
				}
				return g___SkinFolder;
			}
		}
		/// <summary>
		/// Only WPF and MeldaTra ship skins beside the app; every other platform returns null and
		/// skips this folder.
		/// </summary>
		public static string g_SkinFolderInstalled
		{
			get
			{
				switch (Customization.GlobalCPC.CpcPlatform)
				{
					case Customization.ECpcPlatform.Windows_WPF:
					case Customization.ECpcPlatform.Windows_ProgDVB:
						return Tools.MyFolders.GetApplicationPath().OpenDirInfo("Skins").GetPath();
					default:
						return null;
				}
			}
		}
		/// <summary>
		/// Returns file name to caption, with file names stored without their folder. If reading
		/// the installed folder throws, the user folder is skipped, but the entries added so far
		/// are still returned.
		/// </summary>
		public static Dictionary<string, string> GetSkinsList()
		{
			var r = new Dictionary<string, string>();
 			// The empty key is the "no skin" choice and is present even when no skin files are
 			// found.
 			r.Add("", Loc.g.GetString("None"));
			try
			{
				ReadSkinsList(g_SkinFolderInstalled, r);
				ReadSkinsList(g_SkinFolder, r);
			}
			catch
			{

			}

			return r;
		}
		/// <summary>
		/// A null, empty or missing folder adds nothing. In each skin file, a line whose text
		/// before the first '=' trims to "#caption" supplies the caption, and the last such line
		/// wins. For example, " #caption = Dark Blue " in dark.progtvskin stores "Dark Blue" under
		/// "dark.progtvskin". A file with no caption line is not listed, and a file that cannot be
		/// read is skipped.
		/// </summary>
		public static void ReadSkinsList(string folder, Dictionary<string, string> list)
		{
			if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
			{
				foreach (var fn in Directory.GetFiles(folder, "*.progtvskin"))
				{
					try
					{
						foreach (var s in File.ReadAllLines(fn))
						{
							int pos = s.IndexOf('=');
							// pos > 0 rejects lines that start with '=' or contain no '=' at all.
							if (pos > 0 && s.Substring(0, pos).Trim() == "#caption")
							{
								list[Path.GetFileName(fn)] = s.Substring(pos + 1).Trim();
							}
						}
					}
					catch { }
				}
			}
		}
		/// <summary>
		/// A non-null paramStream is used and srZipFile is ignored. Otherwise the zip file is
		/// opened here and closed after the import. If the file cannot be opened, the error is
		/// logged and the method returns false with skiNameFile set to null, whereas
		/// ImportSkinFromZipStream2 leaves it as "".
		/// </summary>
		public static bool ImportSkinFromZipStream(Stream paramStream, string srZipFile, out string skiNameFile)
        {
            if (paramStream != null) return ImportSkinFromZipStream2(paramStream, out skiNameFile);
            try
            {
                using (FileStream stream = new FileStream(srZipFile, FileMode.Open))
                {
                    return ImportSkinFromZipStream2(stream, out skiNameFile);
                }
            }
            catch (Exception ex)
            {
                UILog.Log(ex.ToString());
                skiNameFile = null;
                return false;
            }
        }
        /// <summary>
        /// Searches the archive for the first entry whose extension is .progtvskin, ignoring case,
        /// and records that entry's full path inside the archive. Only then is the whole archive
        /// extracted into the user skin folder. Returns true only when such an entry exists and
        /// ExtractZip reports success. Any exception yields false.
        /// </summary>
        public static bool ImportSkinFromZipStream2(Stream stream, out string skiNameFile)
        {
			skiNameFile = "";
			bool bFound = false;
            if (stream != null)
            {
                try
                {
                    string destinationDirectoryName = g_SkinFolder;
                    if (!Directory.Exists(destinationDirectoryName))
                    {
                        Directory.CreateDirectory(destinationDirectoryName);
                    }
					// leaveOpen is true, so the caller's stream stays open and the caller remains
					// responsible for disposing it.
					using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Read, true))
					{
						foreach (ZipArchiveEntry entry in zip.Entries)
						{
							if (System.IO.Path.GetExtension(entry.FullName).ToLower() == ".progtvskin")
							{
								skiNameFile = entry.FullName;
								bFound = true;
								break;
							}
						}
						// An archive with no skin file is never extracted.
						if (bFound)
						{
							bFound = Tools.MyFileFunctions.ExtractZip(zip, destinationDirectoryName);
						}
					}
                }
                catch{ }
            }
            return bFound;
        }
        /// <summary>
        /// Copies the skin file into the user skin folder, overwriting any existing copy. It then
        /// mirrors the sibling directory named after the file without its extension. For example,
        /// D:\in\dark.progtvskin brings the files of D:\in\dark into Skins\dark. Only top-level
        /// files are handled in both directions. If the source directory is missing, the method
        /// returns false even though the skin file was already copied.
        /// </summary>
        public static bool ImportSkin(string srFile)
        {
            try
            {
                string destinationDirectoryName = g_SkinFolder;
                if (!Directory.Exists(destinationDirectoryName))
                {
                    Directory.CreateDirectory(destinationDirectoryName);
                }
                string file = Path.Combine(destinationDirectoryName, Path.GetFileName(srFile));
                File.Copy(srFile, file, true);
                string sourceSkinDir = Path.Combine(Path.GetDirectoryName(srFile), Path.GetFileNameWithoutExtension(srFile));
                string destSkinDir = Path.Combine(destinationDirectoryName, Path.GetFileNameWithoutExtension(file));
                if (Directory.Exists(destSkinDir))
                {
                    // Removes files left by an earlier import of the same skin. Subdirectories are
                    // left untouched.
                    foreach (string skinFile in Directory.GetFiles(destSkinDir))
                    {
                        File.Delete(skinFile);
                    }
                }
                else
                {
                    Directory.CreateDirectory(destSkinDir);
                }
                foreach (string skinFile in Directory.GetFiles(sourceSkinDir))
                {
                    string destFileName = Path.Combine(destSkinDir, Path.GetFileName(skinFile));
                    File.Copy(skinFile, destFileName, true);
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
    }
}
