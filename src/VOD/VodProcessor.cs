/*
 * Runs navigation of a video-on-demand catalogue. It picks one data source from the providers'
 * list and turns each user action (open folder, back, home, genre, sort, favourites, search) into
 * edits of a single VodRequestParams, then calls Request. Request answers from the list already in
 * memory, the shared VodCache, locally built genre or source folders, or the source itself.
 * Sources report back through the IVodSourceOwner methods: batches for the current path update the
 * film list, may be cached, and are passed on to the UI owner. Details requests can be delayed, in
 * which case a background thread waits for a monotonic deadline and fires only the latest one.
 */
using BaseTypes;
using TALSALIA.Engines;
using TALSALIA.Engines.Settings;
using static TALSALIA.Loc;
using ExchangeHub;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Timers;
using Tools;
using VOD.VodSources;
using VOD.VodSources.VodFavorites;

namespace VOD
{
    /// <summary>
    /// Holds two roles: the processor the UI drives and the owner that sources call back.
    /// _LastRequest is the shared state that almost every navigation method edits before calling
    /// Request.
    /// </summary>
    public class VodProcessor : IVodProcessor, IVodSourceOwner
    {
        /// <summary>
        /// Callbacks to the UI. BeforeNewRequest comes before a new list or details start arriving.
        /// FilesReceived carries each batch with a flag telling whether the film list was empty
        /// before that batch.
        /// </summary>
        public interface IVodProcessorUIOwner
        {
            /// <summary>
            /// err is the string the source passed to IVodSourceOwner_InitDataReceived; when it is
            /// null or empty, the processor goes on to run Request.
            /// </summary>
            void IVodProcessorOwner_AfterStarted(string err);

            void IVodProcessorOwner_BeforeNewRequest(bool beforeNewChannels); //перед следующим вызовом IVodProcessorOwner_FilesReceived

            /// <summary>
            /// IsFirst is true for lists built locally (source folders, genres, favourites, cache
            /// hits), and otherwise reflects whether _Films was empty before the batch.
            /// </summary>
            void IVodProcessorOwner_FilesReceived(FilmsReceiverParams p, bool IsFirst);

            void IVodProcessorOwner_Progress(string progress);

            void IVodProcessorOwner_FileDetailsReceived(VodNode vn, ApiCommandErrorArgs args, ERequestDetailsTag tag);

        }
      
        // интерфейс к провайдерам данных (монитор, сервер)
        IVodSource _CurrentSource;

        /// <summary>
        /// Every provider from ProvidersManager. The count decides whether the constructor
        /// auto-selects a source and whether DoBack can return to the list of sources.
        /// </summary>
        List<IVodSource> _Sources;

        // интерфейс у UI
        IVodProcessorUIOwner _Owner;

        /// <summary>
        /// Favourites of the current device. StartUsing is called whenever the source changes and
        /// StopUsing is called when it is dropped or Stop runs.
        /// </summary>
        VodFavoritesNodes _VodFavoritesNodes = null;
        /// <summary>
        /// Created on the first delayed RequestDetails call; Stop wakes it, joins it and sets it
        /// back to null.
        /// </summary>
        Thread _RequestDetailsDelayThread = null;
        

        /// <summary>
        /// Static, so every instance shares it; it is an empty DeviceID while no source is
        /// selected.
        /// </summary>
        public static DeviceID CurrentSourceDeviceID;

        public static Tools.Log g_Log;
      
        public IVodProcessorUIOwner Owner { get { return _Owner; } }

        /// <summary>
        /// Proxies the path inside _LastRequest. Replacing _LastRequest therefore changes the path
        /// that incoming batches are matched against.
        /// </summary>
        VodPath _VodPath {  get { return _LastRequest.VodPath; } set { _LastRequest.VodPath = value; } }

        VodRequestParams _LastRequest = new VodRequestParams();

        /// <summary>
        /// The list for the current path. Its IsFinished and Path let Request skip a fetch when the
        /// same path is asked for again.
        /// </summary>
        VodNodesList _Films = new VodNodesList();

        /// <summary>
        /// Creates the shared log once, restores the saved request, then chooses a source. With
        /// exactly one source it uses that one; otherwise it uses the source whose device ID
        /// matches the saved "SourceID". If nothing matches, no source is selected and the UI later
        /// gets one folder per source.
        /// </summary>
        public VodProcessor()
        {
            if (g_Log == null)
            {
                g_Log = new Tools.Log(NoPCL.PEMain.st.InitParameters.LogsPath, "UI_Vod.log", Tools.Log.bEnabledLogs);
            }
            _Sources = Providers.ProvidersManager._m.GetVodSourceList(false);

            _LastRequest.Load();
            // SwitchCurrentSource writes this value as DeviceID.All.ToString("X") and the loop
            // below compares it the same way; for example, an All of 255 is stored and matched as
            // "FF". An empty value matches no source.
            string vods = CpcEnginesOptions.CommonIni.ReadString("VOD", "SourceID", "");
            if (_Sources.Count==1) 
            {
                _CurrentSource = _Sources[0];
            }
            else
            {
                _CurrentSource = null;
                foreach (IVodSource sr in _Sources)
                {
                    DeviceID di = sr.IVodSource_GetDeviceID2();
                    if (di.All.ToString("X") == vods)
                    {
                        _CurrentSource = sr;
                        break;
                    }
                }
            }
            // Favourites are looked up by this ID, so with no source they belong to the empty
            // DeviceID.
            CurrentSourceDeviceID= _CurrentSource == null ? new DeviceID() :_CurrentSource.IVodSource_GetDeviceID2();
            
            _VodFavoritesNodes = VodFavoritesNodesManager._m.Get(CurrentSourceDeviceID);
            if (_VodFavoritesNodes != null) 
            {
                _VodFavoritesNodes.StartUsing();
            }
        }

