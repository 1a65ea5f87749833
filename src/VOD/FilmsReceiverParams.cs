using System.Collections.Generic;

namespace VOD
{
	/// <summary>One delivery of a source's film list (a page, the last page, or an update of some indexes) or its error.</summary>
	public class FilmsReceiverParams
	{
		public enum EListStep { List, ListAndDetails, UpdateFilmsByIndex, LastItemsAppended2 }

		public readonly VodPath VodPath;
		public readonly List<VodNode> SubList;
		public readonly EListStep Step;
		public readonly string Error;
		/// <summary>How many entries of SubList came with earlier steps.</summary>
		public int FilmsInSubListBeforeThisStep;

		public FilmsReceiverParams(VodPath path, List<VodNode> list, EListStep step)
		{
			VodPath = path;
			SubList = list;
			Step = step;
		}

		public FilmsReceiverParams(VodPath path, string error) : this(path, null, EListStep.List) { Error = error; }
	}
}
