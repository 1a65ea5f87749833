/*
 * Builds and caches the application version text from the executable's file version, or takes a
 * version given directly through Init(String). Init(Assembly) must run before Get for the file to
 * be read; until then Get returns an empty string and caches nothing.
 */
using System;
using System.Reflection;


namespace UIC.Helpers
{
	public class AppVersion
	{
		private static Assembly m_MainAssembly;
		public static void Init(Assembly assemblyExe)
		{
			m_MainAssembly = assemblyExe;
		}

		static string g_Version = "";
        public static String GetFullVersionString()
		{
			return Get() + TALSALIA.Customization.Manager.Current.GetAppEdition();
		}

		public static void Init(String v)
		{
			g_Version = v;
		}
		public static String Get()
		{
			if (g_Version == "")
			{
				try
				{
					if (m_MainAssembly == null) { return ""; }
					System.Diagnostics.FileVersionInfo fvi = System.Diagnostics.FileVersionInfo.GetVersionInfo(m_MainAssembly.Location);
					String res = String.Format("{0}.{1:00}", fvi.ProductMajorPart, fvi.ProductMinorPart);
					if (fvi.ProductBuildPart > 0)
					{
						res += String.Format(".{0:00}", fvi.ProductBuildPart);
					}
					if (fvi.ProductPrivatePart > 0)
					{
						// Private part 1 gives 'a' and 2 gives 'b', so major 2, minor 5, build 3
						// and private 2 yield "2.05.03b".
						char c = (char)('a' + fvi.ProductPrivatePart - 1);
						res += c;
					}
					g_Version = res;
				}
				catch
				{
					// Any failure caches "1.0", so later calls never try again.
					g_Version = "1.0";
				}
			}
			return g_Version;
		}
	}
}
