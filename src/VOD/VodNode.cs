using System;
using System.Collections.Generic;

namespace VOD
{
	public delegate void VodNodeUpdatedEvent(VodNode node, VodBaseItem.EPresentFlags flags);
	public delegate void VodNodeLogoLoadedEvent(bool err, string fname, bool async, byte[] imageFromUrl);

	/// <summary>An entry of the VOD tree: ID, the item it shows, its parent and its children.</summary>
	public class VodNode : IGetFilmInfo
	{
		public enum ENodeState : byte { None, WaitingUpdate, Updated }
		public enum EDataState : byte { None, Loading, Ready, Error }

		public string ID;
		public VodBaseItem Item;
		public VodNode Parent;
		/// <summary>Position in the source's list (films can arrive by index).</summary>
		public int Index;
		public List<VodNode> Childs = new();
		public ENodeState NodeState = ENodeState.None;
		public EDataState SmallLogoDataState = EDataState.None;
		public string VodCoverImageFileName = "";
		/// <summary>A placeholder keeping a list slot until the film of that index arrives.</summary>
		public bool IsFakeNodeForFutureFilm { get; private set; }

		public event VodNodeUpdatedEvent Updated;
		public event VodNodeLogoLoadedEvent SmallLogoLoaded;

		public VodNode(string id, VodBaseItem item, VodNode parent)
		{
			ID = id ?? "";
			Item = item;
			Parent = parent;
		}

		public static VodNode CreateFakeFilmNodeForUpdateInFuture(int index)
		{
			return new VodNode("", new VodFilm(), null) { Index = index, IsFakeNodeForFutureFilm = true };
		}

		public string GetCaption() { return Item?.GetCaption() ?? ""; }
		public string IRequestPathItem_GetItemID() { return Item?.IRequestPathItem_GetItemID() ?? ""; }
		public bool IsPreventCaching() { return Item != null && Item.IsPreventCaching(); }

		public FilmInfo FilmInfo_Get() { return (Item as VodFilm)?.FilmInfo ?? (Item as VodSerialFolder)?.FilmInfo; }

		public bool IsSame(VodNode n) { return n != null && n.ID == ID && n.IRequestPathItem_GetItemID() == IRequestPathItem_GetItemID(); }

		bool Has(VodBaseItem.EPresentFlags f) { return Item != null && (Item.PresentFlags & f) == f; }
		public bool IsReadyDescription() { return Has(VodBaseItem.EPresentFlags.Description); }
		public bool IsReadySerialsInfo() { return Has(VodBaseItem.EPresentFlags.Serials); }
		/// <summary>The data to open the entry has arrived (folders need nothing more).</summary>
		public bool IsDataReady2() { return !IsFakeNodeForFutureFilm && (Item is VodFolderBase && !(Item is VodSerialFolder) || Has(VodBaseItem.EPresentFlags.ReadyForOpen) || IsReadySerialsInfo()); }
		/// <summary>A serial gets its seasons through a details request; a season comes with its episodes.</summary>
		public bool IsUseDetailRequestForUpdate() { return Item is VodSerialFolder && !(Parent?.Item is VodSerialFolder); }

		public int GetChildFilmCount()
		{
			if (Item is VodFilm f) return f.SubStreams.Count;
			int n = 0;
			foreach (var c in Childs)
				if (c.Item is VodFilm) n++;
			return n;
		}

		public void RaiseUpdated(VodNode node, VodBaseItem.EPresentFlags flags) { Updated?.Invoke(node, flags); }
		public void RaiseSmallLogoLoaded(bool err, string fname, bool async, byte[] image) { SmallLogoLoaded?.Invoke(err, fname, async, image); }

		/// <summary>Takes over the subscribers of the node this one replaces.</summary>
		public void AssignEvents(VodNode from)
		{
			Updated += from.Updated;
			SmallLogoLoaded += from.SmallLogoLoaded;
		}

		public void AfterUpdateDetails()
		{
			if (Item != null) Item.PresentFlags |= VodBaseItem.EPresentFlags.Description;
			NodeState = ENodeState.Updated;
			RaiseUpdated(this, VodBaseItem.EPresentFlags.Description);
		}

		public void AfterUpdateSerialsInfo()
		{
			if (Item != null) Item.PresentFlags |= VodBaseItem.EPresentFlags.Serials;
			foreach (var c in Childs) c.Parent ??= this;
			NodeState = ENodeState.Updated;
			RaiseUpdated(this, VodBaseItem.EPresentFlags.Serials);
		}

		public override string ToString() { return GetCaption(); }
	}
}
