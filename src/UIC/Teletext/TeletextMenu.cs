/*
 * Declares a static helper in the teletext namespace that takes a menu item list.
 */
using BaseTypes;
using BaseEngine;
using UIC.MenuModels;
using UIC.Actions;

namespace UIC.Teletext
{
	class TeletextMenu
	{
		static internal void CreateTeletextLanguagesMenu(UicMenuItemList list)
		{
		}
	}	
}
