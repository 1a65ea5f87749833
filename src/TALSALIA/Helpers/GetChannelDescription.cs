using System.Collections.Generic;
using BaseEngine;

namespace TALSALIA.Helpers
{
	/// <summary>
	/// One-line descriptions of the video and audio formats the engine reports for a stream.
	/// </summary>
	public static class GetChannelDescription
	{
		public static string GetVideoMaxFormatInfo(MediaProperties mp)
		{
			var l = new List<string>();
			Add(l, mp.m_VideoFormat);
			if (mp.m_Width > 0 && mp.m_Height > 0)
				l.Add(mp.m_Width + "x" + mp.m_Height);
			if (!string.IsNullOrEmpty(mp.m_FrameRate))
				l.Add(mp.m_FrameRate + " fps");
			if (mp.m_VideoBitrate > 0)
				l.Add(mp.m_VideoBitrate / 1000 + " kbps");
			Add(l, mp.m_VideoPixelFormat);
			return string.Join(" ", l);
		}

		public static string GetAudioMaxFormatInfo(MediaProperties mp)
		{
			var l = new List<string>();
			Add(l, mp.m_AudioFormat);
			if (mp.m_AudioChannels > 0)
				l.Add(mp.m_AudioChannels + " ch");
			if (mp.m_AudioSampleRate > 0)
				l.Add(mp.m_AudioSampleRate + " Hz");
			if (mp.m_AudioBitsPerSample > 0)
				l.Add(mp.m_AudioBitsPerSample + " bit");
			if (mp.m_AudioBitrate > 0)
				l.Add(mp.m_AudioBitrate / 1000 + " kbps");
			return string.Join(" ", l);
		}

		static void Add(List<string> l, string s)
		{
			if (!string.IsNullOrEmpty(s))
				l.Add(s);
		}
	}
}
