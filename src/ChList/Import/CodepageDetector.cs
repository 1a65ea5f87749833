using System.Text;

namespace ChList.Import
{
	/// <summary>Guesses the text encoding of raw bytes.</summary>
	public static class CodepageDetector
	{
		/// <summary>UTF-8 when the bytes have a BOM or are valid UTF-8 with non-ASCII bytes, else defEncoding.</summary>
		public static Encoding GetBytesArrayEncoding(byte[] data, Encoding defEncoding)
		{
			if (data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF)
				return Encoding.UTF8;
			if (data.Length >= 2 && data[0] == 0xFF && data[1] == 0xFE)
				return Encoding.Unicode;
			bool nonAscii = false;
			for (int i = 0; i < data.Length; i++)
			{
				byte b = data[i];
				if (b < 0x80) continue;
				nonAscii = true;
				int n = (b & 0xE0) == 0xC0 ? 1 : (b & 0xF0) == 0xE0 ? 2 : (b & 0xF8) == 0xF0 ? 3 : -1;
				if (n < 0) return defEncoding;
				for (int k = 1; k <= n; k++)
				{
					// a sequence cut by the end of the buffer still counts as UTF-8
					if (i + k >= data.Length) return Encoding.UTF8;
					if ((data[i + k] & 0xC0) != 0x80) return defEncoding;
				}
				i += n;
			}
			return nonAscii ? Encoding.UTF8 : defEncoding;
		}
	}
}
