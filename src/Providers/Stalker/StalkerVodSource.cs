using System.Collections.Generic;
using BaseTypes;
using ExchangeHub;
using Providers.OTTBase;
using VOD;

namespace Providers.Stalker
{
	/// <summary>
	/// The films (or series) catalogue of a Ministra portal: categories from get_categories, lists
	/// page by page from get_ordered_list (the portal's list already carries the details; a serial's
	/// seasons come by its movie_id).
	/// </summary>
	class StalkerVodSource : VodSourceBase
	{
		private readonly bool m_bSerial;
		private List<VodGenre> m_Categories = new List<VodGenre>();

		internal StalkerVodSource(StalkerProviderType pt, bool isSerial, DeviceIDWT deviceID)
			: base(pt.GetApiManager(), deviceID)
		{
			m_bSerial = isSerial;
		}

		public override string IVodSource_GetCaption()
		{
			return base.IVodSource_GetCaption() + " " + TALSALIA.Loc.g.GetString(m_bSerial ? "Vod_Series2" : "VOD");
		}

		public override bool IVodSource_RequestInitData(IVodSourceOwner owner, VodRequestParams req)
		{
			Owner = owner;
			if (m_Categories.Count > 0)
			{
				Owner.IVodSourceOwner_InitDataReceived(null);
				return true;
			}
			((StalkerApiManager)ApiManagerBase).PushWithSession(new API.VodRequestGenresCommand(ApiManagerBase, CategoriesReceiver, m_bSerial, null));
			return true;
		}

		private void CategoriesReceiver(List<VodGenre> genres, string err, VodGenre category, bool isLast)
		{
			if (genres != null)
			{
				foreach (VodGenre g in genres)
					g.Level = VodGenre.ELevel.Category;
				m_Categories = genres;
			}
			if (Owner != null)
				TALSALIA.PlatformDepended.Sync.UIRunAsync(() => Owner.IVodSourceOwner_InitDataReceived(err));
		}

		public override bool IVodSource_RequestFilms(VodRequestParams req, VodAdditionRequestParams arp)
		{
			((StalkerApiManager)ApiManagerBase).PushWithSession(new API.VodRequestFilmsCommand(ApiManagerBase, Owner, req, m_bSerial, arp));
			return true;
		}

		public override bool IVodSource_RequestDetails(VodNode vn, ERequestDetailsTag tag)
		{
			// a serial's seasons (with their episodes) come from the portal
			if (m_bSerial && vn.Item is VodSerialFolder)
			{
				((StalkerApiManager)ApiManagerBase).PushWithSession(new API.UpdateSerialCommand(ApiManagerBase, vn, Owner, tag));
				return true;
			}
			IVodSourceOwner owner = Owner;
			if (owner != null)
				TALSALIA.PlatformDepended.Sync.UIRunAsync(() => owner.IVodSourceOwner_FileDetailsReceived(vn, new ApiCommandErrorArgs(ApiCommandErrorArgs.EType.NoError), tag));
			return true;
		}

		public override List<VodSortType> IVodSource_GetSortTypes(bool isAfterFinish)
		{
			return new List<VodSortType>()
			{
				new VodSortType(VodSortType.Types.ByDateInProviderBase),
				new VodSortType(VodSortType.Types.ByCaption),
				new VodSortType(VodSortType.Types.ByIMDb)
			};
		}

		public override VodSortType.Types IVodSource_GetDefaultSortType()
		{
			return VodSortType.Types.ByDateInProviderBase;
		}

		public override List<VodGenre> IVodSource_GetGenres(VodGenre.ELevel level)
		{
			if (level == VodGenre.ELevel.Category)
				return m_Categories;
			return new List<VodGenre>() { VodGenre.All2(level) };
		}
	}
}
