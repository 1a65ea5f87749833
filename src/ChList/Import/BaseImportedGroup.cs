namespace ChList.Import
{
	/// <summary>The group (folder) of an imported channel.</summary>
	public class BaseImportedGroup
	{
		public string Name = "";
		public BaseImportedGroup() { }
		public BaseImportedGroup(string name) { Name = name ?? ""; }
	}
}
