using System.IO;
using System.Text;

namespace ChList.File
{
	/// <summary>Fixed-size string fields of the binary channel and tree records.</summary>
	public static class ChannelsFileTools
	{
		/// <summary>Scratch and zero-padding buffer of the 1024-byte URL field.</summary>
		public static byte[] g_Tmp = new byte[1024];

		/// <summary>Writes exactly maxChars UTF-16 chars: the string cut to fit, padded with zeros.</summary>
		public static void UnicodeMyStringWriter(BinaryWriter bw, string s, int maxChars)
		{
			s ??= "";
			if (s.Length > maxChars) s = s.Substring(0, maxChars);
			bw.Write(Encoding.Unicode.GetBytes(s));
			for (int i = s.Length; i < maxChars; i++)
				bw.Write((ushort)0);
		}

		/// <summary>Reads a field written by UnicodeMyStringWriter; the text ends at the first zero char.</summary>
		public static string UnicodeMyReaderToString(BinaryReader br, int maxChars)
		{
			string s = Encoding.Unicode.GetString(br.ReadBytes(maxChars * 2));
			int z = s.IndexOf('\0');
			return z >= 0 ? s.Substring(0, z) : s;
		}
	}
}
