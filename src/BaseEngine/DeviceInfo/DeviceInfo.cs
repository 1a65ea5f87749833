/*
 * Holds descriptive data about a device: identity, author, versions, capabilities and state.
 * DevDllNameID.StrictSame matches two identifiers only when both name and SubID are equal.
 */
namespace BaseEngine.DeviceInfo;

using BaseTypes;

public class DevDllNameID {
	public string DllNameID;
	public ushort SubID;
	public bool StrictSame (DevDllNameID d) {
		return d.DllNameID == DllNameID && d.SubID == SubID;
	}
}

public class DeviceInfo {
	public string m_Name2;
	public DevDllNameID m_DllNameID;
	public string m_Author;
	public int m_Version;
	public int m_ApiVersion;
	public ECaps m_Caps;

	public EState m_State;

	public DeviceIDWT m_ID;

	public DeviceInfo () {
	}

	public DeviceInfo (DeviceIDWT devID) {
		m_ID = devID;
	}
}
