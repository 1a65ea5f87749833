/*
 * Keeps the video windows on two pages, a picture-in-picture page and a background-record page, in
 * step with the shared list of graph descriptions. InitEvents subscribes
 * UpdateTabControlWindowList to changes in that list and to channel or file changes, and
 * DoneEvents must undo both. Each update compares the list with m_PlaybackGraphs: new graphs are
 * routed to one page by type, known ones get their channel refreshed, and graphs that have
 * disappeared are closed and removed from both pages. Subclasses supply page creation and
 * RemoveEmptyBlackPanel, which runs before each new graph is placed.
 */
using System.Collections.Generic;

namespace UIC.MultiChannel
{
    public abstract class MultiChannelManagerBase
    {
        protected MultiVideoWindowPageOwner _VideoPipPage = null;
        public MultiVideoWindowPageOwner VideoPipPage { get { return _VideoPipPage; } }
        protected MultiVideoWindowPageOwner _BackgroundPage = null;

        /// <summary>
        /// Set by every constructor, so it refers to the most recently created manager.
        /// </summary>
        public static MultiChannelManagerBase _mBase = null;

        public abstract IMultiVideoWindowPage IMultiChannelCreator_CreateBackgroundRecordPage(MultiChannelManagerBase m, MultiVideoWindowPageOwner multiVideoWindowPageOwner);
        public abstract IMultiVideoWindowPage IMultiChannelCreator_CreatePipPanelsPage(MultiChannelManagerBase m, MultiVideoWindowPageOwner multiVideoWindowPageOwner);
        public abstract void RemoveEmptyBlackPanel();

        /// <summary>
        /// Nesting depth of EnableServicePageMode calls; each Disable undoes one Enable.
        /// </summary>
        private int m_ServiceCounter = 0;

        public void EnableServicePageMode()
        {
            m_ServiceCounter++;
        }
        public void DisableServicePageMode()
        {
            // A Disable without a matching Enable does nothing, so the counter never goes
            // negative.
            if (m_ServiceCounter > 0)
            {
                m_ServiceCounter--;
                // Only the call that ends the outermost service mode re-runs the update, using the
                // storage's current graph ID.
                if (m_ServiceCounter == 0)
                {
                    UpdateTabControlWindowList(TALSALIA.Engines.MultiChannel.GraphDescriptionListStorage._m.CurrentGraphID);
                }
            }
        }

        public delegate void OnUpdateCurrentGraphHandler(BaseEngine.GraphDescription graphDescr);
        public event OnUpdateCurrentGraphHandler OnUpdateCurrentGraph0;
        public event OnUpdateCurrentGraphHandler OnUpdateCurrentGraph1;

        /// <summary>
        /// Graph IDs that already have a window on a page; UpdateTabControlWindowList diffs this
        /// against storage to find added and removed graphs.
        /// </summary>
        protected List<BaseEngine.GraphID> m_PlaybackGraphs = new List<BaseEngine.GraphID>();

        public MultiChannelManagerBase()
        {
            _mBase = this;
            // The second argument is false for the picture-in-picture owner and true for the
            // background owner.
            _VideoPipPage = new MultiVideoWindowPageOwner(this, false);
            _BackgroundPage = new MultiVideoWindowPageOwner(this, true);
        }

        public virtual void InitEvents()
        {
            TALSALIA.Engines.Main.OnAfterChannelOrFileChange += OnAfterChannelOrFileChange;
            TALSALIA.Engines.MultiChannel.GraphDescriptionListStorage._m.Changed += UpdateTabControlWindowList;
        }
        
        public virtual void DoneEvents()
        {
            TALSALIA.Engines.MultiChannel.GraphDescriptionListStorage._m.Changed -= UpdateTabControlWindowList;
            TALSALIA.Engines.Main.OnAfterChannelOrFileChange -= OnAfterChannelOrFileChange;
        }

        /// <summary>
        /// Either page may not be created yet, and a null page contributes no windows.
        /// </summary>
        private List<IBaseMultiChannelVideoWindow> GetAllVideoWindows()
        {
            List<IBaseMultiChannelVideoWindow> allWindows = new List<IBaseMultiChannelVideoWindow>();
            if (_VideoPipPage.MultiVideoWindowPage != null)
            {
                allWindows.AddRange(_VideoPipPage.MultiVideoWindowPage.GetVideoWindows());
            }
            if (_BackgroundPage.MultiVideoWindowPage != null)
            {
                allWindows.AddRange(_BackgroundPage.MultiVideoWindowPage.GetVideoWindows());
            }
            return allWindows;
        }