        /// <summary>
        /// A non-null ui attaches the UI and starts loading; null saves the last request and
        /// detaches. A startParam for a different device discards the saved request. A null
        /// startParam keeps the current source and the loaded request.
        /// </summary>
        public void ConnectUI(IVodProcessorUIOwner ui,IVodSource startParam) //когда null - отключение
        {
            g_Log.WriteLine("ConnectUI");

            // _Owner is swapped under lock(this), the same lock Stop and the detach branch use.
            lock (this)
            {
                _Owner = ui;
            }
            // Remembered so that DoBack does not leave for the source list when the UI was opened
            // for one given source.
            _StartParamSource = startParam; 
            if (_Owner!=null) 
            {
                if (startParam != null) // только при нулл не нужно менять ни параметры (пришли из лога) ни пути - могли загрузиться
                {
                    if (_CurrentSource==null || _CurrentSource.IVodSource_GetDeviceID2().Compare(startParam.IVodSource_GetDeviceID2()) != 0)
                    {
                        _LastRequest = new VodRequestParams(); 
                        // The device ID and the favourites follow the source, as in SwitchCurrentSource.
                        if (_VodFavoritesNodes != null) _VodFavoritesNodes.StopUsing();
                        CurrentSourceDeviceID = startParam.IVodSource_GetDeviceID2();
                        _VodFavoritesNodes = VodFavoritesNodesManager._m.Get(CurrentSourceDeviceID);
                        _VodFavoritesNodes.StartUsing();
                    }
                    _CurrentSource = startParam;

                }
                
                // Recomputed from the request, which may just have been reset; FromRequest
                // receives startParam, which can be null.
                _LastRequest.VodPath = VodPath.FromRequest(startParam,_LastRequest);

                {
                    // Emptying the list makes the next batch from the source count as the first
                    // one.
                    _Films.TotalClear();
                    if (_CurrentSource != null)
                    {
                        if (Owner != null) Owner.IVodProcessorOwner_BeforeNewRequest(true);
                        // The source answers through IVodSourceOwner_InitDataReceived, which then
                        // calls Request with _LastRequest.
                        _CurrentSource.IVodSource_RequestInitData(this,_LastRequest);  
                    }
                    else  GenSourcesFolders();
                }
            }
            else
            {
                // Saved before detaching, so the constructor's Load can restore it next time.
                _LastRequest.Save();
                lock (this)
                {
                    _Owner = null;
                }
            }
        }
        /// <summary>
        /// Only stops the source's download; the path, the list and the delay thread stay as they
        /// are.
        /// </summary>
        public override void StopCurrentDownloadProcess()
        {
            g_Log.WriteLine("StopCurrentProcesss");
            if (_CurrentSource!=null) 
            {
                _CurrentSource.IVodSource_StopCurrentDownloadProcess();
            }
        }
        /// <summary>
        /// The order matters: the delay state is set to stopped first, so neither the thread nor
        /// RequestDetails fires any more. Next the list goes to the cache, the request is saved,
        /// the source and favourites are released, and the thread is joined. The processor can
        /// later be connected again.
        /// </summary>
        public void  Stop()
        {
            g_Log.WriteLine("Stop");

            // Int32.MinValue ends ThreadProc's loop and blocks delayed requests from arming.
            _TimeOfNextUpdateDetails = Int32.MinValue;
            lock (this)
            {
                _Owner = null;
            }
            
            // Handed over together with the device ID while both still describe the old source.
            VodCache._m.OnVodProcessorStop(_Films,CurrentSourceDeviceID);

            _LastRequest.Save();
            if (_CurrentSource != null)
            {
                _CurrentSource.IVodSource_BeforeDestroy();
            }
            _CurrentSource = null;

            if (_VodFavoritesNodes != null) _VodFavoritesNodes.StopUsing();
            _VodFavoritesNodes = null;

            if (_RequestDetailsDelayThread != null)
            {
                // Wakes the thread out of WaitOne, so Join does not have to wait for the timeout.
                _TimeOfNextEvent.Set();
                _RequestDetailsDelayThread.Join();
                _TimeOfNextEvent.Dispose();
                _TimeOfNextEvent = null;
                _RequestDetailsDelayThread = null;
            }
            // Resetting the value to 0 lets a later delayed RequestDetails arm again.
            lock (_csDelay) { _TimeOfNextUpdateDetails = 0; }
        }
        /// <summary>
        /// Does nothing for the source already current. The owner is captured before Stop clears
        /// it; ConnectUI(o, null) then reattaches the same UI and loads the new source, or the
        /// source folders when sr is null.
        /// </summary>
        public void SwitchCurrentSource(IVodSource sr)   // null - вернуться к списку источников
        {
            if (sr == _CurrentSource) return;

            g_Log.WriteLine("SwitchCurrentSource " + (sr == null ? "null" : sr.IVodSource_GetCaption()));

            if (_VodFavoritesNodes != null) _VodFavoritesNodes.StopUsing();

            // Cleared before Stop so that the request Stop saves has no folder path from the old
            // source.
            _LastRequest.Path2.Clear();
            IVodProcessorUIOwner o = _Owner;
            Stop();
            _LastRequest.Path2.Clear();
            
            _CurrentSource = sr;
            CurrentSourceDeviceID =sr==null?new DeviceID() : sr.IVodSource_GetDeviceID2();

            _VodFavoritesNodes = VodFavoritesNodesManager._m.Get(CurrentSourceDeviceID);
            if (_VodFavoritesNodes != null) 
            {
                _VodFavoritesNodes.StartUsing();
            }

            // A null startParam keeps the _CurrentSource set above, so ConnectUI either requests
            // init data from it or lists the sources.
            ConnectUI(o, null);

            // An empty string means the source list; the constructor then finds no match when
            // there are several sources.
            string vods=_CurrentSource == null ? "" : _CurrentSource.IVodSource_GetDeviceID2().All.ToString("X");

            CpcEnginesOptions.CommonIni.WriteString("VOD", "SourceID", vods);
        }

