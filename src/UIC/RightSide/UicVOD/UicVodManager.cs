using System;
using System.Collections.Generic;
using NoPCL;
using BaseTypes;
using VOD;
using ExchangeHub;
using UIC.DialogPanels;
using UIC.AppWindows;
using UIC.LeftSide;
using TALSALIA.Customization;
using System.IO;
using ChList;

namespace UIC.RightSide.UicVOD
{
	/// <summary>
	/// Owns the VodProcessor behind the VOD pages and routes clicks to browse, play, download or
	/// show info. One instance lives in _m between StartUsing and the point where the left menu
	/// leaves VOD.
	/// </summary>
	public class UicVodManager
	{
		public enum EOpenMode
		{
			Open,
			Download
		}

		/// <summary>
		/// Shared instance; it is null before the first StartUsing and again after OnLeftMenuMode
		/// drops it, so static callers check it first.
		/// </summary>
		public static UicVodManager _m;

		private VodProcessor _VodProcessor;

		private bool _bDescriptionMode;
		internal VOD.VodNode _LastDescriptionModeNode;

		private AppWindows.AppWindow OwnerAppWindow
		{
			get
			{
				return AppWindows.AppWindowsManager.MainWindow;
			}
		}

		public IVodProcessor VodProcessor { get { return _VodProcessor; } }

		public bool bOnlineSearchMode { get { return (VodProcessor.GetSourceFlags() & EVodSourceFlags.OnlineSearch) == EVodSourceFlags.OnlineSearch; } }

		/// <summary>
		/// Setting the mode, even to the same value, forgets the last node whose description was
		/// shown, so the next play click shows info again.
		/// </summary>
		public bool bDescriptionMode
		{
			get {
				return _bDescriptionMode;
			}
			set {
				_bDescriptionMode = value;
				_LastDescriptionModeNode = null;
			}
		}

		/// <summary>
		/// Reuses the existing instance if there is one, so the processor and its data survive a
		/// page being destroyed and recreated. Only the UI owner is swapped.
		/// </summary>
		public static void StartUsing(VodProcessor.IVodProcessorUIOwner ui, IVodSource startParam)
		{
			if(_m == null)
				_m = new UicVodManager();

			_m._VodProcessor.ConnectUI(ui, startParam);
			_m.Start();
		}

		/// <summary>
		/// Detaches the UI and logo events but keeps the processor and _m, so reopening the page
		/// continues from the same state.
		/// </summary>
		public static void StopUsing()
		{
			if(_m != null)
			{
				_m._VodProcessor.ConnectUI(null, null);
				_m.StopOnlyUicPart();
			}
		}

		/// <summary>
		/// Leaving both VOD and VODInfo stops the processor and drops the instance unless the
		/// NotDestroyVodProcessorWhenCloseVodUI flag is set. Switching between those two modes,
		/// or to the menu (the VOD menu by keys takes the page's place), keeps it alive.
		/// </summary>
		public static void OnLeftMenuMode(ELeftSideMode m)
		{
			if(_m != null)
			{
				if(m != ELeftSideMode.VOD && m != ELeftSideMode.VODInfo && m != ELeftSideMode.Menu)
				{
					if(!Manager.Current.IsUicFlag(BaseCustom.EUicFlag.NotDestroyVodProcessorWhenCloseVodUI))
					{
						_m._VodProcessor.Stop();
						_m = null;
					}
				}
			}
		}

		/// <summary>
		/// With onlySerials set, only nodes whose parent is a serial folder take part. A node with
		/// no parent gives false at once.
		/// </summary>
		public static bool RequestNextOrPrevItem(VodNode findNode, bool next, out VodNode nextVodItem, bool onlySerials)
		{
			if(onlySerials)
			{
				if(findNode == null || findNode.Parent == null || ! (findNode.Parent.Item is VodSerialFolder))
				{
					nextVodItem = null;
					return false;
				}
			}

			// Without a live manager the neighbour is looked up in the cache, so navigation also
			// works after the VOD UI has closed.
			if(_m != null)
			{
				DeviceID id = VOD.VodProcessor.CurrentSourceDeviceID;
				nextVodItem = _m._VodProcessor.RequestNextOrPrevItem(findNode, next);
			}
			else
			{
				DeviceID id;
				nextVodItem = VodCache._m.RequestNextOrPrevItem(findNode, next, out id);
			}

			// A neighbour that exists but is not ReadyForOpen still counts as failure; the out
			// value stays set to it.
			return nextVodItem != null && (nextVodItem.Item.PresentFlags & VodBaseItem.EPresentFlags.ReadyForOpen) != 0;
		}

