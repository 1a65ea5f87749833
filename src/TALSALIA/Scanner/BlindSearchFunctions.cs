using System;
using System.Collections.Generic;
using System.Net;
using BaseTypes;

namespace TALSALIA.Scanner
{
	/// <summary>
	/// Blind search of IPTV multicast: every address of a range times every port of a range is one
	/// step (one "transponder" to probe).
	/// </summary>
	public static class BlindSearchFunctions
	{
		/// <summary>
		/// Counts the steps of one band (steps = addresses x ports; 0 when a bound does not parse)
		/// and, when resList is given, adds a udp://@address:port transponder for each, up to
		/// maxSteps in the list.
		/// </summary>
		public static void IPTV_UpdateStepsValue(List<TransponderInfo> resList, out long steps, string fromMulticast, string toMulticast,
			string fromPort, string toPort, int maxSteps, Providers.BlindSearchIPTVProvider provider)
		{
			steps = 0;
			uint a1, a2;
			int p1, p2;
			if (!ParseIPv4(fromMulticast, out a1) || !ParseIPv4(toMulticast, out a2) || !int.TryParse(fromPort, out p1) || !int.TryParse(toPort, out p2))
				return;
			if (a2 < a1 || p2 < p1 || p1 < 0 || p2 > IPEndPoint.MaxPort)
				return;
			steps = (a2 - a1 + 1) * (p2 - p1 + 1);
			if (resList == null)
				return;
			for (long a = a1; a <= a2 && resList.Count < maxSteps; a++)
				for (int p = p1; p <= p2 && resList.Count < maxSteps; p++)
				{
					string ip = new IPAddress(new[] { (byte)(a >> 24), (byte)(a >> 16), (byte)(a >> 8), (byte)a }).ToString();
					var tr = new TransponderInfo();
					tr.m_Url = "udp://@" + ip + ":" + p;
					tr.m_ChName = ip + ":" + p;
					resList.Add(tr);
				}
		}

		static bool ParseIPv4(string s, out uint v)
		{
			v = 0;
			IPAddress a;
			if (string.IsNullOrEmpty(s) || !IPAddress.TryParse(s.Trim(), out a) || a.AddressFamily != System.Net.Sockets.AddressFamily.InterNetwork)
				return false;
			var b = a.GetAddressBytes();
			v = ((uint)b[0] << 24) | ((uint)b[1] << 16) | ((uint)b[2] << 8) | b[3];
			return true;
		}
	}
}
