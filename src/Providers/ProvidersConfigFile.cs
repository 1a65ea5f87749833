using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using NoPCL;

namespace Providers
{
	/// <summary>
	/// The ini file that holds the TV sources tree and the providers' settings ([section] key=value).
	/// </summary>
	public class ProvidersConfigFile
	{
		private readonly PclFile m_File;
		private readonly List<string> m_Order = new List<string>();
		private readonly Dictionary<string, Dictionary<string, string>> m_Data = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
		private bool m_bEmptyFile = true;

		public ProvidersConfigFile(PclFile file)
		{
			m_File = file;
			try
			{
				if (file != null && file.IsExists())
				{
					Parse(file.ReadAllLines(Encoding.UTF8));
				}
			}
			catch (Exception ex)
			{
				ProvidersManager._m.g_Log.WriteLine("Error! Read " + file.GetLongFileName() + " " + ex.Message);
			}
			m_bEmptyFile = m_Data.Count == 0;
		}

		/// <summary>
		/// Reads the given text (saving writes to file).
		/// </summary>
		public ProvidersConfigFile(PclFile file, string text)
		{
			m_File = file;
			Parse((text ?? "").Replace("\r", "").Split('\n'));
			m_bEmptyFile = m_Data.Count == 0;
		}

		private void Parse(string[] lines)
		{
			Dictionary<string, string> sec = null;
			foreach (string l0 in lines)
			{
				string l = l0.Trim();
				if (l.Length == 0 || l[0] == ';')
					continue;
				if (l[0] == '[' && l[l.Length - 1] == ']')
				{
					sec = GetSection(l.Substring(1, l.Length - 2), true);
					continue;
				}
				int eq = l.IndexOf('=');
				if (sec != null && eq > 0)
					sec[l.Substring(0, eq).Trim()] = l.Substring(eq + 1);
			}
		}

		private Dictionary<string, string> GetSection(string section, bool create)
		{
			Dictionary<string, string> sec;
			if (!m_Data.TryGetValue(section, out sec) && create)
			{
				sec = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				m_Data[section] = sec;
				m_Order.Add(section);
			}
			return sec;
		}

		public bool IsEmptyFile()
		{
			return m_bEmptyFile;
		}

		public bool IsSectionPresent(string section)
		{
			var sec = GetSection(section, false);
			return sec != null && sec.Count > 0;
		}

		public void TotalClearOfData()
		{
			m_Data.Clear();
			m_Order.Clear();
		}

		public string ReadString(string section, string key, string def)
		{
			var sec = GetSection(section, false);
			string v;
			if (sec != null && sec.TryGetValue(key, out v))
				return v;
			return def;
		}

		public int ReadInt(string section, string key, int def)
		{
			int v;
			return int.TryParse(ReadString(section, key, null), NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : def;
		}

		public bool ReadBool(string section, string key, bool def)
		{
			string s = ReadString(section, key, null);
			if (s == null)
				return def;
			return s == "1" || string.Equals(s, "true", StringComparison.OrdinalIgnoreCase);
		}

		public void WriteString(string section, string key, string value)
		{
			GetSection(section, true)[key] = (value ?? "").Replace("\r", " ").Replace("\n", " ");
		}

		public void WriteInt(string section, string key, int value)
		{
			WriteString(section, key, value.ToString(CultureInfo.InvariantCulture));
		}

		public void WriteBool(string section, string key, bool value)
		{
			WriteString(section, key, value ? "1" : "0");
		}

		public void Save()
		{
			var sb = new StringBuilder();
			foreach (string s in m_Order)
			{
				sb.Append('[').Append(s).Append("]\r\n");
				foreach (var kv in m_Data[s])
					sb.Append(kv.Key).Append('=').Append(kv.Value).Append("\r\n");
				sb.Append("\r\n");
			}
			m_File.WriteAllTextUtf8(sb.ToString());
			m_bEmptyFile = m_Data.Count == 0;
		}
	}
}