		public UicVodManager()
		{
			_VodProcessor = new VodProcessor();
		}

		/// <summary>
		/// Every Start must be matched by StopOnlyUicPart. Otherwise a second StartUsing adds the
		/// handlers again and each logo update is delivered twice.
		/// </summary>
		public bool Start()
		{
			bDescriptionMode = false;

			ExchangeHub.LogosDownloader.OnUpdateVodSmallEvent += OnUpdateVodSmallLogoProc;
			ExchangeHub.LogosDownloader.OnUpdateVodLargeEvent += OnUpdateVodLargeEvent;
			ExchangeHub.LogosDownloader.OnUpdateChLogoEvent += LogosDownloader_OnUpdateChLogoEvent;

			return true;
		}

		private void StopOnlyUicPart()
		{
			ExchangeHub.LogosDownloader.OnUpdateVodSmallEvent -= OnUpdateVodSmallLogoProc;
			ExchangeHub.LogosDownloader.OnUpdateVodLargeEvent -= OnUpdateVodLargeEvent;
			ExchangeHub.LogosDownloader.OnUpdateChLogoEvent -= LogosDownloader_OnUpdateChLogoEvent;
		}

		/// <summary>
		/// Only tags that implement the receiver interface get the image; any other tag is ignored.
		/// </summary>
		private void OnUpdateVodSmallLogoProc(LogosDownloader.VodLogoUpdateParams p)
		{
			IVodeBaseItemImageReceiver node = p.Tag as IVodeBaseItemImageReceiver;
			if(node != null)
			{
				node.OnAsyncImageUpdate(p.File.GetLongFileName(), p.bError);
			}
		}

		private void OnUpdateVodLargeEvent(LogosDownloader.VodLogoUpdateParams p)
		{
			IVodeBaseItemImageReceiver node = p.Tag as IVodeBaseItemImageReceiver;
			if(node != null)
			{
				node.OnAsyncImageUpdate(p.File.GetLongFileName(), p.bError);
			}
		}

		private void LogosDownloader_OnUpdateChLogoEvent(ChannelID id, object tag, string fnameOrNull)
		{
		}

		/// <summary>
		/// Возвращает true при успехе
		/// </summary>
		/// <param name="item"></param>
		/// <returns></returns>
		public bool OpenVodInfo(VodNode item)
		{
			if(item.FilmInfo_Get() != null)
			{
				if(item.IsReadyDescription())
				{
					// Cancels any running download before the info view is opened.
					_m.VodProcessor.StopCurrentDownloadProcess();

					// Branch order matters: an already open info page wins, then the channels
					// mode, then the right side when the window is big enough. The left-side info
					// mode comes last.
					if(UicVodFilmInfoPage.g_DirectAccess != null)
					{	// Just check if current panel is VodInfoPage
						UicVodFilmInfoPage.g_DirectAccess.OnSelect(item);
					}
					else if(OwnerAppWindow.LeftSideManager == null)
					{	// Current mode is Channels. 
                        DlgPanelInitParams p = new DlgPanelInitParams();
                        p.ObjectParam = item;
                        OwnerAppWindow.IUIMainApi_SwitchMode(ELeftSideMode.VODInfo, ERightSideMode.NoneNone, p);
					}
					else if(OwnerAppWindow.LeftSideManager.LeftSideMode == ELeftSideMode.VOD && UicVodFilmInfoPage.IsPossibleInRightSize(OwnerAppWindow.DisplayState))
					{	// Current mode is VOD and we can see info in right side - so switch right VodInfo
						OwnerAppWindow.IUIMainApi_SwitchMode(ELeftSideMode.VOD, ERightSideMode.VOD_Info, new DlgPanelInitParams() {ObjectParam = item});
					}
					else if(OwnerAppWindow.RightSideManager.RightSideMode != ERightSideMode.VOD_Info)
					{	// otherwise - ready description and impossible to show in right side (too small window for example) - switch mode to Left
                        DlgPanelInitParams p = new DlgPanelInitParams();
                        p.ObjectParam = item;
                        OwnerAppWindow.IUIMainApi_SwitchMode(ELeftSideMode.VODInfo, ERightSideMode.NoneNone, p);
					}
				}
				else
				{
					// With no description yet, details are fetched. The ForDescription tag makes
					// the reply come back through FileDetailsReceived and call this method again,
					// and it still returns true.
					_VodProcessor.RequestDetails(item, ERequestDetailsTag.ForDescription, TimeSpan.Zero);
				}

				return true;
			}
			else
			{
				// False only when the node has no film info at all.
				return false;
			}
		}


