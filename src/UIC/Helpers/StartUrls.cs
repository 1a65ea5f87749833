/*
 * Static mutable string fields holding the store page, site root, update and manual pages, a
 * remove-ads page and a contact mail address.
 */
using System;

namespace UIC.Helpers
{
	public class StartUrls
	{

		public static String GoogleProgTVPage = "https://play.google.com/store/apps/details?id=com.meldatra.progtva";
		public static String MeldaTra_Com_Update = "https://www.meldatra.example/html/progtva_update.html";
		public static String MeldaTra_Com_Root = "https://www.meldatra.example";

		public static String MeldaTra_Com_Manual = "https://www.meldatra.example/pam";
		public static String MeldaTra_Com_Manual_ac3 = "https://www.meldatra.example/pam#ac3";
		public static String RemoveAdsPage = "https://play.google.com/store/apps/details?id=com.meldatra.progtva";

		public static string EMail = "android@meldatra.example";
	}
}
