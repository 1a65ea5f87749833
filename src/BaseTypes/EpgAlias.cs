/*
 * Describes an EPG channel alias by a source file ID, a display name and an optional symbol ID.
 * Aliases match on the symbol ID when one is available. Otherwise they match on a normalized name,
 * which is lowercased, has underscores turned into spaces, and falls back to the symbol when the
 * name is empty. PackToString and UnpackFromString convert an alias to and from a
 * "file::symbol::name" string.
 */
using System;

namespace BaseTypes
{
	public class EpgAlias
	{
		private string m_Name;

		private string m_SymbolID;

		public EpgAliasFileID m_FileID;

		public EpgAlias()
		{
			m_FileID.ID = string.Empty;
			m_Name = string.Empty;
			m_SymbolID = string.Empty;
		}

		public EpgAlias(EpgAliasFileID fid, string tvgname, string tvgid)
		{
			m_FileID = fid;
			m_Name = tvgname;
			m_SymbolID = tvgid;
			if (m_SymbolID == null)
			{
				m_SymbolID = "";
			}
		}

		/// <summary>
		/// The file IDs must be equal first; a non-empty symbol match then settles the result, and
		/// anything else falls back to the normalized names.
		/// </summary>
		public bool IsSameW(EpgAlias v2)
		{
			if (v2 == null)
			{
				return false;
			}
			if (m_FileID.ID != v2.m_FileID.ID)
			{
				return false;
			}
			if (m_SymbolID != "" && m_SymbolID == v2.m_SymbolID)
			{
				return true;
			}
			return GetNameForCompare() == v2.GetNameForCompare();
		}

		public bool IsSameWithoutFileID(EpgAlias v2)
		{
			if (v2 == null)
			{
				return false;
			}
			// Both symbols must be non-empty, so an empty symbol never counts as a match here.
			if (!string.IsNullOrEmpty(m_SymbolID) && !string.IsNullOrEmpty(v2.m_SymbolID) && m_SymbolID == v2.m_SymbolID)
			{
				return true;
			}
			return GetNameForCompare() == v2.GetNameForCompare();
		}

		public string GetCompareSameStringWithoutFileI()
		{
			if (!string.IsNullOrEmpty(m_SymbolID))
			{
				// The "sym#" prefix keeps symbol-based keys apart from name-based keys.
				return "sym#" + m_SymbolID;
			}
			return GetNameForCompare();
		}

		public bool IsPossibleForCompareTvIDWithoutFileID()
		{
			return m_SymbolID != "";
		}

		public string GetCompareTvIDStringWithoutFileI()
		{
			if (!(m_SymbolID == ""))
			{
				return m_SymbolID;
			}
			return "";
		}

		public int CompareTvIDWithoutFileID(EpgAlias v2)
		{
			if (!(m_SymbolID == ""))
			{
				return m_SymbolID.CompareTo(v2.m_SymbolID);
			}
			// With no own symbol the result is -1 regardless of v2.
			return -1;
		}

		public string GetCompareNamesStringWithoutFileI()
		{
			return GetNameForCompare();
		}

		public int CompareNamesWithoutFileID(EpgAlias v2)
		{
			return string.Compare(GetNameForCompare(), v2.GetNameForCompare());
		}

		public bool IsEmpty()
		{
			if (string.IsNullOrEmpty(m_Name))
			{
				return string.IsNullOrEmpty(m_SymbolID);
			}
			return false;
		}

		public string PackToString()
		{
			// The format is "file::symbol::name", or "file::name" without a symbol; with no file
			// ID only the name is written.
			if (!string.IsNullOrEmpty(m_FileID.ID))
			{
				string text = m_FileID.ID + "::";
				if (!string.IsNullOrEmpty(m_SymbolID))
				{
					text = text + m_SymbolID + "::";
				}
				return text + m_Name;
			}
			return m_Name;
		}

		public static EpgAlias UnpackFromString(string s)
		{
			EpgAlias epgAlias = new EpgAlias();
			// Example: "a::b::c" gives file "a", symbol "b" and name "c", while "a::c" finds no
			// second separator and gives file "a" and name "c".
			int num = s.IndexOf("::");
			if (num >= 0)
			{
				epgAlias.m_FileID.ID = s.Substring(0, num);
				int num2 = s.IndexOf("::", num + 2);
				if (num2 > 0)
				{
					epgAlias.m_SymbolID = s.Substring(num + 2, num2 - num - 2);
					epgAlias.m_Name = s.Substring(num2 + 2);
				}
				else
				{
					epgAlias.m_Name = s.Substring(num + 2);
				}
			}
			else
			{
				epgAlias.m_Name = s;
			}
			return epgAlias;
		}

		public string GetUiCaption(bool withoutFileID)
		{
			string text = m_Name;
			if (!string.IsNullOrEmpty(m_SymbolID))
			{
				if (string.IsNullOrEmpty(m_Name))
				{
					return m_SymbolID;
				}
				bool flag = false;
				string symbolID = m_SymbolID;
				// The symbol is shown only if it contains a non-digit: name "News" with symbol
				// "123" stays "News", but with symbol "news.uk" it becomes "News / news.uk".
				for (int i = 0; i < symbolID.Length; i++)
				{
					char c = symbolID[i];
					if (c < '0' || c > '9')
					{
						flag = true;
						break;
					}
				}
				if (flag)
				{
					text = text + " / " + m_SymbolID;
				}
			}
			if (!withoutFileID)
			{
				return $"{text} - {m_FileID.ID}";
			}
			return text;
		}

		public string GetNameForCompare()
		{
			string text = (string.IsNullOrEmpty(m_Name) ? m_SymbolID : m_Name);
			if (string.IsNullOrEmpty(text))
			{
				return "";
			}
			// Example: "BBC_One" becomes "bbc one".
			return text.ToLower().Replace('_', ' ');
		}

		public string GetNameForCompare2()
		{
			if (string.IsNullOrEmpty(m_Name) || string.IsNullOrEmpty(m_SymbolID))
			{
				return "";
			}
			return m_SymbolID.ToLower().Replace('_', ' ');
		}

		public string GetLinkNameForM3uExport()
		{
			return m_Name;
		}

		public static EpgAliasFileID QuickTakeFileIDFromPacketString(string s)
		{
			int num = s.IndexOf("::");
			// A separator at index 0 or no separator at all yields an empty file ID.
			return new EpgAliasFileID((num <= 0) ? string.Empty : s.Substring(0, num));
		}
	}
}
