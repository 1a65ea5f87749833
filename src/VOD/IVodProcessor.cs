using System;
using System.Collections.Generic;

namespace VOD
{
	/// <summary>
	/// Drives one VOD view: current path, sort, genre, search and favourites.
	/// </summary>
	public abstract class IVodProcessor
	{
		public abstract VodSortType GetCurrentSortType();
		public abstract VodGenre GetLastGenreInPath();
		public abstract List<VodSortType> GetSortTypes();

		/// <summary>
		/// Жанры, доступные в текущем списке, или просто все жанры.
		/// </summary>
		public abstract List<VodGenre> GetLastGenres();

		/// <summary>
		/// Выставить сортировку для текущего запроса.
		/// </summary>
		public abstract void SelectSortBy(VodSortType st);

		/// <summary>
		/// Выбрать жанр и сформировать VodNodesList  содержащий фильмы этого жанра.
		/// </summary>
		public abstract void DoSelectGenre(VodGenre g);

		/// <summary>
		/// The flags returned describe the current source.
		/// </summary>
		public abstract EVodSourceFlags GetSourceFlags();


		/// <summary>
		/// Для текущего запроса, вернуть строку поиска.
		/// </summary>
		public abstract string GetCurrentSearchLine();
		public abstract string GetCurrentFolderCaption();

		/// <summary>
		/// Сделать корневой запрос.
		/// </summary>
		public abstract void GoHome();
		public abstract void ApplyCurrentPath(VodNode node);
		/// <summary>
		/// Searches the list already received for s, or returns all of it.
		/// </summary>
		public abstract List<VodNode> SearchInReceivedListOrTakeAll(string s);
		/// <summary>
		/// Поиск. Вернет признак того, что параметры поиска отличаются от текущих и будет сделан новый запрос
		/// </summary>
		public abstract bool SearchRequest(VodFilterParams vfp);
		public abstract void StopCurrentDownloadProcess();
		public abstract void RefreshRequest();
		/// <summary>
		/// Можно показывать индикатор процесса
		/// </summary>
		public abstract bool IsProcessIndicator();

		/// <summary>
		/// Tells whether more data may be requested for the current list.
		/// </summary>
		public abstract bool IsAllowRequestAdditionData();
		/// <summary>
		/// Asks for details of vn after delay; the answer arrives through FileDetailsReceived with
		/// the same tag.
		/// </summary>
		public abstract bool RequestDetails(VodNode vn, ERequestDetailsTag tag, TimeSpan delay);
		public delegate void DetailsReceivedHandler(VodNode vn, ExchangeHub.ApiCommandErrorArgs args, ERequestDetailsTag tag);
		/// <summary>
		/// A public delegate field, so any caller can replace or clear the subscribers.
		/// </summary>
		public DetailsReceivedHandler FileDetailsReceived;

		public abstract IVodFavorites GetVodFavoritesList();
		/// <summary>
		/// Переключится на список избранного.
		/// </summary>
		public abstract void SelectFavoritesList(bool fav);
		public abstract bool IsFavoritesListSelected();
		public abstract bool IsRoot();
	} // end of class IVodProceesor


}
