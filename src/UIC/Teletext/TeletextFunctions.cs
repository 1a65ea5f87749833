using BaseEngine;
using BaseTypes;

namespace UIC.Teletext
{
	/// <summary>
	/// The teletext code page chosen for a channel, kept in the settings ini under the channel's id.
	/// </summary>
	public static class TeletextFunctions
	{
		const string Section = "TeletextCodepages";

		public static TeletextApi.ECodePage GetCodePageByChannel(Channel ch)
		{
			if (ch == null)
				return TeletextApi.ECodePage.Unknow;
			return (TeletextApi.ECodePage)Options.OsIni.ReadInt(Section, ch.m_ID.GetAsString(), (int)TeletextApi.ECodePage.Unknow);
		}

		public static void SetCodePageByChannel(Channel ch, TeletextApi.ECodePage cp)
		{
			if (ch != null)
				Options.OsIni.WriteInt(Section, ch.m_ID.GetAsString(), (int)cp);
		}
	}
}
