/*
 * Chooses between Menu and Tree presentation.
 */
namespace Providers.MenuTree
{
	public enum EMode
	{
		Menu,
		Tree
	}
}
