using BaseTypes;

namespace Providers.Satellite
{
	/// <summary>
	/// Names one transponder list: a satellite position (DVB-S, tenths of a degree) or a region
	/// list ID such as "europe##" (cable, terrestrial, IPTV).
	/// </summary>
	public class CTransponderListID
	{
		public readonly ETunerType Type;
		public readonly int SatPosition;
		public readonly string CableID;

		public static CTransponderListID Empty
		{
			get { return new CTransponderListID(ETunerType.UNKNOW, ""); }
		}

		public CTransponderListID(ETunerType type, int position)
		{
			Type = type;
			SatPosition = position;
			CableID = "";
		}

		public CTransponderListID(ETunerType type, string id)
		{
			Type = type;
			CableID = id ?? "";
			SatPosition = 0;
			if (type == ETunerType.DVB_S)
			{
				int pos;
				if (int.TryParse(CableID, out pos))
					SatPosition = pos;
			}
		}

		public bool IsEmpty()
		{
			return Type == ETunerType.DVB_S ? SatPosition <= 0 : string.IsNullOrEmpty(CableID);
		}

		/// <summary>
		/// The key under which the transponder base stores this list.
		/// </summary>
		public string GetIDForTransponderListsBase()
		{
			return Type == ETunerType.DVB_S ? SatPosition.ToString() : Tools.CfgString.ToLower(CableID);
		}

		public bool IsSame(CTransponderListID id)
		{
			if (id == null || id.Type != Type)
				return false;
			if (Type == ETunerType.DVB_S)
				return id.SatPosition == SatPosition;
			return string.Equals(id.CableID, CableID, System.StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Short text for captions: the position ("19.2° E") for DVB-S, else the list ID.
		/// </summary>
		public string GetShortName()
		{
			if (Type == ETunerType.DVB_S)
				return SatelliteTunerProvider.GetPositionText(SatPosition);
			return CableID;
		}

		public override string ToString()
		{
			return GetIDForTransponderListsBase();
		}
	}
}
