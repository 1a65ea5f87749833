/*
 * Screen orientation lock choice: none, portrait or landscape.
 */
namespace TALSALIA.Helpers;

public enum ELockOrientation
{
	None,
	Portrait,
	Landscape
}
