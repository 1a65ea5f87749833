using System;

namespace VOD
{
	/// <summary>What a VOD list entry shows: a folder (source, genre, serial, channel folder) or a film.</summary>
	public class VodBaseItem
	{
		/// <summary>Which parts of the item's data have arrived.</summary>
		[Flags]
		public enum EPresentFlags : byte
		{
			None = 0,
			Caption = 1,
			SmallLogoUrl = 2,
			Description = 4,
			ReadyForOpen = 8,
			Serials = 16,
			AllREADY = Caption | SmallLogoUrl | Description | ReadyForOpen,
		}

		public EPresentFlags PresentFlags = EPresentFlags.None;

		public virtual string GetCaption() { return ""; }
		public virtual string GetSmallCoverUrl() { return ""; }
		public virtual string GetBigCoverUrl() { return ""; }
		public virtual string IRequestPathItem_GetItemID() { return VodRequestParams.PathItemID.Next; }
		public virtual bool IsPreventCaching() { return false; }
	}

	public class VodFolderBase : VodBaseItem
	{
		public VodFolderBase() { PresentFlags = EPresentFlags.AllREADY; }
	}

	/// <summary>The root folder of one VOD source.</summary>
	public class VodSourceFolder : VodFolderBase
	{
		public readonly IVodSource Source;
		public VodSourceFolder(IVodSource source) { Source = source; }
		public override string GetCaption() { return Source.IVodSource_GetCaption(); }
		public override bool IsPreventCaching() { return Source.IVodSource_IsPreventCaching(); }
	}

	/// <summary>The entry that leads one level up.</summary>
	public class VodBack : VodFolderBase
	{
		public override string GetCaption() { return ".."; }
	}
}
