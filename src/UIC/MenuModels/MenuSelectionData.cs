namespace UIC.MenuModels
{
	/// <summary>
	/// Selection data of the menus; the views import it (using static), no member is read yet.
	/// </summary>
	public static class MenuSelectionData
	{
	}
}
