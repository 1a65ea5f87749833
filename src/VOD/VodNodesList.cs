using BaseTypes;
using System;
using System.Collections.Generic;

namespace VOD
{
	/// <summary>
	/// Keeps one node's film list; sorts and matches entries by ID through its own Compare.
	/// </summary>
	public class VodNodesList : IComparer<VodNode>
	{
		public bool _IsFinished;
		/// <summary>
		/// Признак того, что загрузка завершена и полный список имен прилетел к нам. На этот момент применится и набор жанров, встречающихся в списке.
		/// </summary>
		public bool IsFinished { get { return _IsFinished; } set { _IsFinished = value; } }
		List<VodNode> _Films = new List<VodNode>();
		SortedDictionary<string, VodGenre> _GenresInListMap = new SortedDictionary<string, VodGenre>();
		public VodPath Path = VodPath.Unknow;

		/// <summary>
		/// Этот способ вернет список фильмов. Но нежелательно использовать его для проверок, 
		/// поскольку в случае нефильмового узла, в списке будут фантомные элементы, которые должны быть заменены настоящими.
		/// В этом случае доступ напрямую к _Films приведет к неконсистентности данных!
		/// </summary>
		public List<VodNode> GetFilms()
		{
			return _Films;
		}

		/// <summary>
		/// Полная очистка. Как если бы никогда ничего не загружалось по данному узлу.
		/// </summary>
		public void TotalClear()
		{
			// Locks on this, the same lock UpdateList and ReplaceList take, so it stays re-entrant
			// when UpdateList calls it.
			lock (this)
			{
				IsFinished = false;
				_Films.Clear();
				_GenresInListMap.Clear();
			}
		}

		public bool IsEmpty { get { return _Films.Count == 0; } }

		public void ReplaceList(List<VodNode> list)
		{
			lock (this)
			{
				_Films.Clear();
				_Films.AddRange(list);
			}
		}

		/// <summary>
		/// Обновление списка по приему части информации о фильмах.
		/// </summary>
		public void UpdateList(FilmsReceiverParams p)
		{
			lock (this)
			{
				// Read before the null check, so a null SubList still switches Path to the new
				// request.
				VodNode lastNodeInPath = p.VodPath.LastNodeInPath;
				Path = p.VodPath;

				List<VodNode> subList = p.SubList;

				if (subList == null)
				{
					// A null part means "no data": list, genres and the finished flag are all
					// reset.
					TotalClear();
					return;
				}

				if (p.Step == FilmsReceiverParams.EListStep.UpdateFilmsByIndex)
				{
					// тут запрошено обновление определенной части списка. 
					// первый идекс, который приехал в апдейте
					if (p.SubList.Count > 0)
					{
						// The update is placed by the Index of its first entry; if that Index is
						// not found, the whole part is ignored.
						int firstUpdatedItemIndex = p.SubList[0].Index;
						int idxInFilms = -1;
						// ищем в нашем списке индекс с требуемым номером
						for (int i = 0; i < _Films.Count; i++)
						{
							if (_Films[i].Index == firstUpdatedItemIndex)
							{
								idxInFilms = i;
								break;
							}
						}
						if (idxInFilms >= 0)
						{
							// заменяем фантомные элементы реальными (если они там, конечно, есть и мы не ошиблись с индексом, вдруг там реальные элементы уже сидят).
							for (int i = 0; i < p.SubList.Count; i++)
							{
								int j = idxInFilms + i;
								// Only placeholders are overwritten; real entries already in the
								// slot are kept, and entries past the end are dropped.
								if (j < _Films.Count && _Films[j].IsFakeNodeForFutureFilm)
								{
									VodNode updaterNode = p.SubList[i];

									// The new node takes over the placeholder's subscribers, so
									// the UI bound to the slot sees the caption change.
									updaterNode.AssignEvents(_Films[j]);
									_Films[j] = updaterNode;

									updaterNode.RaiseUpdated(updaterNode, VodBaseItem.EPresentFlags.Caption);
								}
							}
						}
					}
				}
				else
				{
					// будем проверять на наличие ошибок в позиции фильмов
					if (subList.Count > 1 && subList[1].Index == 0)
					{
						for (int i = 0; i < subList.Count; i++)
						{
							subList[i].Index = 0;
						}
					}
				}

				// Установим родителя для вновь полученных элементов
				for (int i = p.FilmsInSubListBeforeThisStep; i < p.SubList.Count; i++)
				{
					p.SubList[i].Parent = lastNodeInPath;

					// нужно наполнить список жанров, встречающихся в текущем списке.

					IGetFilmInfo p1 = p.SubList[i] as IGetFilmInfo;
					if (p1 != null && p1.FilmInfo_Get() != null)
					{
						foreach (VodGenre g in p1.FilmInfo_Get().Genres)
						{
							// Keyed by genre ID, so a genre shared by many films is stored once
							// and later ones overwrite earlier ones.
							_GenresInListMap[g.ID] = g;
						}
					}
				}

				if (p.Step != FilmsReceiverParams.EListStep.UpdateFilmsByIndex)
				{
					AddEniqToFilms(subList, p.FilmsInSubListBeforeThisStep);

					if (p.Step == FilmsReceiverParams.EListStep.LastItemsAppended2)
					{
						IsFinished = true;
					}
				}
			}
		}