        /// <summary>
        /// The windows are collected once here, before any graph is added, so windows created in
        /// this same pass are not refreshed by the channel loop below.
        /// </summary>
        protected virtual void UpdateTabControlWindowList(BaseEngine.GraphID current)
        {
            List<BaseEngine.GraphDescription> newOrExistedGraphs = TALSALIA.Engines.MultiChannel.GraphDescriptionListStorage._m.GetGraphDescriptions();
            List<IBaseMultiChannelVideoWindow> allWindows = GetAllVideoWindows();

            // Starts as a copy of every tracked ID; each ID still in storage is struck off, so
            // whatever remains at the end is stale and gets cleared.
            List<BaseEngine.GraphID> listOfGraphForCheckRemove = new List<BaseEngine.GraphID>();

            foreach (BaseEngine.GraphID p in m_PlaybackGraphs)
            {
                listOfGraphForCheckRemove.Add(p);
            }

            TALSALIA.UILog.Log("VP: Update #" + current.UnsafeID.ToString() + " count=" + newOrExistedGraphs.Count.ToString());

            foreach (BaseEngine.GraphDescription p in newOrExistedGraphs)
            {
                listOfGraphForCheckRemove.Remove(p.m_GraphID);

                int index = -1;
                for (int i = 0; i < m_PlaybackGraphs.Count && index == -1; i++)
                {
                    if (m_PlaybackGraphs[i].Equals(p.m_GraphID))
                    {
                        index = i;
                        break;
                    }
                }
                // Not tracked yet: both background types go to the background page and every other
                // type goes to the picture-in-picture page, and the ID is then recorded so later
                // updates take the refresh branch.
                if (index == -1)
                {
                    RemoveEmptyBlackPanel();
                    if ((p.m_Type == BaseEngine.GraphDescription.EType.BackgroundRecord) || (p.m_Type == BaseEngine.GraphDescription.EType.Background2))
                    {
                        _BackgroundPage.AddGraph(p);
                    }
                    else
                    {
                        _VideoPipPage.AddGraph(p);
                    }

                    m_PlaybackGraphs.Add(p.m_GraphID);
                    

                }
                else
                {
                    foreach (IBaseMultiChannelVideoWindow wnd in allWindows)
                    {
                        if (wnd.IBaseMultiChannelVideoWindow_GetGraphID().Equals(p.m_GraphID))
                        {
                            BaseTypes.Channel ch = TALSALIA.Engines.CurrentChannelStore.UI_GetCurrent_Channel(p.m_GraphID);
                            // The second argument is true unless the graph is a media player.
                            wnd.IBaseMultiChannelVideoWindow_OnSetChannel(ch, !p.m_GraphID.IsMediaPlayer);
                        }
                    }
                }

                // Both current-graph events fire only for the description whose ID matches the
                // argument, and only if that ID is in storage.
                if (p.m_GraphID.Equals(current))
                {
                    if (OnUpdateCurrentGraph0 != null)
                    {
                        OnUpdateCurrentGraph0.Invoke(p);
                    }
                    if (OnUpdateCurrentGraph1 != null)
                    {
                        OnUpdateCurrentGraph1.Invoke(p);
                    }
                }
            }

            // Selection happens before stale graphs are cleared, and it runs even when the current
            // graph is not in storage.
            UpdateCurrentGraphInPages(current);

            ClearListOfGraphs2(listOfGraphForCheckRemove);
        }
        /// <summary>
        /// For each ID: it is untracked, each existing page removes it if needed, the engines are
        /// told it closed, and both page owners drop it.
        /// </summary>
        private void ClearListOfGraphs2(List<BaseEngine.GraphID> listForRemove)
        {
            foreach (BaseEngine.GraphID p in listForRemove)
            {
                m_PlaybackGraphs.Remove(p);
                if (_VideoPipPage.MultiVideoWindowPage != null)
                {
                    _VideoPipPage.MultiVideoWindowPage.IMultiVideoWindowPage_RemoveGraphIfNeed(p);
                }
                if (_BackgroundPage.MultiVideoWindowPage != null)
                {
                    _BackgroundPage.MultiVideoWindowPage.IMultiVideoWindowPage_RemoveGraphIfNeed(p);
                }
                TALSALIA.Engines.Main.Engines.OnCloseGraph(p);
                _BackgroundPage.RemoveGraph(p);
                _VideoPipPage.RemoveGraph(p);
            }
        }

        /// <summary>
        /// Clears every graph storage holds, then empties storage and the tracked list.
        /// </summary>
        public void UIClearAllGraphs()
        {
            List<BaseEngine.GraphID> listForRemove = new List<BaseEngine.GraphID>();
            foreach (BaseEngine.GraphDescription gd in TALSALIA.Engines.MultiChannel.GraphDescriptionListStorage._m.GetGraphDescriptions())
            {
                listForRemove.Add(gd.m_GraphID);
            }
            ClearListOfGraphs2(listForRemove);
            TALSALIA.Engines.MultiChannel.GraphDescriptionListStorage._m.ClearAllGraphs();
            m_PlaybackGraphs.Clear();
        }
        public void DoCloseAllGraphs()
        {
            // Closes the engine graphs first, and then removes their windows and descriptions.
            BaseEngine.Graph.CloseAllGraphs();
            UIClearAllGraphs();
        }

