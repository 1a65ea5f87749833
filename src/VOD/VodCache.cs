using System.Collections.Generic;
using BaseTypes;

namespace VOD
{
	/// <summary>The film lists received lately (by path and sort), and the list open when the VOD view closed.</summary>
	public class VodCache
	{
		const int MAX_LISTS = 20;
		public static VodCache _m = new();

		class Entry { public string Path; public VodSortType Sort; public VodNodesList List; }
		readonly List<Entry> m_Lists = new();
		VodNodesList m_LastList;
		DeviceID m_LastDevID;

		static string Key(VodPath p) { return p?.FolderStringID; }

		public void Add(VodNodesList list, VodSortType sort)
		{
			string key = Key(list.Path);
			if (key == null) return;
			VodNodesList copy = new() { Path = list.Path, IsFinished = list.IsFinished };
			copy.ReplaceList(new List<VodNode>(list.GetFilms()));
			lock (m_Lists)
			{
				m_Lists.RemoveAll(e => e.Path == key && e.Sort.IsSame(sort));
				m_Lists.Add(new Entry { Path = key, Sort = sort, List = copy });
				if (m_Lists.Count > MAX_LISTS) m_Lists.RemoveAt(0);
			}
		}

		public VodNodesList TryGet(VodPath path, VodSortType sort)
		{
			string key = Key(path);
			lock (m_Lists)
				foreach (var e in m_Lists)
					if (e.Path == key && e.Sort.IsSame(sort)) return e.List;
			return null;
		}

		/// <summary>Films of the list changed by index: the cached copy of that path is stale.</summary>
		public void AfterUpdateByIndexes(VodNodesList list)
		{
			string key = Key(list.Path);
			lock (m_Lists) m_Lists.RemoveAll(e => e.Path == key);
		}

		/// <summary>A source's address changed: the lists cached from it (its device's paths) are stale.</summary>
		public void DropSource(DeviceID devID)
		{
			string key = devID.All.ToString("X");
			lock (m_Lists) m_Lists.RemoveAll(e => e.Path == key || e.Path.StartsWith(key + "/"));
		}

		public void OnVodProcessorStop(VodNodesList list, DeviceID devID)
		{
			m_LastList = new VodNodesList { Path = list.Path, IsFinished = list.IsFinished };
			m_LastList.ReplaceList(new List<VodNode>(list.GetFilms()));
			m_LastDevID = devID;
		}

		/// <summary>The film after (or before) node in the list that was open last.</summary>
		public VodNode RequestNextOrPrevItem(VodNode node, bool next, out DeviceID devID)
		{
			devID = m_LastDevID;
			var films = m_LastList?.GetFilms();
			if (films == null || node == null) return null;
			int i = films.FindIndex(n => n.IsSame(node));
			if (i < 0) return null;
			for (int k = next ? i + 1 : i - 1; k >= 0 && k < films.Count; k += next ? 1 : -1)
				if (films[k].Item is VodFilm && !films[k].IsFakeNodeForFutureFilm) return films[k];
			return null;
		}
	}
}
