/*
 * Image keys for device menu-tree entries and their states.
 */
namespace Providers.MenuTree
{
	public enum EImages
	{
		Div,
		Device_Disabled,
		Device_Started,
		Device_ImpossibleForStart,
		Device_EnabledButError,
		LNB,
		Switch,
		Positioner,
		AdditionPositionfForLnb,
		Empty_Slot
	}
}
