using System.Text;
using ChList.Import;
using Xunit;

namespace Tests.Lists
{
	public class CodepageDetectorTests
	{
		[Fact]
		public void Utf8IsDetectedAndOtherBytesGetTheDefault()
		{
			Encoding def = Encoding.Latin1;
			Assert.Equal(Encoding.UTF8, CodepageDetector.GetBytesArrayEncoding(Encoding.UTF8.GetBytes("Новости 21:00"), def));
			// 0xCD 0xEE ... is "Но" in code page 1251: not a valid UTF-8 sequence
			Assert.Equal(def, CodepageDetector.GetBytesArrayEncoding(new byte[] { 0xCD, 0xEE, 0xE2, 0xEE, 0xF1, 0xF2, 0xE8 }, def));
			Assert.Equal(def, CodepageDetector.GetBytesArrayEncoding(Encoding.ASCII.GetBytes("news"), def));
		}
	}
}