		/// <summary>
		/// Appends the new tail of the part without duplicates when the part holds films or the
		/// list is empty; otherwise appends the new tail as is.
		/// </summary>
		void AddEniqToFilms(List<VodNode> list, int FilmsInSubListBeforeThisStep)
		{
			// если список пуст, то выходим.
			if (list.Count == 0)
			{
				return;
			}

			// этот массив содержит все поступившие во время апдейта элементы
			for (int i = 0; i < list.Count; i++)
			{
				// Index is rewritten to the position in the part, for every entry including ones
				// already handled by earlier steps.
				list[i].Index = i;
			}

			// фильмы нужно вставлять в список без дупликатов, то есть чтобы файл с одним и тем же id не замелькал 2 раза.
			if (list[0].Item is VodFilm || _Films.Count == 0)
			{
				// Binary search needs a copy of the existing films sorted by ID; _Films itself
				// keeps arrival order.
				List<VodNode> filmssorted = new List<VodNode>();
				filmssorted.AddRange(_Films);
				filmssorted.Sort(this);

				for (int i = FilmsInSubListBeforeThisStep; i < list.Count; i++)
				{
					VodNode film = list[i];
					// Duplicates are checked only against films present before this call, not
					// against each other within the same part.
					int j = filmssorted.BinarySearch(film, this);
					if (j < 0)
					{
						_Films.Add(film);
					}
				}
			}
			else
			{
				for (int i = FilmsInSubListBeforeThisStep; i < list.Count; i++)
				{
					_Films.Add(list[i]);
				}
			}
		}

		#region IComparer<VodNode> Members

		/// <summary>
		/// Orders by ID only; two nodes with equal ID count as the same film.
		/// </summary>
		public int Compare(VodNode a, VodNode b)
		{
			return a.ID.CompareTo(b.ID);
		}

		#endregion

	
		void KillDupes()
		{
		}

		/// <summary>
		/// line must already be lower case; only caption is lowered here. A caption shorter than
		/// line never matches.
		/// </summary>
		bool CompareSearchLine(string caption, string line, bool bFromBegin)
		{
			int len = line.Length;
			if (caption == null)
			{
				return false;
			}

			if (caption.Length < len)
			{
				return false;
			}

			if (!bFromBegin)
			{
				return caption.ToLower().IndexOf(line) >= 0;
			}

			return caption.Substring(0, len).ToLower() == line;
		}

		public List<VodGenre> GetGenresInList()
		{
			List<VodGenre> res = new List<VodGenre>();
			foreach (var pair in _GenresInListMap)
			{
				res.Add(pair.Value);
			}

			return res;
		}