		public bool OnItemClick(VodNode item, EOpenMode eOpenMode = EOpenMode.Open)
		{
			VodFilm film = item.Item as VodFilm;
			if(film != null)
			{
                if(!Manager.Current.IsUicFlag(TALSALIA.Customization.BaseCustom.EUicFlag.SingleLevelVOD))
                { // Folder for film - change path
				    // With SingleLevelVOD the path stays at the list, so Back does not have to
				    // leave a film folder.
				    _VodProcessor.ApplyCurrentPath(item);
                }

				if(item.IsDataReady2())
				{
					// If all files for desktop - switch to film page and play first file
					if(eOpenMode != EOpenMode.Download && (VodProcessor.GetSourceFlags() & EVodSourceFlags.AllFilmsFIlesToAdditionLinks) == EVodSourceFlags.AllFilmsFIlesToAdditionLinks)
						return PlaybackVodFilmFile(item, film.SingleFile);

					// Если несколько файлов - Выбор папки
					if(item.GetChildFilmCount() > 1)
					{
						this.OnMenuForFilmSubItems(item, eOpenMode == EOpenMode.Download);
						return true;
					}

					if(eOpenMode == EOpenMode.Download)
						return DownloadFilmFile(item, film.SingleFile);

					// Если решили сделать Просмотр инфо - на первый раз просмотр инфо
					bool bInfoMode = bDescriptionMode;

					if(bInfoMode && _LastDescriptionModeNode != null)
					{
						if(_LastDescriptionModeNode.IsSame(item))
							bInfoMode = false;
					}

					if(bInfoMode) // На первое нажатие "Воспроизвести" показать описание фильма
						return OpenVodInfo(_LastDescriptionModeNode = item);
					else
					{	// Воспроизведение
						return PlaybackVodFilmFile(item, film.SingleFile);
					}
				}
				else
				{
					// Data not ready: details are requested with ForOpen, and the reply calls
					// OnItemClick again once they arrive.
					return _VodProcessor.RequestDetails(item, ERequestDetailsTag.ForOpen, TimeSpan.Zero);
				}
			}
			else if(item.Item is VOD.VodSources.VodChListFilm) 
			{	// Returned by search - it's channellist.Node
				VOD.VodSources.VodChListFilm chList = item.Item as VOD.VodSources.VodChListFilm;
				Node chNode = chList._Node;
                // Search results that are not channels fall through to return false.
                if(chNode.Type == ChList.Node.EType.Channel)
                {
                    TALSALIA.Engines.Main.SetCurrentChannel(new TALSALIA.Engines.SetChannelParams(chNode, false) { bForceVodMode = true });
				    return true;
                }
			}
            else if (item.Item is VodGenreFolder2)
            {
                return CheckParentControlAndOpen(item);
            }
			else
			{	// Попытка перейти в следующую папку
				return _VodProcessor.DoItem(item);
			}

			return false;
		}

		private bool CheckParentControlAndOpen(VodNode item)
		{
			VodGenreFolder2 folder = item.Item as VodGenreFolder2;
			// The dialog is shown only for adult genres while parental control is requested. On OK
			// the folder opens later; this method returns true at once whether or not the check
			// passes.
			if(!folder.Genre.IsAdultFlagOrCaption || !ChListOptions.g_ParentControl.IsParentControlRequested())
				return _VodProcessor.DoItem(item);

			DlgPanelInitParams p = new DlgPanelInitParams();
			p.PopupOKEvent = () =>
			{
				_VodProcessor.DoItem(item);
			};
			AppWindows.AppWindowsManager.DefaultDialogWindow.RaisePopupDlgPanel(ELeftSideMode.ParentControl, p);
			return true;
		}

		/// <summary>
		/// Использования для подбора имени для файла, сохраняемого при записи
		/// </summary>
		/// <returns></returns>
		public List<VodGenre> GetGenresWithAllGenresIfNeed()
		{
			List<VodGenre> generes = _VodProcessor.GetLastGenres();
			if(generes == null || generes.Count == 0)
				return null;

			// Помещаем в начало набора имя источника "Все фильмы" или "Все сериалы" (если его там нет), чтобы взялся подходящий язык.
			VodGenre last = _VodProcessor.GetLastGenreInPath();

			if(last.IsAll) // Если в пути уже был "все фильмы" - не нужно добавлять - иначе файлы будут сохраняться с именем <языка>_<языка>_.Mp4
				return generes;

			foreach(VodGenre g in generes)
			{
				if(g.IsAll)
					return generes;
			}

			// Example: genres [Drama] with no "all" entry in the path become [All2(level of last),
			// Drama].
			List<VodGenre> l = new List<VodGenre> () { VodGenre.All2(last.Level) };
			l.AddRange(generes);
			return l;
		}