        /// <summary>
        /// The source may offer different sort types depending on whether the list is finished.
        /// </summary>
        public override List<VodSortType> GetSortTypes() 
        {
            if (_CurrentSource == null) return new List<VodSortType>();
            return _CurrentSource.IVodSource_GetSortTypes(_Films.IsFinished);
        }

        /// <summary>
        /// Builds the root list with one VodSourceFolder node per source, its ID being the
        /// lower-case hex of the device ID. Any exception is logged and swallowed, so the UI then
        /// receives nothing.
        /// </summary>
        void GenSourcesFolders()
        {
            try
            {
                List<VodNode> sl = new List<VodNode>();
                foreach (IVodSource sr in _Sources)
                {
                    sl.Add(new VodNode(sr.IVodSource_GetDeviceID2().All.ToString("x"), new VodSourceFolder(sr), null));
                }
                g_Log.WriteLine("GenSourcesFolders " + sl.Count.ToString());

                if (_Owner != null) _Owner.IVodProcessorOwner_BeforeNewRequest(true);
                
                // Uses the same step value that allows IVodSourceOwner_FilesReceived to cache a
                // list.
                FilmsReceiverParams p = new FilmsReceiverParams(VodPath.Root, sl,FilmsReceiverParams.EListStep.LastItemsAppended2);
                _Films.UpdateList(p);
                if (_Owner != null) _Owner.IVodProcessorOwner_FilesReceived(p, true);
            }
            catch (Exception ex)
            {
                g_Log.WriteLine("GenSourcesFolders crash! " + ex.ToString());
            }
        }
        /// <summary>
        /// Checks happen in this order: no source gives source folders; favourites mode gives the
        /// favourites; the same finished path reuses _Films; a cache hit; the root gives genre
        /// folders; a details-based folder gives details or its children; a parent-control block
        /// goes home; otherwise the source fetches. Returns true when the request was answered or
        /// started.
        /// </summary>
        public bool Request(VodRequestParams req, bool forceUpdate = false, VodAdditionRequestParams arp=null)
        {
            // Cancels a pending delayed details request by setting 0; a stopped state (MinValue)
            // stays as it is.
            lock (_csDelay) { if (_TimeOfNextUpdateDetails > Int32.MinValue) { _TimeOfNextUpdateDetails = 0; } }//запрещаем дальнейший запуск events

            req.UpdateParent();

            // Either the caller or the request itself can force a fetch.
            forceUpdate |= req.IsPreventCaching(_CurrentSource);

            // Assigned first, so that _VodPath and every callback below refer to this request.
            _LastRequest = req;

            // np is the path this request would display, and it is compared with _Films.Path and
            // used as the cache key.
            VodPath np = VodPath.FromRequest(_CurrentSource, _LastRequest);

            if (g_Log.IsLogEnabled)
            {
                g_Log.WriteLine("");
                string src = _CurrentSource == null ? null : _CurrentSource.IVodSource_GetCaption();
                string rc = arp != null ? (arp.IsRequestUpdateSomeFilmsByIndex ? $" from {arp.RequestStartIndex} to {arp.RequestEndIndex} " : " all ") : "";
                g_Log.WriteLine($"Request {req.VodPath.FolderStringID} force {forceUpdate}; src {src} {rc} sort {req.SortType.Caption}/{req.SortType.IsInvert} fav {req.bUseFavoritesList}");
                if (req.Path2 != null) foreach (VodNode nn in req.Path2) g_Log.WriteLine("*path: " + nn.GetCaption() + " " + nn.ID);
            }

            if (_CurrentSource == null) 
            {
                _Films.TotalClear();
                _Films.Path = np;
                GenSourcesFolders();
                return true; 
            }

            if (_LastRequest.bUseFavoritesList)
            {
                if (_VodFavoritesNodes == null)
                {  
                    _Films.TotalClear(); 
                    IVodSourceOwner_FilesReceived(new FilmsReceiverParams(np, new List<VodNode>(), FilmsReceiverParams.EListStep.LastItemsAppended2));
                }
                else
                {
                    // This branch is reached only when the source and its favourites exist; the
                    // favourites list replaces the whole film list.
                    _Owner.IVodProcessorOwner_BeforeNewRequest(true);

                    List<VodNode> fl = _VodFavoritesNodes.GetNodes();
                    
                    FilmsReceiverParams p = new FilmsReceiverParams(np, fl, FilmsReceiverParams.EListStep.LastItemsAppended2);				
                    
                     _Films.TotalClear();
                    _Films.UpdateList(p);

                    // The list is sorted after UpdateList received it, which matters only if
                    // UpdateList keeps the same list object.
                    _LastRequest.SortType.SortIfNeed(fl,_CurrentSource);
                    _Owner.IVodProcessorOwner_FilesReceived(p,true);
                }
                return true;
            }

            // When the path is unchanged and its list is complete, the UI receives a batch with
            // null path and list and keeps what it shows.
            if (!forceUpdate && _Films.IsFinished && _Films.Path == np)
            {
                g_Log.WriteLine("  from _Films");
                if (_Owner != null) _Owner.IVodProcessorOwner_FilesReceived(new FilmsReceiverParams(null, null,FilmsReceiverParams.EListStep.LastItemsAppended2), true);
                return true;
            }

            _VodPath = np;

            // For an index range the existing nodes stay, so the fetched items fill in their
            // places.
            if (arp == null || (!arp.IsRequestUpdateSomeFilmsByIndex)) _Films.TotalClear(); //при запросе по индексам - не чистим весь список
            
            // Null when the path is empty, that is at the root.
            VodNode cn = _LastRequest.LastItemInPathOrNull;

            // The cache is consulted only for unforced requests whose last node allows caching.
            if (!forceUpdate && (cn == null || !cn.IsPreventCaching())) 
            {
                VodNodesList vl =VodCache._m.TryGet(np, req.SortType);
                if (vl != null)
                {
                    FilmsReceiverParams p = new FilmsReceiverParams(np, vl.GetFilms(),FilmsReceiverParams.EListStep.LastItemsAppended2);
                    _Films.UpdateList(p);
                    if (_Owner != null) 
                        _Owner.IVodProcessorOwner_FilesReceived(p, true);

                    return true;
                }
            }

            // At the root the source's root genres become folders, and an "all" genre is added
            // first if none is present; genres Drama and Comedy give All, Drama, Comedy. With no
            // genres, the code falls through to a source fetch.
            if (_LastRequest.Path2.Count == 0)
            {
                List<VodGenre> gl = _CurrentSource.IVodSource_GetGenres(VodGenre.ELevel.Root);
                if (gl != null && gl.Count != 0)
                {
                    g_Log.WriteLine("  genre list " + gl.Count.ToString());

                    List<VodNode> sl = new List<VodNode>();
                    bool IsFirstAllItem = false;
                    foreach (VodGenre g in gl)
                    {
                        if (g.IsAll) IsFirstAllItem = true;
                        sl.Add(VodGenreFolder2.CreateNode(g));
                    }
                    if (!IsFirstAllItem)
                    {
                        VodGenre g = VodGenre.All2(VodGenre.ELevel.Root);
                        sl.Insert(0, VodGenreFolder2.CreateNode(g));
                    }

                    FilmsReceiverParams p = new FilmsReceiverParams(np, sl, FilmsReceiverParams.EListStep.LastItemsAppended2);
                    _Films.UpdateList(p);
                    if (_Owner != null) _Owner.IVodProcessorOwner_FilesReceived(p, true);

                    return true;
                }
            }
            else
            {
                // Serial folders need serial info and other folders need a description. If that is
                // ready, the children are shown; otherwise details are requested at once with zero
                // delay.
                if (cn.IsUseDetailRequestForUpdate()) //для кнопки обновить в меню куда пришли
                {
                    bool bs = cn.Item is VodSerialFolder;
                    if (bs ? cn.IsReadySerialsInfo() : cn.IsReadyDescription())
                    {
                        // Steps into the single child, adds it to the path and shows that child's
                        // children.
                        if (IsSkipChildsOfThisNode(cn))
                        {
                            cn = cn.Childs[0];
                            req.Path2.Add(cn);
                        }
                        // Goes through the source-owner handler, so the same path check, caching
                        // and UI notification apply.
                        IVodSourceOwner_FilesReceived(new FilmsReceiverParams(req.VodPath,cn.Childs, FilmsReceiverParams.EListStep.LastItemsAppended2));
                        return true;
                    }
                    else
                    {
                        if (_Owner != null) _Owner.IVodProcessorOwner_BeforeNewRequest(true);
                        req.VodPath = np;    
                        
                        return RequestDetails(cn, (bs ? ERequestDetailsTag.ForSerialsInfo : ERequestDetailsTag.ForDescription), System.TimeSpan.Zero);
                    }
                }
                else if (cn.Childs != null && cn.Childs.Count > 0)  // уже нашли в кеше файлы для этого пути
                {
                    IVodSourceOwner_FilesReceived(new FilmsReceiverParams(req.VodPath,  cn.Childs,FilmsReceiverParams.EListStep.LastItemsAppended2));
                    return true;
                }
            }

            // With parent control on, an adult genre anywhere in the path sends the user home;
            // GoHome clears the path and runs Request again.
            if (RemoveAdultFolderFromPathIfNeed(req))
            {
                GoHome();
                return true;
            }

            // The flag is true for a full list and false for an index-range update, where the UI
            // keeps its items.
            if (_Owner != null) 
                _Owner.IVodProcessorOwner_BeforeNewRequest(arp == null || !arp.IsRequestUpdateSomeFilmsByIndex);

            req.VodPath = np;

            // Default parameters stand for the whole list.
            if (arp==null) arp=new VodAdditionRequestParams();

            return _CurrentSource.IVodSource_RequestFilms(req,  arp);
        }

