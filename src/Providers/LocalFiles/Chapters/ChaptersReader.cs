using System;
using System.Collections.Generic;
using System.IO;
using BaseTypes;

namespace Providers.LocalFiles.Chapters
{
	/// <summary>
	/// Splits the files that a cue sheet describes into their chapters: a listed .cue file is
	/// replaced by one channel a TRACK (title, performer, start and length) of the audio file it
	/// names, and that audio file is no longer listed on its own.
	/// </summary>
	public static class ChaptersReader
	{
		private class CueTrack
		{
			public string Title = "";
			public string Performer = "";
			public int StartMS = -1;
		}

		private static string Unquote(string s)
		{
			s = s.Trim();
			return s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"' ? s.Substring(1, s.Length - 2) : s;
		}

		/// <summary>
		/// mm:ss:ff (75 frames a second) in milliseconds.
		/// </summary>
		private static int ParseTime(string s)
		{
			string[] p = s.Trim().Split(':');
			if (p.Length != 3)
				return -1;
			int m, sec, f;
			if (!int.TryParse(p[0], out m) || !int.TryParse(p[1], out sec) || !int.TryParse(p[2], out f))
				return -1;
			return (m * 60 + sec) * 1000 + f * 1000 / 75;
		}

		private static List<CueTrack> ReadCue(string cuePath, out string audioFile)
		{
			audioFile = null;
			var tracks = new List<CueTrack>();
			CueTrack cur = null;
			foreach (string line0 in File.ReadAllLines(cuePath))
			{
				string line = line0.Trim();
				int sp = line.IndexOf(' ');
				string cmd = (sp > 0 ? line.Substring(0, sp) : line).ToUpperInvariant();
				string arg = sp > 0 ? line.Substring(sp + 1) : "";
				switch (cmd)
				{
					case "FILE":
						if (audioFile == null)
						{
							int q = arg.LastIndexOf('"');
							audioFile = q > 0 ? Unquote(arg.Substring(0, q + 1)) : arg.Split(' ')[0];
						}
						break;
					case "TRACK":
						cur = new CueTrack();
						tracks.Add(cur);
						break;
					case "TITLE":
						if (cur != null)
							cur.Title = Unquote(arg);
						break;
					case "PERFORMER":
						if (cur != null)
							cur.Performer = Unquote(arg);
						break;
					case "INDEX":
						if (cur != null && arg.StartsWith("01"))
							cur.StartMS = ParseTime(arg.Substring(2));
						break;
				}
			}
			tracks.RemoveAll(t => t.StartMS < 0);
			return tracks;
		}

		public static void UpdateChapters(List<Channel> channels, LocalFilesProviderBase owner, ref bool bTerminate)
		{
			if (channels == null)
				return;
			string root = owner.GetRootFolder();
			for (int i = 0; i < channels.Count && !bTerminate; i++)
			{
				Channel cue = channels[i];
				if (cue.m_Url == null || !cue.m_Url.EndsWith(".cue", StringComparison.OrdinalIgnoreCase))
					continue;
				string cuePath = LocalFilesProviderBase.RestoreFileName(cue, root);
				List<CueTrack> tracks;
				string audio;
				try
				{
					tracks = ReadCue(cuePath, out audio);
				}
				catch (Exception ex)
				{
					ProvidersManager._m.g_Log.WriteLine("Cue error " + cuePath + " " + ex.Message);
					continue;
				}
				if (string.IsNullOrEmpty(audio) || tracks.Count == 0)
					continue;
				string audioPath = Path.Combine(Path.GetDirectoryName(cuePath) ?? "", audio);
				var chapters = new List<Channel>();
				for (int t = 0; t < tracks.Count; t++)
				{
					Channel ch = cue.CloneMe();
					owner.SetNewFileUrl(ch, audioPath);
					ch.m_Caption = string.IsNullOrEmpty(tracks[t].Title) ? string.Format("{0:00}", t + 1) : tracks[t].Title;
					if (ch.FileMetaData == null)
						ch.FileMetaData = new Channel.FileMetaDataBlock();
					if (!string.IsNullOrEmpty(tracks[t].Performer))
						ch.FileMetaData.m_Performers = tracks[t].Performer;
					ch.FileMetaData.m_ChapterInfo = new Channel.ChapterInfo()
					{
						m_Source = Channel.ChaptersList.ESource.Cue,
						m_PositionInMS = tracks[t].StartMS,
						m_DurationInMS = t + 1 < tracks.Count ? tracks[t + 1].StartMS - tracks[t].StartMS : 0,
						m_ChapterIndex = (ushort)(t + 1)
					};
					ch.m_ID.SetFromChannel(ch, 0, 0);
					chapters.Add(ch);
				}
				string audioUrl = chapters[0].m_Url;
				channels.RemoveAt(i);
				channels.InsertRange(i, chapters);
				for (int k = channels.Count - 1; k >= 0; k--)
				{
					if (channels[k].m_Url == audioUrl && (channels[k].FileMetaData == null || channels[k].FileMetaData.m_ChapterInfo == null))
					{
						channels.RemoveAt(k);
						if (k < i)
							i--;
					}
				}
				i += chapters.Count - 1;
			}
		}
	}
}