		/// <summary>
		/// Recurses until a film is reached. A chain of single children is walked without a dialog,
		/// and a node with no children stops silently.
		/// </summary>
		public void OnMenuForFilmSubItems(VodNode serial, bool forDownload)
		{
            if(serial.Childs == null || serial.Childs.Count == 0)
                return;

			if(serial.Childs.Count > 1)
			{
				List<string> items = new List<string>();
				int index = 1;
				foreach(VodNode f in serial.Childs)
				{
					string s = f.GetCaption();
					// An empty caption is shown as its 1-based position.
					items.Add(string.IsNullOrEmpty(s) ? index.ToString() : f.GetCaption());
					++index;
				}

                PlatformDepended.API.PlatformDialogs.ShowCustomListDlg(items, -1, null, (int index) =>
                {
                   
				    // The dialog index is 0-based and indexes Childs directly. This relies on
				    // Childs not changing while the dialog is open.
				    if(serial.Childs[index].Item is VodFilm)
					    OpenFilmFromMenu(serial.Childs[index], forDownload);
				    else
					    OnMenuForFilmSubItems(serial.Childs[index], forDownload);

                }, false);
			}
			else
			{
				OnMenuForFilmSubItems(serial.Childs[0], forDownload);
			}
		}

		private void OpenFilmFromMenu(VOD.VodNode film, bool forDownload)
		{
			// A null file means the film's default file is used.
			if(forDownload)
				DownloadFilmFile(film, null);
			else
				PlaybackVodFilmFile(film, null);
		}


		internal bool PlaybackVodFilmFile(VodNode vnode, VodFilmFile file)
		{
            VodFilm film = vnode.Item as VodFilm;
			if(film == null)
				return false;

            // Unless NotClearHistoryForVOD is set, playback leaves VOD mode and wipes the menu
            // history, so Back does not return to the catalogue.
            if(!Manager.Current.IsUicFlag(BaseCustom.EUicFlag.NotClearHistoryForVOD))
            {
			    AppWindows.AppWindow wnd = OwnerAppWindow;
			    wnd.IUIMainApi_SwitchMode(ELeftSideMode.None, ERightSideMode.NoneNone, new DlgPanelInitParams());   // Clear history including VOD mode
                wnd.MenuHistory.Clear();
            }

            return TALSALIA.Engines.Main.SetCurrentChannel(new TALSALIA.Engines.SetChannelParams(new Node(film.GetAsEngineChannel2(VOD.VodProcessor.CurrentSourceDeviceID, vnode, file)), false) { bForceVodMode = true, VodNode = vnode}).IsGood;
		}

		public bool DownloadFilmFile(VodNode node, VodFilmFile file)
		{
			VodFilm film = node.Item as VodFilm;
			if(film == null)
				return false;

			Channel ch = film.GetAsEngineChannel2(VOD.VodProcessor.CurrentSourceDeviceID, node, file);
			// The same clip is never queued twice, and that case returns false like a failure.
			if(ClipsDownloadManager._m.IsClipAleadyInProcess(ch, ""))
			{	// Already downloaded
				return false;
			}

			ch.m_Caption = film.GetCaption();
			// The menu path passes a null file; then the caption is the film caption alone.
			if(file != null)
				ch.m_Caption += " - " + file.GetCaptionOrFormat();

			string dir = TALSALIA.PlatformDepended.FileSystem.GetRecordDirectoryAndAsk();
			// Null means the user cancelled choosing a folder.
			if(dir == null)
				return false;
			NoPCL.PclFolder folder = new NoPCLImp.PclFolderImp(dir);

			ClipsDownloadManager._m.DownloadClip((Channel0)ch, "", _VodProcessor.GetDefaultExtForDownload(), folder);
			return true;
		}

		/// <summary>
		/// Возвращает true - если переход успешен
		/// </summary>
		/// <returns></returns>
		public bool DoBack()
		{
			return _VodProcessor.DoBack();
		}

		/// <summary>
		/// Возвращает true - если переход успешен
		/// </summary>
		/// <returns></returns>
		public bool DoRequestReceiveFilmsByIndexes(List<VodNode> nodes)
		{
			return _VodProcessor.RequestReceiveFilmsByIndexes(nodes);
		}

		public bool DoRequestReceiveFilmsByIndex(List<Node> nodes, int index)
		{
			return _VodProcessor.RequestReceiveFilmsByIndex(nodes, index);
		}
	}
}
