namespace VOD
{
	/// <summary>
	/// Класс, описывающий путь к набору данных, который показывается пользователю. Возможно, для того, чтобы в списке не было случайных элементов со старых запросов.
	/// </summary>
	public class VodPath
	{
		string FolderID;

		/// <summary>
		/// Последний узел в пути. Удобно использовать, чтобы не разделлять строки и не парсить во время интенсивного использования.
		/// </summary>
		public VodNode LastNodeInPath;


		const string DIV = "/*/";

		public string FolderStringID { get { return FolderID; } }

		/// <summary>
		/// Заведомо непопадающее в реальность значение.
		/// </summary>
		public static VodPath Unknow { get { return new VodPath(); } }
		public static VodPath Root { get { return new VodPath() { FolderID = "" }; } }

		public static VodPath FromRequest(IVodSource source, VodRequestParams req)
		{
			VodPath Path = new VodPath();
			if (req != null && req.bUseFavoritesList)
			{
				Path.FolderID = "fav";
			}
			else
			{
				if (source == null)
				{
					Path.FolderID = "";
				}
				else
				{
					// Device ID in hex starts the string, so identical folders on different
					// devices get different paths.
					Path.FolderID = source.IVodSource_GetDeviceID2().All.ToString("X");

					if (req != null)
					{
						foreach (VodNode itm in req.Path2)
						{
							Path.FolderID += DIV;
							Path.FolderID += itm.IRequestPathItem_GetItemID() + "=" + itm.ID;
						}

						Path.LastNodeInPath = req.LastItemInPathOrNull;

						// The search text becomes part of the path, so a new search gives a
						// different path.
						if (!string.IsNullOrEmpty(req.FilterParams.Name))
						{
							Path.FolderID += DIV + "?=" + req.FilterParams.Name;
						}
					}
				}
			}

			return Path;
		}

		public VodPath Clone()
		{
			// Copies only FolderID; LastNodeInPath is not carried over.
			return new VodPath()
			{
				FolderID = FolderID
			};
		}

		public bool IsRoot
		{
			get
			{
				return this.FolderStringID == "";
			}
		}

		public bool IsSame(VodPath other)
		{
			// Two null IDs count as equal; null versus a string never does.
			if (FolderID == null && other.FolderID == null)
			{
				return true;
			}
			if (FolderID == null || other.FolderID == null)
			{
				return false;
			}

			return FolderID == other.FolderID;
		}
	}
}
