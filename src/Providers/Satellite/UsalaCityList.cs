using System;
using System.Collections.Generic;
using System.Globalization;
using NoPCL;

namespace Providers.Satellite
{
	/// <summary>
	/// Countries and cities with their coordinates for USALS (dish location). Read from
	/// UsalsCities.txt in the application folder: one "Country;City;Latitude;Longitude" a line,
	/// degrees with a dot, south and west negative.
	/// </summary>
	public class UsalaCityList
	{
		public class City
		{
			public string Name = "";
			public int Latitide1000;
			public int Longitude1000;
		}

		public class Country
		{
			public string Name = "";
			public List<City> Cities = new List<City>();

			public City FindCity(string name)
			{
				return Cities.Find(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
			}
		}

		public const string FileName = "UsalsCities.txt";
		public List<Country> Countres = new List<Country>();

		public UsalaCityList()
		{
			try
			{
				PclFolder folder = PEMain.st.InitParameters.ApplicationRootPath;
				if (folder != null && folder.FileExists(FileName))
					Parse(folder.OpenFileInfo(FileName).ReadAllLines());
			}
			catch (Exception ex)
			{
				ProvidersManager._m.g_Log.WriteLine("Error! " + FileName + " " + ex.Message);
			}
		}

		private void Parse(string[] lines)
		{
			foreach (string line in lines)
			{
				string[] f = line.Split(';');
				double lat, lon;
				if (f.Length < 4 || !double.TryParse(f[2], NumberStyles.Float, CultureInfo.InvariantCulture, out lat)
					|| !double.TryParse(f[3], NumberStyles.Float, CultureInfo.InvariantCulture, out lon))
					continue;
				Country c = FindCountry(f[0].Trim());
				if (c == null)
				{
					c = new Country { Name = f[0].Trim() };
					Countres.Add(c);
				}
				c.Cities.Add(new City { Name = f[1].Trim(), Latitide1000 = (int)Math.Round(lat * 1000), Longitude1000 = (int)Math.Round(lon * 1000) });
			}
		}

		public Country FindCountry(string name)
		{
			return Countres.Find(c => string.Equals(c.Name, name, StringComparison.OrdinalIgnoreCase));
		}
	}
}