        public virtual void OnAfterChannelOrFileChange(BaseEngine.GraphID graph, BaseTypes.Channel ch, string fname, bool is_file, bool isCurrentChannel, bool usedEngine)
        {
            // Ignored while the application is closing.
            if (TALSALIA.Engines.Main.IsClosing)
            {
                return;
            }
            foreach (IBaseMultiChannelVideoWindow wnd in GetAllVideoWindows())
            {
                if (wnd.IBaseMultiChannelVideoWindow_GetGraphID().Equals(graph))
                {
                    wnd.IBaseMultiChannelVideoWindow_OnSetChannel(ch, usedEngine);
                }
            }
        }

        protected void UpdateCurrentGraphInPages(BaseEngine.GraphID graph)
        {
            // The picture-in-picture page is tried first; the background page is asked only when
            // that page does not exist or does not select the graph.
            if ((_VideoPipPage.MultiVideoWindowPage != null) && _VideoPipPage.MultiVideoWindowPage.IMultiVideoWindowPage_SelectGraphOnPage(graph))
            {
                return;
            }
            if (_BackgroundPage.MultiVideoWindowPage != null)
            {
                _BackgroundPage.MultiVideoWindowPage.IMultiVideoWindowPage_SelectGraphOnPage(graph);
                return;
            }
        }

        /// <summary>
        /// Counts the graphs that are not background playback and whose engine graph exists and
        /// reports a video window.
        /// </summary>
        protected int CalcCountOfVideoWindows()
        {
            int count = 0;
            foreach (BaseEngine.GraphDescription gd in TALSALIA.Engines.MultiChannel.GraphDescriptionListStorage._m.GetGraphDescriptions())
            {
                if (gd.IsNotBackgroundPlayback)
                {
                    BaseEngine.Graph graph = TALSALIA.Engines.Main.GetGraph(gd.m_GraphID);
                    if ((graph != null) && graph.IsVideoWindowPressent())
                    {
                        count++;
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Radio channels are refused. It also returns false once a DsChannel graph already shows
        /// the same channel or a fourth DsChannel graph is met; for example, three DsChannel graphs
        /// of other channels allow it, and four do not.
        /// </summary>
        private bool AdditionCheckForPip(BaseTypes.Channel ch)
        {
            if (ch.ChannelType == BaseTypes.EChannelType.Radio)
            {
                return false;
            }
            int count = 0;
            foreach (BaseEngine.GraphDescription gd in TALSALIA.Engines.MultiChannel.GraphDescriptionListStorage._m.GetGraphDescriptions())
            {
                if ((gd.m_Type == BaseEngine.GraphDescription.EType.DsChannel))
                {
                    count++;
                    
                    if (gd.m_ChannelID.CompareIDes(ch.m_ID) == 0)
                    {
                        return false;
                    }
                    if (count > 3)
                    {
                        return false;
                    }
                    BaseTypes.Channel gdCh = ChList.ChannelList._m.FindChannel(ch.m_ID);
                    if (gdCh!=null && gdCh.ChannelType == BaseTypes.EChannelType.Radio)
                        return false;
                }
            }
            return true;
        }


        /// <summary>
        /// проверка возможности запуска pip/bg без учета того, есть уже окна pip/bg на экране
        /// </summary>
        public bool IsPipPossible(BaseTypes.Channel ch, out bool isBackgroundRecordPossible)
        {
            isBackgroundRecordPossible = false;
            if (!TALSALIA.Customization.GlobalCPC.bSupportMultiChannel2)
            {
                return false;
            }
            if (TALSALIA.Engines.Settings.EnginesSettings.UsedEngine != TALSALIA.Engines.Settings.EnginesSettings.EEngine.ProgDVBEngine)
            {
                return false;
            }
            if (ch == null)
            {
                return false;
            }
            // The OnlyTestForChild mode makes this a trial of whether the channel can run as a
            // child graph, and only its IsGood result is used.
            TALSALIA.Engines.SetChannelParams parameters = new TALSALIA.Engines.SetChannelParams(ch, false);
            parameters.SetChildChannelMode = BaseEngine.ESetChildChannelMode.OnlyTestForChild;
            isBackgroundRecordPossible = TALSALIA.Engines.Main.SetCurrentChannel(parameters).IsGood;
            // The out value reports the engine test on its own, so it can be true while the method
            // returns false because of the extra picture-in-picture checks.
            return isBackgroundRecordPossible && AdditionCheckForPip(ch);
        }
    }
}
