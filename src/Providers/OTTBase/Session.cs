using System;

namespace Providers.OTTBase
{
	/// <summary>
	/// What a successful login gives: the session id (and its parameter name), token, portal and
	/// the session's end.
	/// </summary>
	public class Session
	{
		public string m_SID = "";
		public string m_SidName = "";
		public string m_Token = "";
		public string m_Portal = "";
		public DateTime m_UtcEndOfSession = DateTime.MaxValue;

		public bool IsExpired()
		{
			return DateTime.UtcNow >= m_UtcEndOfSession;
		}
	}
}
