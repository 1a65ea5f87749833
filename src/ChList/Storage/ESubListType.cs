/*
 * Names the subsets of stored channels a caller can request.
 */
namespace ChList.Storage;

public enum ESubListType
{
	All,
	RadioAndTV,
	Transponder,
	CurrentChannelList,
	ForDeviceID
}
