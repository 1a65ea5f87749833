using System.Collections.Generic;
using BaseTypes;
using Providers.OTTBase;
using VOD;

namespace Providers.Stalker
{
	/// <summary>
	/// The films (or series) catalogue of a Ministra portal: categories from get_categories, a film
	/// category's genres from get_genres_by_category_alias, lists page by page from get_ordered_list
	/// (the portal's list already carries the details; a serial's seasons come by its movie_id).
	/// </summary>
	class StalkerVodSource : VodSourceBase
	{
		private readonly bool m_bSerial;
		private List<VodGenre> m_Categories = new List<VodGenre>();
		// the genres of each film category asked for, by the category's ID
		private readonly Dictionary<string, List<VodGenre>> m_Genres = new Dictionary<string, List<VodGenre>>();
		// the category of a path restored inside one of its genres (the path's genres rebuilt from the settings)
		private VodGenre m_RestoredCategory;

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
			// VOD opened again (or after a restart) inside a genre of a film category: that
			// category's genres are asked unless known, for the Genres menu to offer them.
			m_RestoredCategory = !m_bSerial && req.Path2.Count > 1 ? req.RootGenre : null;
			lock (m_Genres)
				if (m_RestoredCategory != null && !m_Genres.ContainsKey(m_RestoredCategory.ID))
					((StalkerApiManager)ApiManagerBase).PushWithSession(new API.VodRequestGenresCommand(ApiManagerBase, (genres, err, c, isLast) =>
					{
						if (genres != null)
							lock (m_Genres)
								m_Genres[c.ID] = genres;
					}, m_bSerial, m_RestoredCategory));
			if (m_Categories.Count > 0)
			{
				Owner.IVodSourceOwner_InitDataReceived(null);
				return true;
			}
			// A new catalogue (the TV sources loaded again): the film lists cached from the one
			// before list category genres it does not know, so they are asked again.
			if (!m_bSerial)
				VodCache._m.DropSource(m_DeviceID.m_ID);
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
			// A film category opened from the root lists its genres as folders; a genre of it (or
			// "all") lists its films, asked for by category and genre.
			VodGenre category = req.RootGenre;
			if (!m_bSerial && category != null && !category.IsAll && req.Path2.Count == 1)
			{
				VodPath path = req.VodPath;
				((StalkerApiManager)ApiManagerBase).PushWithSession(new API.VodRequestGenresCommand(ApiManagerBase, (genres, err, c, isLast) => GenresReceiver(genres, err, path, category), m_bSerial, category));
				return true;
			}
			((StalkerApiManager)ApiManagerBase).PushWithSession(new API.VodRequestFilmsCommand(ApiManagerBase, Owner, req, m_bSerial, arp));
			return true;
		}

		private void GenresReceiver(List<VodGenre> genres, string err, VodPath path, VodGenre category)
		{
			List<VodNode> nodes = new List<VodNode>();
			if (genres != null)
			{
				lock (m_Genres)
					m_Genres[category.ID] = genres;
				foreach (VodGenre g in genres)
					nodes.Add(VodGenreFolder2.CreateNode(g));
			}
			IVodSourceOwner owner = Owner;
			if (owner != null)
				TALSALIA.PlatformDepended.Sync.UIRunAsync(() => owner.IVodSourceOwner_FilesReceived(string.IsNullOrEmpty(err)
					? new FilmsReceiverParams(path, nodes, FilmsReceiverParams.EListStep.LastItemsAppended2) : new FilmsReceiverParams(path, err)));
		}

		public override bool IVodSource_RequestDetails(VodNode vn, ERequestDetailsTag tag)
		{
			// a serial's seasons (with their episodes) come from the portal
			if (m_bSerial && vn.Item is VodSerialFolder)
			{
				((StalkerApiManager)ApiManagerBase).PushWithSession(new API.UpdateSerialCommand(ApiManagerBase, vn, Owner, tag));
				return true;
			}
			// a film's details came with the list: nothing is asked, so the processor counts it as described
			return false;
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
			// The genres of the category whose genre the path holds, among those of every category
			// asked for (one gone back into lists them from the cache, not asked again): the one
			// picked in its place keeps the category; a genre of a restored path, rebuilt, is found
			// by its ID among its category's. Elsewhere none, so the categories are offered.
			IVodProcessor vp = Owner as IVodProcessor;
			VodGenre genre = vp != null ? vp.GetLastGenreInPath() : null;
			lock (m_Genres)
			{
				foreach (List<VodGenre> genres in m_Genres.Values)
					if (genres.Contains(genre))
						return genres;
				if (m_RestoredCategory != null && m_Genres.TryGetValue(m_RestoredCategory.ID, out List<VodGenre> restored) && restored.Exists(g => g.IsSame(genre)))
					return restored;
			}
			return new List<VodGenre>();
		}
	}
}