        /// <summary>
        /// Returns true at the first genre folder in the path whose genre is marked adult by flag
        /// or caption; it returns false whenever parent control has not been requested.
        /// </summary>
        private bool RemoveAdultFolderFromPathIfNeed(VodRequestParams req)
        {
            if (ChList.ChListOptions.g_ParentControl.IsParentControlRequested())
            {
                for (int i = 0; i < req.Path2.Count; i++)
                {
                    VodGenreFolder2 gg = req.Path2[i].Item as VodGenreFolder2;
                    if (gg!=null && gg.Genre.IsAdultFlagOrCaption) return true;

                    VodGenreFolder2 _gg = req.Path2[i].Item as VodGenreFolder2;
                    if (_gg != null && _gg.Genre.IsAdultFlagOrCaption) return true;

                }
            }
            return false;
        }

        /// <summary>
        /// The forced request bypasses both the in-memory list and the cache.
        /// </summary>
        public override void RefreshRequest()
        {
            g_Log.WriteLine("Refresh");
            Request(_LastRequest, true);
        }
        /// <summary>
        /// More data may be requested only when the list is complete and the source has nothing
        /// running.
        /// </summary>
        public override bool IsAllowRequestAdditionData()  
        {
            return _Films.IsFinished && _CurrentSource != null && !_CurrentSource.IVodSource_IsAnyProcesses();
        }
       /// <summary>
       /// Lock object for the deadline and the delayed node and tag.
       /// </summary>
       object _csDelay = 1;
        /// <summary>
        /// Starts at Int32.MinValue. Only a zero-delay RequestDetails, the end of Stop, or an armed
        /// delayed call makes it anything else, and Request never changes MinValue.
        /// </summary>
        private long _TimeOfNextUpdateDetails = Int32.MinValue; 
        /// <summary>
        /// Created together with the thread. Set wakes the thread when the deadline is replaced or
        /// when Stop runs.
        /// </summary>
        private AutoResetEvent _TimeOfNextEvent;
        IVodSource _StartParamSource;
        /// <summary>
        /// The node and tag fired when the deadline passes; each delayed call overwrites them.
        /// </summary>
        VodNode _DelayedVodNode;
        ERequestDetailsTag _DelayedDetailsTag;