		public List<VodNode> Request(VodRequestParams req, IVodSource source)
		{
			List<VodNode> res = new List<VodNode>();
			// An empty filter name leaves line null, which makes every film pass.
			string line = string.IsNullOrEmpty(req.FilterParams.Name) ? null : req.FilterParams.Name.ToLower();
			bool emptyLine = string.IsNullOrEmpty(line);

			foreach (VodNode n in _Films)
			{
				bool emptyCaption = emptyLine || CompareSearchLine(n.GetCaption(), line, req.FilterParams.bSearchLineFromBegin);

				if (!emptyCaption)
				{
					FilmInfo info = n.FilmInfo_Get();

					// Reached only when the caption failed, so the original title is a second
					// chance, used only if bSearchLineIncludeOrigenal is set.
					if (info != null && !emptyCaption)
					{
						emptyCaption = req.FilterParams.bSearchLineIncludeOrigenal &&
							info != null && CompareSearchLine(info.OrigenalCaption, line, req.FilterParams.bSearchLineFromBegin);
					}
				}


				if (
					emptyCaption
					)
				{
					res.Add(n);
				}
			}

			// Sorting is left until the list is complete, so partial lists stay in arrival order.
			if (IsFinished)
			{
				req.SortType.SortIfNeed(res, source);
			}

			return res;
		}

		public List<VodNode> RequestAll(VodRequestParams req, IVodSource source)
		{
			List<VodNode> res = new List<VodNode>();

			res.AddRange(_Films);

			if (IsFinished)
			{
				req.SortType.SortIfNeed(res, source);
			}

			return res;
		}


		public VodNode RequestNextOrPrevItem(VodNode vodNode, bool next)
		{
			List<VodNode> nodes = _Films;

			// FindNodeByID may swap nodes for a flattened folder, so next and previous are taken
			// inside that folder.
			int c = FindNodeByID(ref nodes, vodNode, true);
			if (c == -1)
			{
				return null;
			}
			if (next)
			{
				if (c + 1 < nodes.Count)
				{
					return nodes[c + 1];
				}
			}
			else
			{
				if (c > 0)
				{
					return nodes[c - 1];
				}
			}
			return null;
		}

		/// <summary>
		/// If findNode sits inside a folder of list, list is replaced by that folder's leaves and
		/// the index is within them. Returns -1 when nothing matches.
		/// </summary>
		public static int FindNodeByID(ref List<VodNode> list, VodNode findNode, bool possibleSubItem)
		{
			for (int i = 0; i < list.Count; i++)
			{
				VodNode n = list[i];

				if (possibleSubItem && n.Childs != null && n.Childs.Count > 0)
				{
					if (FindInNodeFolder(n, findNode) != null)
					{
						list = new List<VodNode>();
						AddSubList(list, n);
						return FindNodeByID(ref list, findNode, false);
					}
				}
				// Only film items match; folders are never returned as hits.
				if (n.Item is VodFilm)
				{
					if (n.ID == findNode.ID)
					{
						return i;
					}
				}
			}
			return -1;
		}
		/// <summary>
		/// Flattens a folder depth-first into its leaf nodes; subfolders themselves are not added.
		/// </summary>
		static void AddSubList(List<VodNode> list, VodNode node)
		{
			foreach (VodNode c in node.Childs)
			{
				if (c.Childs != null && c.Childs.Count > 0)
				{
					AddSubList(list, c);
				}
				else
				{
					list.Add(c);
				}
			}
		}
		static VodNode FindInNodeFolder(VodNode node, VodNode findNode)
		{
			if (node.Childs == null || node.Childs.Count == 0)
			{
				return null;
			}
			foreach (VodNode c in node.Childs)
			{
				if (c.Childs != null && c.Childs.Count > 0)
				{
					VodNode res = FindInNodeFolder(c, findNode);
					if (res != null)
					{
						return res;
					}
				}

				if (c.Item is VodFilm)
				{
					if (findNode.ID == c.ID)
					{
						return c;
					}
				}
			}

			return null;
		}
	} // end of class VodNodesList
}
