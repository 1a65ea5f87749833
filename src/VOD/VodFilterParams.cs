/*
 * Holds a search filter's name text, language ID, year and two matching flags, with a copy method
 * and an equality check that looks only at name and year.
 */
using System;

namespace VOD
{
	public class VodFilterParams
	{
		public string Name = "";
		public string LngID = "";
		public int Year;

		public bool bSearchLineIncludeOrigenal = true;
		public bool bSearchLineFromBegin;

		public VodFilterParams Clone()
		{
			return new VodFilterParams()
			{
				Name = this.Name,
				Year = this.Year,
				bSearchLineIncludeOrigenal = this.bSearchLineIncludeOrigenal,
				bSearchLineFromBegin = this.bSearchLineFromBegin,
			};
		}

		/// <summary>
		/// Сравнить название и год.
		/// </summary>
		public bool IsSame(VodFilterParams a)
		{
			// The matching flags are not compared, so filters that differ only in how the name is
			// matched still count as the same.
			return a.Name.Equals(Name) && a.Year == Year;
		}
	}
}