        /// <summary>
        /// 32-bit tick count at arming; it is used only to log the elapsed time.
        /// </summary>
        long _DebugTimeOfStartUpdateDetails;

        /// <summary>
        /// A zero delay cancels any pending request and runs this one now. A non-zero delay arms
        /// the deadline, unless stopped, and makes sure the thread exists. Returns false only when
        /// there is no source or the immediate request fails.
        /// </summary>
        public override bool RequestDetails(VodNode vn, ERequestDetailsTag tag, TimeSpan delay)
        {
            if (_CurrentSource == null) { g_Log.WriteLine("RequestDetails skipped"); return false; }
            if (delay == TimeSpan.Zero)
            {
                lock (_csDelay) { _TimeOfNextUpdateDetails = 0; }//запрещаем дальнейший запуск events

                return DoRequestDetails(vn, tag);
            }

            lock (_csDelay) 
            {
                if (_TimeOfNextUpdateDetails > Int32.MinValue) 
                {
                    _DelayedVodNode = vn; _DelayedDetailsTag = tag;
                    // Deadline in milliseconds of a monotonic clock. For example, a clock of 1000 with a 300
                    // ms delay gives 1300. A later call before 1300 replaces both the node and the
                    // deadline.
                    _TimeOfNextUpdateDetails = System.Environment.TickCount64 + (long)delay.TotalMilliseconds;
                    _DebugTimeOfStartUpdateDetails = System.Environment.TickCount;
                    if (_TimeOfNextEvent != null) _TimeOfNextEvent.Set();
                }
            }

            if (_RequestDetailsDelayThread == null)
            {
                // Created signalled, so the thread's first WaitOne returns at once and the
                // deadline is read.
                _TimeOfNextEvent = new AutoResetEvent(true);
                _RequestDetailsDelayThread = new Thread(ThreadProc);
                _RequestDetailsDelayThread.Start();
            }
            return true;
        }

        /// <summary>
        /// Runs on its own thread. _TimeOfNextUpdateDetails holds the state: Int32.MinValue means
        /// stopped and the loop exits, 0 or less means nothing is pending, and a positive value is
        /// the clock deadline of the delayed details request.
        /// </summary>
        void ThreadProc()
        {
            while (_TimeOfNextUpdateDetails > Int32.MinValue)
            {
                if (_TimeOfNextUpdateDetails <= 0) 
                {
                    // Idles in waits of up to one second, or until Set signals a new deadline or
                    // Stop.
                    _TimeOfNextEvent.WaitOne(1000);
                    continue;
                }

                long td;
                int loops = 0;
                do
                {
                    lock (_csDelay)
                    {
                        // Remaining milliseconds. Because the value is recomputed after every
                        // wake, a call that moves the deadline keeps the thread waiting longer.
                        td = _TimeOfNextUpdateDetails <= 0 ? 0 : _TimeOfNextUpdateDetails - System.Environment.TickCount64;
                    }
                    if (td > 0)
                    {
                        loops++;
                        _TimeOfNextEvent.WaitOne((int)td);

                        // A Stop during the wait ends the thread without firing the request.
                        if (_TimeOfNextUpdateDetails == Int32.MinValue) return;

                        lock (_csDelay)
                        {
                            td = _TimeOfNextUpdateDetails <= 0 ? 0 : _TimeOfNextUpdateDetails - System.Environment.TickCount64;
                        }
                    }
                }
                while (td > 0);

                // A value of 0 or less here means Request or a zero-delay call cancelled the
                // request while the thread waited.
                if (_TimeOfNextUpdateDetails > 0) 
                {
                    if (g_Log.IsLogEnabled) g_Log.WriteLine($"Process of VOD details after {System.Environment.TickCount - _DebugTimeOfStartUpdateDetails}ms after {loops} loops");

                    lock (_csDelay)
                    {
                        // Cleared before the call, so a delayed call made meanwhile arms a fresh
                        // deadline instead of being consumed.
                        if (_TimeOfNextUpdateDetails > Int32.MinValue) _TimeOfNextUpdateDetails = 0;
                    }
                    DoRequestDetails(_DelayedVodNode, _DelayedDetailsTag,td<0?0:(int)td);
                }
            }
        }

        /// <summary>
        /// Runs on the caller's thread or on the delay thread. ForOpen also stops the current
        /// download. When the source declines, the node is marked as having its description and a
        /// NoError result goes through the normal details callback, but the method still returns
        /// false.
        /// </summary>
        bool DoRequestDetails(VodNode vn, ERequestDetailsTag tag, int afterdelayMS=-1)
        {
            if (g_Log.IsLogEnabled) g_Log.WriteLine($"VOD request Details {vn.GetCaption()} afterdelay={afterdelayMS}ms");

            if (_Owner != null) _Owner.IVodProcessorOwner_BeforeNewRequest(false);

            if (tag == ERequestDetailsTag.ForOpen) _CurrentSource.IVodSource_StopCurrentDownloadProcess();
            if (!_CurrentSource.IVodSource_RequestDetails(vn, tag))
            {
                vn.Item.PresentFlags |= VodBaseItem.EPresentFlags.Description;
                IVodSourceOwner_FileDetailsReceived(vn, new ApiCommandErrorArgs(ApiCommandErrorArgs.EType.NoError), tag);
                return false;
            }
            return true;
        }

