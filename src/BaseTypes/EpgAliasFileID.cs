/*
 * Derives an EPG source identifier from a file path. The identifier is the last path segment,
 * lowercased and stripped of known EPG, archive and HTML extensions. Two identifiers are equal
 * only when their strings match exactly.
 */
using System.IO;

namespace BaseTypes
{
	public struct EpgAliasFileID
	{
		public string ID;

		private static string CutAllExtensions(string s)
		{
			while (true)
			{
				string extension = Path.GetExtension(s);
				// Stripping repeats while the last extension is on the list, so "guide.xml.gz"
				// becomes "guide". The check is case-sensitive, which works because FromFileName
				// lowercases first.
				if (string.IsNullOrEmpty(extension) || (!(extension == ".zip") && !(extension == ".xml") && !(extension == ".xmltv") && !(extension == ".gz") && !(extension == ".ndx") && !(extension == ".pdt") && !(extension == ".html") && !(extension == ".htm")))
				{
					break;
				}
				s = Path.GetFileNameWithoutExtension(s);
			}
			return s;
		}

		public bool IsSame(EpgAliasFileID s)
		{
			return ID == s.ID;
		}

		public bool IsEmpty()
		{
			return string.IsNullOrEmpty(ID);
		}

		public EpgAliasFileID(string alias)
		{
			ID = alias;
		}

		public static EpgAliasFileID FromFileName(string s)
		{
			EpgAliasFileID result = default(EpgAliasFileID);
			if (!string.IsNullOrEmpty(s))
			{
				string text = Path.GetExtension(s).ToLower();
				// Index files are identified by their folder instead: "D:\\tv\\guide.pdt" yields
				// "tv".
				if (text == ".pdt" || text == ".ndx")
				{
					s = Path.GetDirectoryName(s);
				}
				int num = -1;
				// Scans backward for the last ':', '/' or '\\' and keeps the text after it.
				for (int num2 = s.Length - 1; num2 >= 0; num2--)
				{
					switch (s[num2])
					{
					case ':':
					case '/':
					case '\\':
						break;
					default:
						continue;
					}
					num = num2;
					break;
				}
				result.ID = ((num < 0) ? s : s.Substring(num + 1)).ToLower();
				result.ID = CutAllExtensions(result.ID);
			}
			return result;
		}

		public static EpgAliasFileID Empty()
		{
			return default(EpgAliasFileID);
		}
	}
}
