using System;
using System.Collections.Generic;
using BaseTypes;

namespace VOD.VodSources
{
	/// <summary>
	/// A VOD source whose whole catalogue is read at once (a playlist, a folder): the films of a
	/// folder are loaded in the background and handed to the owner in one step.
	/// </summary>
	public abstract class StaticListVodSource : IVodSource
	{
		protected IVodSourceOwner _Owner;
		volatile bool m_bBusy;
		int m_RequestNo;

		protected abstract string GetCaption();
		protected abstract DeviceID GetDeviceID();
		/// <summary>The entries of folder (null: the root).</summary>
		protected abstract List<VodNode> LoadNodes(VodNode folder);

		/// <summary>A ready film entry for one file or stream.</summary>
		protected static VodNode CreateFilmNode(string id, string caption, string url, string logo, VodNode parent)
		{
			VodFilm f = new() { PresentFlags = VodBaseItem.EPresentFlags.AllREADY };
			f.FilmInfo._Caption = caption ?? "";
			f.FilmInfo.SmallLogoUrl = logo ?? "";
			f.SubStreams.Add(new VodFilmFile(url) { Format = System.IO.Path.GetExtension(url.Split('?')[0]).TrimStart('.') });
			return new VodNode(id, f, parent);
		}

		protected static VodNode CreateFolderNode(string id, string caption, VodNode parent)
		{
			return VodGenreFolder2.CreateNode(new VodGenre(id, caption, VodGenre.ELevel.Root), parent);
		}

		public void IVodSource_BeforeDestroy() { IVodSource_StopCurrentDownloadProcess(); }

		public bool IVodSource_RequestInitData(IVodSourceOwner owner, VodRequestParams req)
		{
			_Owner = owner;
			_Owner.IVodSourceOwner_InitDataReceived(null);
			return true;
		}

		public bool IVodSource_RequestFilms(VodRequestParams req, VodAdditionRequestParams arp)
		{
			VodNode folder = req.LastItemInPathOrNull;
			if (folder?.Item is VodSourceFolder) folder = null;
			VodPath path = req.VodPath;
			int no = ++m_RequestNo;
			m_bBusy = true;
			System.Threading.Tasks.Task.Run(() =>
			{
				FilmsReceiverParams p;
				try
				{
					var nodes = folder != null && folder.Childs.Count > 0 ? folder.Childs : LoadNodes(folder);
					for (int i = 0; i < nodes.Count; i++) nodes[i].Index = i;
					if (folder != null) folder.Childs = nodes;
					p = new FilmsReceiverParams(path, nodes, FilmsReceiverParams.EListStep.LastItemsAppended2);
				}
				catch (Exception e)
				{
					p = new FilmsReceiverParams(path, e.Message);
				}
				m_bBusy = false;
				// a newer request or a stop drops this result
				if (no == m_RequestNo)
					_Owner?.IVodSourceOwner_FilesReceived(p);
			});
			return true;
		}

		public bool IVodSource_RequestDetails(VodNode vn, ERequestDetailsTag tag) { return false; }
		public void IVodSource_StopCurrentDownloadProcess() { m_RequestNo++; m_bBusy = false; }
		public string IVodSource_GetCaption() { return GetCaption(); }
		public VodSortType.Types IVodSource_GetDefaultSortType() { return VodSortType.Types.None; }
		public List<VodSortType> IVodSource_GetSortTypes(bool isAfterFinish) { return new() { new VodSortType(VodSortType.Types.None), new VodSortType(VodSortType.Types.ByCaption) }; }
		public List<VodGenre> IVodSource_GetGenres(VodGenre.ELevel level) { return new(); }
		public bool IVodSource_IsAnyProcesses() { return m_bBusy; }
		public EVodSourceFlags IVodSource_VodSourceFlags() { return EVodSourceFlags.NotPossibleAllGenre; }
		public string IVodSource_GetDefaultExtForDownload() { return ".mp4"; }
		public DeviceID IVodSource_GetDeviceID2() { return GetDeviceID(); }
		public virtual bool IVodSource_IsPreventCaching() { return false; }
		public bool IVodSource_ForecastFilmsRequestBounds(int index, ref int begin, ref int end, int count) { return false; }
	}
}