        public override IVodFavorites GetVodFavoritesList() { return _VodFavoritesNodes; }

        /// <summary>
        /// Works on a clone; Request then takes it over as _LastRequest.
        /// </summary>
        public override void SelectFavoritesList(bool fav)
        {
            if (fav == _LastRequest.bUseFavoritesList) return;

            VodRequestParams r = _LastRequest.Clone();

            r.bUseFavoritesList = fav;
            Request(r);
                     
            return;
        }

        public override bool IsFavoritesListSelected() { return _LastRequest.bUseFavoritesList; }
        public override bool IsRoot() 
        {
            return _LastRequest.VodPath.IsRoot;
        }

        /// <summary>
        /// Keeps None. Any other sort type the source no longer offers is replaced with the
        /// source's default sort type.
        /// </summary>
        void CheckSortType()
        {
            if (_CurrentSource == null) return;
            if (_LastRequest.SortType.Type == VodSortType.Types.None) return;

            bool ok = false;
            List<VodSortType> vl = _CurrentSource.IVodSource_GetSortTypes(_Films.IsFinished);
            if (vl != null)
            {
                foreach (VodSortType vs in vl)
                {
                    if (vs.Type == _LastRequest.SortType.Type)
                    {
                        ok = true;
                        break;
                    }
                }
            }
            if (!ok)
            {
                _LastRequest.SortType = new VodSortType( _CurrentSource.IVodSource_GetDefaultSortType());
                g_Log.WriteLine("Force set sort " + _LastRequest.SortType.Caption);
            }
        }
        /// <summary>
        /// Filters the list already in memory without asking the source. An empty string clears the
        /// name filter and returns every item.
        /// </summary>
        public override List<VodNode> SearchInReceivedListOrTakeAll(string s)
        {
            _LastRequest.FilterParams = new VodFilterParams { Name = s };

            if (String.IsNullOrEmpty(s)) return GetAllItemFromLastRequest();

            _LastRequest.Save();

            CheckSortType();
            return _Films.Request(_LastRequest, _CurrentSource);
        }
        /// <summary>
        /// Unlike SearchInReceivedListOrTakeAll, this forces a fetch from the source with the new
        /// filter.
        /// </summary>
        public override bool SearchRequest(VodFilterParams vfp)
        {
            _LastRequest.FilterParams = vfp;
            _LastRequest.Save();
            return Request(_LastRequest,true);
        }
        /// <summary>
        /// Back items go back, source folders switch the source, and other folders extend the path.
        /// Any other item returns false.
        /// </summary>
        public bool DoItem(VodNode vn)
        {
            if (vn.Item is VodBack) return DoBack();
            else if (vn.Item is VodSourceFolder)
            {
                VodSourceFolder vsr = vn.Item as VodSourceFolder;

                SwitchCurrentSource(vsr.Source);
                return true;
            }
            else if (vn.Item is VodFolderBase) // при нажатии на папку жанр нужно перейти по папкам веб-страниц и сбросить текущий фильтр по имени
            {
                return AddPathItemToRequestParams(vn);
            }

            return false;
        }

        /// <summary>
        /// Only nodes in state None are marked and counted. The range runs from the lowest to the
        /// highest index, so indexes 7, 3 and 5 request 3 to 7, including loaded nodes in between.
        /// Returns false when nothing is pending.
        /// </summary>
        public bool RequestReceiveFilmsByIndexes(List<VodNode> nodes)
        {
            List<int> indexes = new List<int>();
            foreach (VodNode vn in nodes)
            {
                if (vn.NodeState == VodNode.ENodeState.None) 
                {
                    vn.NodeState = VodNode.ENodeState.WaitingUpdate;
                    indexes.Add(vn.Index);
                }
            }

            if (indexes.Count < 1) return false;

            indexes.Sort();
            VodAdditionRequestParams arp = new VodAdditionRequestParams();
            arp.RequestStartIndex = indexes[0];
            arp.RequestEndIndex = indexes[indexes.Count-1];

            return Request(_LastRequest,true,arp);
        }

        /// <summary>
        /// The source may widen istart..iend around index and is given nodes.Count. Every node in
        /// the range still in state None is marked as waiting.
        /// </summary>
        public bool RequestReceiveFilmsByIndex(List<ChList.Node> nodes, int index)
        {  
            if (_CurrentSource == null)  return false;
            if (index < 0) return false;

            int istart = index; int iend = index;
            _CurrentSource.IVodSource_ForecastFilmsRequestBounds(index, ref istart, ref iend,nodes.Count);
            for (int i = istart; i <= iend; i++)
            {
                if (nodes[i].VodNode.NodeState == VodNode.ENodeState.None) 
                {
                    nodes[i].VodNode.NodeState = VodNode.ENodeState.WaitingUpdate; 
                }
            }

            VodAdditionRequestParams arp = new VodAdditionRequestParams();
            arp.RequestStartIndex = istart;
            arp.RequestEndIndex = iend;

            return Request(_LastRequest, true, arp);
        }

