/*
 * Exposes an Xtream Codes VOD or series list to the VOD browser. Each request becomes a command
 * pushed onto the API manager's router: categories for init data, a channel list for films, and a
 * film or serial details command for details. Results go to Owner, which this class sets only in
 * IVodSource_RequestInitData, so that call must come first.
 */
using System.Collections.Generic;
using Providers.OTTBase;
using VOD;


namespace Providers.XtreamCodes
{
	class XtreamCodesVodSource : VodSourceBase
	{
		List<VodGenre> m_Genres = new List<VodGenre>();
		XtreamCodesProviderType _ProviderType;
		XtreamCodesProvider.EListType _ListType;
		private string _Caption;

		internal XtreamCodesVodSource(XtreamCodesProviderType pt, XtreamCodesProvider.EListType lt, BaseTypes.DeviceIDWT deviceID) : base(pt.GetApiManager() , deviceID)
		{
			_ProviderType = pt;
			_ListType = lt;
		}

		override public string IVodSource_GetCaption()
		{
			// Built once and then cached: the provider caption followed by the localized VOD or
			// series label.
			if (_Caption == null)
				_Caption = ApiManagerBase.GetProviderType().GetCaption() + " " +
					(_ListType == XtreamCodesProvider.EListType.VOD ? TALSALIA.Loc.g.GetString("VOD") : TALSALIA.Loc.g.GetString("Vod_Series2"));
			return _Caption;
		}

		public override bool IVodSource_RequestInitData(IVodSourceOwner owner, VodRequestParams req)
		{
			Owner = owner;
			// Genres that are already loaded are reported at once with no error. An empty list,
			// including one left by a failed load, causes a new request.
			if (m_Genres.Count > 0)
				Owner.IVodSourceOwner_InitDataReceived(null);
			else
			{
				_ProviderType.GetProvidersOfTuner(EGetProvidersType.All);
				CategoriesCommand cmd = new CategoriesCommand(_ProviderType.GetProverByListType(_ListType), _ListType, this.ApiManagerBase, GenreReceiver);
				ApiManagerBase.PushAndStepRouter(cmd);
			}
			return true;
		}

		void GenreReceiver(List<VodGenre> genres, string err, VodGenre category, bool isLast)
		{
			// A null list is replaced with an empty one, and the owner receives err exactly as it
			// was passed in.
			m_Genres = genres;
			if (m_Genres == null)
				m_Genres = new List<VodGenre>();

			Owner.IVodSourceOwner_InitDataReceived(err);
		}

		public override bool IVodSource_RequestFilms(VodRequestParams req, VodAdditionRequestParams arp)
		{
			ChannelListCommand rc = new ChannelListCommand(_ListType, _ProviderType.GetProverByListType(_ListType), Owner, req.LastGenreInPath, req.VodPath);
			ApiManagerBase.PushAndStepRouter(rc);
			return true;
		}

		public override bool IVodSource_RequestDetails(VodNode vn, ERequestDetailsTag tag)
		{
			ApiCommand cmd = null;
			// Anything that is not a VodFilm is treated as a series and handled through the series
			// provider.
			if (vn.Item is VodFilm)
			{
				cmd = new VodRequestFilmDetailsCommand(ApiManagerBase, Owner, vn, tag);
			}
			else
			{
				cmd = new VodSerialRequestFilmDetailsCommand(_ProviderType.GetProverByListType(XtreamCodesProvider.EListType.Series), Owner, vn, tag);
			}

			ApiManagerBase.PushAndStepRouter(cmd);
			return true;
		}

		public override List<VodSortType> IVodSource_GetSortTypes(bool afterFinish)
		{
			return new List<VodSortType>()
			{ 
			    new VodSortType(VodSortType.Types.ByCaption),
			    new VodSortType(VodSortType.Types.ByIMDb)
			};
		}

		public override List<VodGenre> IVodSource_GetGenres(VodGenre.ELevel level)
		{
			if (level != VodGenre.ELevel.Category)
				return new List<VodGenre>();

			// Returns the stored list itself rather than a copy. Any other level gets a new empty
			// list.
			return m_Genres;
		}

		public override EVodSourceFlags IVodSource_VodSourceFlags()
		{
			return EVodSourceFlags.None;
		}
	}
}
