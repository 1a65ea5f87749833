using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Tools
{
    /// <summary>
    /// Makes the file name of a record from a template with %...% fields: %channel%, %number%,
    /// %event%, %description%, %date%, %time%, %year%, %month%, %day%, %hour%, %min%. Characters
    /// that file names cannot hold become '_'.
    /// </summary>
    public class RecordFileNameGenerator
    {
        /// <summary>
        /// The guide event a record belongs to.
        /// </summary>
        public class EpgParams
        {
            public string Caption;
            public string Description;
            public DateTime UtcStartTime;
            public TimeSpan Duration;
        }

        public static RecordFileNameGenerator _m = new RecordFileNameGenerator();

        private static readonly string[] g_Fields = { "%channel%", "%number%", "%event%", "%description%", "%date%", "%time%", "%year%", "%month%", "%day%", "%hour%", "%min%" };

        /// <summary>
        /// Templates offered to the user; the first is the default.
        /// </summary>
        public List<string> Examples = new List<string>
        {
            "%channel%_%date%_%time%",
            "%channel% - %event% %date%",
            "%date%_%time%_%channel%",
            "%event%"
        };

        public string GetToolTips()
        {
            return string.Join("\n", g_Fields);
        }

        public string MakeForChannel(string format, BaseTypes.Channel0 ch)
        {
            EpgParams ep = ch == null ? null : EPG.EpgInstance.GetEpgItemForRecord(ch.m_ID, DateTime.UtcNow);
            return Make(format, ch, ep, DateTime.Now);
        }

        public string Make(string format, BaseTypes.Channel0 ch, EpgParams ep, DateTime localTime)
        {
            if (string.IsNullOrEmpty(format))
                format = Examples[0];
            string caption = ep != null && !string.IsNullOrEmpty(ep.Caption) ? ep.Caption : "";
            string r = format
                .Replace("%channel%", ch != null ? ch.m_Caption : "")
                .Replace("%number%", ch != null ? ch.m_ChannelNumber.ToString() : "")
                .Replace("%event%", caption)
                .Replace("%description%", ep != null && ep.Description != null ? ep.Description : "")
                .Replace("%date%", localTime.ToString("yyyy-MM-dd"))
                .Replace("%time%", localTime.ToString("HH-mm-ss"))
                .Replace("%year%", localTime.ToString("yyyy"))
                .Replace("%month%", localTime.ToString("MM"))
                .Replace("%day%", localTime.ToString("dd"))
                .Replace("%hour%", localTime.ToString("HH"))
                .Replace("%min%", localTime.ToString("mm"));
            StringBuilder sb = new StringBuilder(r.Length);
            char[] bad = Path.GetInvalidFileNameChars();
            foreach (char c in r)
                sb.Append(Array.IndexOf(bad, c) >= 0 || c == ':' || c == '\\' || c == '/' ? '_' : c);
            r = sb.ToString().Trim();
            return r.Length == 0 ? localTime.ToString("yyyy-MM-dd_HH-mm-ss") : r;
        }
    }
}