        /// <summary>
        /// True only for a ready node with exactly one child that is itself ready and has children.
        /// Request steps through such a node and DoBack steps back over it.
        /// </summary>
        public bool IsSkipChildsOfThisNode(VodNode vn) //если данные ещё не получены то это DirectSourceMode=false;
        {
            if (!vn.IsDataReady2()) return false;
            
            if (vn.Childs != null && vn.Childs.Count == 1) // VC-661
            {
                VodNode cn = vn.Childs[0]; 
                return cn.IsDataReady2() && cn.Childs != null && cn.Childs.Count > 0; 
            }
            return false;
        }
        /// <summary>
        /// With an empty path it returns to the source list only if a source is current, there are
        /// several sources and the UI was not opened for a given one; otherwise it returns false. A
        /// path A, B, C where B is skippable loses C and then B, so Request does not step into C
        /// again.
        /// </summary>
        public bool DoBack() 
        {
            g_Log.WriteLine("DoBack");
            
            if (_CurrentSource != null)
                _CurrentSource.IVodSource_StopCurrentDownloadProcess();
            
            if (_LastRequest.Path2.Count == 0)
            {
                if (_CurrentSource != null && _Sources.Count > 1 && _StartParamSource==null) SwitchCurrentSource(null);
                else return false;
            }
            else
            {
                _LastRequest.Path2.RemoveAt(_LastRequest.Path2.Count - 1);

                if (_LastRequest.Path2.Count > 0 && IsSkipChildsOfThisNode(_LastRequest.LastItemInPathOrNull))
                {
                    _LastRequest.Path2.RemoveAt(_LastRequest.Path2.Count - 1);
                }
            }

            Request(_LastRequest); // go like a home

            return true;
        }

        /// <summary>
        /// Re-adding the current last node just repeats the request. An "all" genre cuts the path
        /// from the last non-genre node that IsSame reports equal to the new item, scanning from
        /// the end. Then the item is appended.
        /// </summary>
        public bool AddPathItemToRequestParams(VodNode pathItem)
        {
            g_Log.WriteLine("AddPathItemToRequestParams "+pathItem.ID + " " + pathItem.GetCaption());

            Debug.Assert(pathItem.Item is VodFolderBase);

            if (pathItem != _LastRequest.LastItemInPathOrNull)
            {
                if (pathItem.Item is VodChListFolder) ChListVodSource.UpdatePathBeforeAddFolder(_LastRequest,pathItem.Item as VodChListFolder); 

                if (pathItem.Item is VodGenreFolder2 && (pathItem.Item as VodGenreFolder2).Genre.IsAll) //если новый жанр = все - то удалить предков кроме жанров и альбомов контактного номера
                {
                    int iFirstGenreFolder = -1;
                    for (int i = _LastRequest.Path2.Count - 1; i >= 0; i--)
                    {
                        if (!(_LastRequest.Path2[i].Item is VodGenreFolder2) &&
                                _LastRequest.Path2[i].IsSame(pathItem)) { iFirstGenreFolder = i; break; }
                    }
                    if (iFirstGenreFolder >= 0) _LastRequest.Path2.RemoveRange(iFirstGenreFolder, _LastRequest.Path2.Count - iFirstGenreFolder);
                }

                _LastRequest.Path2.Add(pathItem);
            }

            Request(_LastRequest); // go relative
            return true;
        }

        /// <summary>
        /// Not forced, so a cached list stored under this sort type can answer.
        /// </summary>
        public override void SelectSortBy(VodSortType st) 
        {
            g_Log.WriteLine("SelectSortBy " + st.Type.ToString());
            _LastRequest.SortType = st;
            Request(_LastRequest); 
        }

        // переход по горизонтали по жанрам
        public override void DoSelectGenre(VodGenre g) 
        {
            g_Log.WriteLine("DoSelectGenre "+g.ID);

            //начиная с конца убираем всю предыдущую ветку

            for (int i = _LastRequest.Path2.Count - 1; i >= 0; i--)
            {
                if (_LastRequest.Path2[i].Item is VodGenreFolder2)
                {
                    _LastRequest.Path2.RemoveRange(i,_LastRequest.Path2.Count-i);
                    break;
                }
            }
            _LastRequest.Path2.Add(VodGenreFolder2.CreateNode(g));
            
            Request(_LastRequest);
        }
        /// <summary>
        /// Source and sort type are kept; only the path and the filter are reset.
        /// </summary>
        public override void GoHome() 
        {
            g_Log.WriteLine("GoHome");
            _LastRequest.Path2.Clear();
            _LastRequest.FilterParams = new VodFilterParams();
            
            Request(_LastRequest); 
        }
        
        /// <summary>
        /// When the request returns a node, its children replace _Films locally; neither the UI nor
        /// the source is notified.
        /// </summary>
        public override void ApplyCurrentPath(VodNode node)
        {
            VodNode st=_LastRequest.ApplyCurrentPath(node);

            _LastRequest.VodPath = VodPath.FromRequest(_CurrentSource, _LastRequest);

            if (st!=null)
            {
                _Films.TotalClear();
                _Films.UpdateList(new FilmsReceiverParams(_LastRequest.VodPath,st.Childs, FilmsReceiverParams.EListStep.LastItemsAppended2));
            }
        }
        #region IVodSourceOwner

        /// <summary>
        /// The UI is informed either way, but only success continues with Request.
        /// </summary>
        public void IVodSourceOwner_InitDataReceived(string err)
        {
            g_Log.WriteLine("InitDataReceived " + (err==null?"nul":err));

            if (_Owner != null) _Owner.IVodProcessorOwner_AfterStarted(err);

            if (String.IsNullOrEmpty(err))
            {
                Request(_LastRequest);
            }
        }

        /// <summary>
        /// The source replaces the whole path and the filter is cleared.
        /// </summary>
        public void IVodSourceOwner_Request(List<VodNode> path)
        {
            _LastRequest.Path2.Clear();
            _LastRequest.Path2.AddRange(path);
            _LastRequest.FilterParams = new VodFilterParams();

            Request(_LastRequest);
        }

