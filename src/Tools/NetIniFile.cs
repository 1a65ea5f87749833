using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using NoPCL;

namespace Tools
{
    /// <summary>
    /// A settings file in ini form ([section] and key=value lines). The file is read on first use;
    /// with autoSave every change is written back at once (or at EndTransaction), otherwise only by
    /// Save. Names of sections and keys ignore case, and their order is kept.
    /// </summary>
    public class NetIniFile
    {
        private class Section
        {
            public string Name;
            public List<string> Keys = new List<string>();
            public Dictionary<string, string> Values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        }

        private readonly PclFile m_File;
        private readonly bool m_bAutoSave;
        private readonly Encoding m_Encoding;
        private readonly object m_Sync = new object();
        private List<Section> m_Sections;
        private int m_Transaction;
        private bool m_bChanged;

        public NetIniFile(PclFile file, bool autoSave, Encoding encoding = null)
        {
            m_File = file;
            m_bAutoSave = autoSave;
            m_Encoding = encoding ?? new UTF8Encoding(false);
        }

        /// <summary>
        /// The next access reads the file from disk again; unsaved changes are lost.
        /// </summary>
        public void SetNotReadedState()
        {
            lock (m_Sync)
                m_Sections = null;
        }

        private List<Section> Sections
        {
            get
            {
                if (m_Sections == null)
                {
                    m_Sections = new List<Section>();
                    m_bChanged = false;
                    string[] lines = null;
                    try
                    {
                        if (m_File != null && m_File.IsExists())
                            lines = m_File.ReadAllLines(m_Encoding);
                    }
                    catch
                    {
                    }
                    Section cur = null;
                    if (lines != null)
                        foreach (string l0 in lines)
                        {
                            string l = l0.Trim();
                            if (l.Length == 0 || l[0] == ';' || l[0] == '#')
                                continue;
                            if (l[0] == '[' && l[l.Length - 1] == ']')
                            {
                                cur = GetSection(l.Substring(1, l.Length - 2).Trim(), true);
                                continue;
                            }
                            int eq = l.IndexOf('=');
                            if (cur != null && eq > 0)
                                Set(cur, l.Substring(0, eq).Trim(), l.Substring(eq + 1).Trim());
                        }
                }
                return m_Sections;
            }
        }

        private Section GetSection(string name, bool create)
        {
            foreach (Section s in Sections)
                if (string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase))
                    return s;
            if (!create)
                return null;
            Section n = new Section { Name = name };
            m_Sections.Add(n);
            return n;
        }

        private static void Set(Section s, string key, string value)
        {
            if (!s.Values.ContainsKey(key))
                s.Keys.Add(key);
            s.Values[key] = value;
        }

        public bool IsKeyExists(string section, string key)
        {
            lock (m_Sync)
            {
                Section s = GetSection(section, false);
                return s != null && s.Values.ContainsKey(key);
            }
        }

        public string ReadString(string section, string key, string def)
        {
            lock (m_Sync)
            {
                Section s = GetSection(section, false);
                string v;
                if (s != null && s.Values.TryGetValue(key, out v))
                    return v;
                return def;
            }
        }

        public int ReadInt(string section, string key, int def)
        {
            string v = ReadString(section, key, null);
            int r;
            if (v != null && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out r))
                return r;
            return def;
        }

        public bool ReadBool(string section, string key, bool def)
        {
            string v = ReadString(section, key, null);
            if (string.IsNullOrEmpty(v))
                return def;
            switch (v.ToLowerInvariant())
            {
                case "1": case "true": case "yes": case "on": return true;
                case "0": case "false": case "no": case "off": return false;
            }
            return def;
        }

        /// <summary>
        /// All keys of a section with their values; empty when the section is missing.
        /// </summary>
        public Dictionary<string, string> ReadSection(string section)
        {
            lock (m_Sync)
            {
                Dictionary<string, string> r = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                Section s = GetSection(section, false);
                if (s != null)
                    foreach (string k in s.Keys)
                        r[k] = s.Values[k];
                return r;
            }
        }

        public void WriteString(string section, string key, string value)
        {
            lock (m_Sync)
            {
                Section s = GetSection(section, true);
                string old;
                value = (value ?? "").Replace("\r", " ").Replace("\n", " ");
                if (s.Values.TryGetValue(key, out old) && old == value)
                    return;
                Set(s, key, value);
                Changed();
            }
        }

        public void WriteInt(string section, string key, int value)
        {
            WriteString(section, key, value.ToString(CultureInfo.InvariantCulture));
        }

        public void WriteBool(string section, string key, bool value)
        {
            WriteString(section, key, value ? "1" : "0");
        }

        public void DeleteSection(string section)
        {
            lock (m_Sync)
            {
                Section s = GetSection(section, false);
                if (s == null)
                    return;
                m_Sections.Remove(s);
                Changed();
            }
        }

        public void BeginTransaction()
        {
            lock (m_Sync)
                m_Transaction++;
        }

        public void EndTransaction()
        {
            lock (m_Sync)
            {
                if (m_Transaction > 0)
                    m_Transaction--;
                if (m_Transaction == 0 && m_bChanged && m_bAutoSave)
                    Save();
            }
        }

        private void Changed()
        {
            m_bChanged = true;
            if (m_bAutoSave && m_Transaction == 0)
                Save();
        }

        /// <summary>
        /// Writes the whole file now.
        /// </summary>
        public void Save()
        {
            lock (m_Sync)
            {
                if (m_File == null)
                    return;
                StringBuilder sb = new StringBuilder();
                foreach (Section s in Sections)
                {
                    sb.Append('[').Append(s.Name).Append("]\r\n");
                    foreach (string k in s.Keys)
                        sb.Append(k).Append('=').Append(s.Values[k]).Append("\r\n");
                    sb.Append("\r\n");
                }
                m_File.WriteAllTextEnc(sb.ToString(), m_Encoding);
                m_bChanged = false;
            }
        }
    }
}
