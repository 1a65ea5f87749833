using NoPCL;

namespace ChList.Import
{
	/// <summary>One playlist file to import and what of it to keep.</summary>
	public class ImportParams
	{
		public enum EFilter { All, Channel, VOD }

		public PclFile File;
		public int Codepage;
		public EFilter Filter = EFilter.All;
		public BaseTypes.EpgAliasFileID EpgFileID;
		/// <summary>Set when the file is missing or holds no channels.</summary>
		public bool bNoFileError;
	}
}