        /// <summary>
        /// Batches for any path other than _VodPath are logged and dropped. isfirst is read before
        /// UpdateList. A completed list is cached unless caching is prevented, and index updates
        /// refresh the cached entry.
        /// </summary>
        public void IVodSourceOwner_FilesReceived(FilmsReceiverParams p)
        {

            if (p != null && p.VodPath.IsSame(_VodPath))
            {
                bool isfirst = _Films.IsEmpty;
                if (g_Log.IsLogEnabled)
                {
                    if (p.SubList != null) g_Log.WriteLine(String.Format("FilesReceived count={0} first={1} last={2}  step={3} err={4}", p.SubList.Count,
                    p.SubList.Count > 0 ? p.SubList[0].Index : -1000, p.SubList.Count > 1 ? p.SubList[p.SubList.Count - 1].Index : -1000,
                    p.Step, (p.Error != null ? p.Error : "null")));
                    else g_Log.WriteLine(String.Format("FilesReceived NULL err={0}", (p.Error != null ? p.Error : "null")));
                }
               
                _Films.UpdateList(p);

                if (p.Step == FilmsReceiverParams.EListStep.LastItemsAppended2 && !_LastRequest.IsPreventCaching(_CurrentSource))
                    VodCache._m.Add(_Films,_LastRequest.SortType);

                if (p.Step == FilmsReceiverParams.EListStep.UpdateFilmsByIndex)
                    VodCache._m.AfterUpdateByIndexes(_Films);

                if (_Owner != null) _Owner.IVodProcessorOwner_FilesReceived(p, isfirst);
            }
            else g_Log.WriteLine("FilesReceived Skiped!!!! " + (p == null ? "null" : p.VodPath.FolderStringID));
        }
        /// <summary>
        /// A null path means the progress applies whatever path is current.
        /// </summary>
        public void IVodSourceOwner_Progress(VodPath path, String progress)
        {
            if (path == null || path.IsSame(_VodPath))
            {
                if (_Owner != null) _Owner.IVodProcessorOwner_Progress(progress);
            }
        }
        /// <summary>
        /// CANCELED results are not passed to the UI, but the FileDetailsReceived delegate still
        /// receives every result.
        /// </summary>
        public void IVodSourceOwner_FileDetailsReceived(VodNode vn, ApiCommandErrorArgs args, ERequestDetailsTag tag)
        {

            if (g_Log.IsLogEnabled)
            {
                string nn = vn != null ? vn.GetCaption() : "null";
                g_Log.WriteLine($"FileDetailsReceived {nn} err={args.Type} " + (args.Type == ApiCommandErrorArgs.EType.TEXT ? args.ErrorText : ""));
            }

            if (args.Type != ApiCommandErrorArgs.EType.CANCELED)
                if (_Owner != null) _Owner.IVodProcessorOwner_FileDetailsReceived(vn, args, tag);

            if (FileDetailsReceived != null) FileDetailsReceived(vn, args, tag);
        }
        #endregion

        /// <summary>
        /// Prefers second-level genres, then root genres, then the genres found in the current
        /// list.
        /// </summary>
        public override List<VodGenre> GetLastGenres() 
        {
            if (_CurrentSource == null) return new List<VodGenre>();

            List<VodGenre> gg = _CurrentSource.IVodSource_GetGenres(VodGenre.ELevel.Second);
            if (gg == null || gg.Count == 0) gg = _CurrentSource.IVodSource_GetGenres(VodGenre.ELevel.Root);
            if (gg == null || gg.Count == 0) return _Films.GetGenresInList();
            return gg;
        }

        /// <summary>
        /// True while logos download, while the list is incomplete or while the source is busy.
        /// </summary>
        public override bool IsProcessIndicator()
        {
            if (LogosDownloader._m.IsProcessIndicator) return true;

            if (!_Films.IsFinished) return true;
            if (_CurrentSource == null) return false;
            
            return _CurrentSource.IVodSource_IsAnyProcesses();
        }

        /// <summary>
        /// Uses the caption of the last path node that has one. If that node is not the last one
        /// and has several children, it appends the 1-based position of the next node, so "Season"
        /// with three children followed by the second gives "Season #2". Without a caption it uses
        /// the source caption, or g.GetString("VOD") when there is no source.
        /// </summary>
        public override string GetCurrentFolderCaption()
        {
            int istart = _LastRequest.Path2.Count - 1;
            
            for (int i = istart; i >= 0; i--)
            {
                string s = _LastRequest.Path2[i].GetCaption(); 
                if (!String.IsNullOrEmpty(s))
                {
                    if (i<istart && _LastRequest.Path2[i].Childs.Count > 1)
                    {
                        s += " #" + (_LastRequest.Path2[i].Childs.IndexOf(_LastRequest.Path2[i + 1]) + 1);
                    }
                    return s;
                }
            }

            return _CurrentSource == null ? g.GetString("VOD") : _CurrentSource.IVodSource_GetCaption();
        }

        public string GetDefaultExtForDownload()
        {
            if (_CurrentSource != null) return _CurrentSource.IVodSource_GetDefaultExtForDownload();
            return "";
        }


        /// <summary>
        /// Checks the sort type before returning the full list, so an outdated sort is not applied.
        /// </summary>
        public List<VodNode> GetAllItemFromLastRequest() 
        {
            CheckSortType();
            return _Films.RequestAll(_LastRequest, _CurrentSource); 
        }

        public override VodSortType GetCurrentSortType() { return _LastRequest.SortType; }

        public override VodGenre GetLastGenreInPath() 
        {
            return _LastRequest.LastGenreInPath; 
        }

        public override EVodSourceFlags GetSourceFlags()
        {
            if (_CurrentSource == null) return EVodSourceFlags.None;
            return _CurrentSource.IVodSource_VodSourceFlags();
        }

        /// <summary>
        /// Reads the name filter of the current request.
        /// </summary>
        public override string GetCurrentSearchLine()
        {
            
            return _LastRequest.FilterParams.Name;

            
        }

        /// <summary>
        /// Delegates to _Films, so only items in the current list are reachable.
        /// </summary>
        public VodNode RequestNextOrPrevItem(VodNode vodNode, bool next) { return _Films.RequestNextOrPrevItem(vodNode, next); }
    }
}
