/*
 * Builds and runs one TV playback panel in a multichannel layout. SimpleTvPlaybackPanel owns a
 * .NET MAUI grid, wrapped in a bordered frame when multichannel mode is on, and
 * VideoWindowController connects that grid to the player engine's video surface through a
 * VideoWindowGeo helper that holds the index, graph ID and size state. The constructor must run
 * before Create, which adds the panel to the owner window's video-panel layout and hooks size and
 * render events; Destroy undoes these steps in reverse. Engine connect callbacks either reuse the
 * native surface view or create a new one, which becomes the single child of a
 * SimpleGridInPlaceTransparentHoleGrid. A terminating flag guarded by lock(this), together with
 * the controller's destroying flag, makes late callbacks return early.
 */
using BaseEngine;
using BaseEngine.VideoSurface;
using TALSALIA.Customization;
using PriroRel.FtvAppWindows;
using PriroRel.MyViews;
using PriroRel.Code;
using PriroRel.PlatformDependedCode;
using UIC;
using UIC.AppWindows;
using UIC.MultiChannel;
using UIC.OptionsElements;
using VideoWindowGeo;



namespace PriroRel.PlaybackUI
{
  /// <summary>
  /// Index 0 is the main video panel. Any other index is a picture-in-picture panel, which alone
  /// gets a visible border, the record indicator and click hit-testing.
  /// </summary>
  public  class SimpleTvPlaybackPanel : UIC.MultiChannel.ProgTVMultiChannelManager.IPlaybackPanelBase, UIC.MultiChannel.IBaseMultiChannelVideoWindow, IVideoWindowGeoOwner
    {
        /// <summary>
        /// Passed to VideoWindowGeo.OnRotate on every rotation. Because it is a constant, the same
        /// true value is always used.
        /// </summary>
        const bool bWinUi3ModeWithSizeFromWindow = true;
        bool _bForceResizeForWinUI3Mode = false;

        protected Grid _RootLayout;
        FrameworkConverter.FrameBorder _Frame = null;

        /// <summary>
        /// Destroy sets this inside lock(this). The size-change handler, UpdateRecordInd and
        /// GetLocationOnMainTvWindow take the same lock and return once it is true, so they never
        /// touch a panel that is being removed.
        /// </summary>
        bool _bTerminting = false;

        //IBaseMultiChannelVideoWindow
        BaseTypes.ChannelID _LastChannelID = new BaseTypes.ChannelID();

        //rootlayouts
        internal VideoWindowController _VideoWindowController = null;

        /// <summary>
        /// Its view sits over the video in cell 0,0. It is notified of each non-engine channel
        /// change and of each player init that matches this panel.
        /// </summary>
        HidePrevChannelPictureManager _HidePrevChannelPictureManager=null;

        /// <summary>
        /// Holds the record icon. It is a child of _RootLayout only while the panel's graph is
        /// recording, and SetupFrameBorder reads that membership to pick the border color.
        /// </summary>
        StackLayout _RecordIndLayout;

        protected AppWindow OwnerAppWindow;

        /// <summary>
        /// The controller is created here, before Create, because Create reads its
        /// PlaybackViewPlace. The root grid gets its row and column only in Create.
        /// </summary>
        public SimpleTvPlaybackPanel(AppWindow o)
        {
            _RootLayout = new DefaultFrameworkGrid("TvPlaybackPanel");

            _RecordIndLayout = new StackLayout() { InputTransparent = false };

            OwnerAppWindow = o;
             _VideoWindowController = new VideoWindowController(o, this);
        }


        /// <summary>
        /// Set by the first size change so that FirstInit runs once, after the panel has a real
        /// size.
        /// </summary>
        bool _Inited = false;

        /// <summary>
        /// The order matters: the playback place goes into cell 0,0 before the previous-picture
        /// cover and any subtitles view, so those draw above the video. The controller then
        /// registers with the engine, and only after that is the real root view handed to the panel
        /// layout and its SizeChanged event hooked.
        /// </summary>
        public void Create(BaseEngine.GraphID graphID, int index)
        {
            _RootLayout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            _RootLayout.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            // In multichannel mode the grid is wrapped in a frame. The frame's padding and border
            // color mark PiP panels, and a tap on the frame selects this panel's graph.
            if (GlobalCPC.bSupportMultiChannel2)
            {
                _Frame = new FrameworkConverter.FrameBorder();
                _Frame.VerticalOptions = LayoutOptions.FillAndExpand;

                SetupFrameBorder();

                _RootLayout.VerticalOptions= LayoutOptions.FillAndExpand;
                _RootLayout.HorizontalOptions= LayoutOptions.FillAndExpand;

                _Frame.Content = _RootLayout;
                _Frame.GestureRecognizers.Add(new TapGestureRecognizer() { Command = new Command(
                    new Action(SelectGraph)) });
              
                _Frame.CornerRadius = 0;
                _Frame.BackgroundColor = Colors.Transparent;
            }

            // The black background is skipped when the UI uses a transparent background.
            if (!TALSALIA.Customization.GlobalUI.bTransparentUiBackground)
            _RootLayout.BackgroundColor = ProgSharedRes.MyColors.Black;

            _RootLayout.GridAdd(_VideoWindowController.PlaybackViewPlace,0,0);

            _HidePrevChannelPictureManager = new HidePrevChannelPictureManager(out var _PrevPictureView);
            _RootLayout.GridAdd(_PrevPictureView, 0, 0);

            CreateSubtitlesViewPanelIfNeed(graphID);

            _VideoWindowController.Create(graphID, index);
           

            // vv is the same view passed to SetupVideoPanel. Its SizeChanged drives FirstInit and
            // each layout pass.
            var vv = RealRootView;
            (OwnerAppWindow.PanelsLayout as PriroRel.MainForm.PanelsLayoutManagerForms).VideoPanelsLayout.SetupVideoPanel(RealRootView,index,this);

            vv.SizeChanged += _BlackRect_SizeChanged;

           InitEvents();

            UpdateRecordInd();

            // On platforms other than WinUI3, OS window size changes trigger a controller layout
            // pass. Destroy unsubscribes under the same condition.
            if (GlobalCPC.CpcPlatform != ECpcPlatform.Windows_WinUI3)
            {
                var appWindowForms = OwnerAppWindow as AppWindowForms;
                if (appWindowForms != null)
                    appWindowForms.OsWindowApi.MySizeChangedEvent += WinUI3Resize;
            }

        }

        /// <summary>
        /// Returns the view the panel layout holds: the frame if Create made one, otherwise the
        /// root grid. Destroy and RemoveVideoPanel make the same choice inline.
        /// </summary>
        View RealRootView
        {
            get
            {
                if (_Frame != null)
                    return _Frame;

                return _RootLayout;
            }
        }

        /// <summary>
        /// Hook for subclasses. The base class adds no subtitles view.
        /// </summary>
        protected virtual void CreateSubtitlesViewPanelIfNeed(BaseEngine.GraphID graphID)
        {
        }

        private void WinUI3Resize(double width, double height)
        {
            _VideoWindowController.ManualUpdateLayout(false);
        }

        public bool IsTV()
        {
            return true;
        }

        /// <summary>
        /// Lays out only while the geometry has no size yet. After that, size-change events drive
        /// layout.
        /// </summary>
        public void OnResizeMainLayout()
        {
            if (!_VideoWindowController.bSizeInited)
                _VideoWindowController.ManualUpdateLayout(false);
        }

        /// <summary>
        /// Registers the existing controller again as the engine's video panel for its graph,
        /// without rebuilding the views.
        /// </summary>
        public void OnUpdateInPlaceOfCreate()
        {
            TALSALIA.Engines.Main.Engine_SetVideoPanelOfPlayer(_VideoWindowController.GraphID, _VideoWindowController);
        }



        /// <summary>
        /// Hit-tests a click, given in main-window coordinates, against this PiP frame. The main
        /// panel and frameless panels return false so the caller handles the click. Example: a
        /// frame at (100,50) sized 320x180 is hit by a click at (200,100), but a click at (430,100)
        /// misses because 100+320 is less than 430. A long click shows the stop menu only when the
        /// general context menu is not available. A short click selects the graph on the UI thread.
        /// The result is true whenever the point is inside the frame.
        /// </summary>
        public bool TryPipWindowClick(double X, double Y, bool LongClick) 
        {
            if (_VideoWindowController.Index == 0)
                return false;

            if (_Frame == null)
                return false;

            Point pt = GetLocationOnMainTvWindow();


            if (pt.X > X || pt.Y > Y)
                return false;


            if (pt.X + _Frame.Width < X || pt.Y + _Frame.Height < Y)
                return false;


            if (LongClick)
            {
                if (!GlobalUI.bPossibleContextMenu)
                    OnLongPress();
            }
            else
            {
                TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
                {
                    SelectGraph();
                });
            }
           

            return true;
        }

        /// <summary>
        /// Makes the engine select this panel's graph. Used by the frame tap and by a short PiP
        /// click.
        /// </summary>
        protected void SelectGraph()
        {
            TALSALIA.Engines.ProgEngine.IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Graph_Select(_VideoWindowController.GraphID);
        }

        /// <summary>
        /// Shows a one-entry list. Picking entry 0 ("Stop") closes this panel's graph in the
        /// engine; any other result does nothing.
        /// </summary>
        protected void OnLongPress()
        {
            List<string> lst = new List<string>();

            lst.Add(TALSALIA.Loc.g.GetString("Stop"));

#pragma warning disable CA1416 // Validate platform compatibility
            UIC.PlatformDepended.API.PlatformDialogs.ShowCustomListDlg(lst, -1, "", (int index) =>
             {
                 if (index == 0)
                 {
                     TALSALIA.Engines.ProgEngine.IEnginePlatformApi.g_EnginePlatformApi.EnAPI_Graph_Close(_VideoWindowController.GraphID);
                 }
            }, false);
        }

        /// <summary>
        /// Runs on each size change of the real root view. It copies the grid's size into the
        /// playback place's size requests, runs FirstInit once, then does a layout pass. The lock
        /// keeps it from interleaving with Destroy.
        /// </summary>
        private void _BlackRect_SizeChanged(object sender, EventArgs e)
        {

            if (TALSALIA.Engines.Log.g_EngineLog.IsLogEnabled)
                TALSALIA.Engines.Log.WriteLine(string.Format("sur: {0}back rect layoutChange {1},{2}", _VideoWindowController.Index, (((View)sender).Width), (((View)sender).Height)));


            lock (this)
            {
                if (_bTerminting)
                    return;


                _VideoWindowController.PlaybackViewPlace.WidthRequest = _RootLayout.Width;
                _VideoWindowController.PlaybackViewPlace.HeightRequest = _RootLayout.Height;

                if (!_Inited)
                {
                    _Inited = true;
                    FirstInit();
                }

                _VideoWindowController.ManualUpdateLayout(false);
            }



        }

        /// <summary>
        /// Attaches the video context menu for this graph to the root grid. Destroy resets it. It
        /// is virtual so subclasses can extend this first-size setup.
        /// </summary>
        protected virtual void FirstInit()
        {
            FtvPopupMenus.SetVideoContextMenu(_RootLayout, _VideoWindowController.GraphID, OwnerAppWindow);
        }

      

        /// <summary>
        /// Teardown runs under lock(this). The flag is set first so concurrent callbacks stop. The
        /// controller's BeforeDestroy detaches the surface receiver before events and menus are
        /// unhooked. The global video window is cleared only if it still points at this panel. The
        /// panel then leaves the layout, and the controller drops its surface views last.
        /// </summary>
        public virtual void Destroy()
        {

            lock (this)
            {
                _bTerminting = true;


                _VideoWindowController.BeforeDestroy();


                if (GlobalCPC.CpcPlatform != ECpcPlatform.Windows_WinUI3)
                {
                    var appWindowForms = OwnerAppWindow as AppWindowForms;
                    if (appWindowForms != null)
                        appWindowForms.OsWindowApi.MySizeChangedEvent -= WinUI3Resize;
                }

                DoneEvents();

                FtvPopupMenus.ResetVideoContextMenu(_RootLayout);



                if (TALSALIA.Engines.Main.g_IVideoWindow == this)
                {
                    TALSALIA.Engines.Main.g_IVideoWindow = null;
                }

                if (_HidePrevChannelPictureManager != null)
                    _HidePrevChannelPictureManager.Destroy();


                if (_RootLayout != null)
                {
                    (OwnerAppWindow.PanelsLayout as PriroRel.MainForm.PanelsLayoutManagerForms).VideoPanelsLayout.RemoveVideoPanel((_Frame != null) ? _Frame : _RootLayout);
                }

                _VideoWindowController.OnDestroy();

            }

        }


 

        public void OnSuspend()
        {
            _VideoWindowController.OnSuspend();


        }

        /// <summary>
        /// Returns false when no OnSuspend came before it.
        /// </summary>
        public bool OnResume()
        {
            return _VideoWindowController.OnResume();
            
        }

        public void OnRotate()
        {
            _VideoWindowController.OnRotate(bWinUi3ModeWithSizeFromWindow);
        }

       

        public void InitEvents()
        {
            EngineEvents.InitRender += AsyncThread_InitPlayer;
        }

        public virtual void DoneEvents()
        {
            EngineEvents.InitRender -= AsyncThread_InitPlayer;
        }

        /// <summary>
        /// Raised by the engine's render init, possibly off the UI thread. Media-player graphs and
        /// the current graph always pass the filter; any other graph passes only if it equals this
        /// panel's graph. The destroy and null checks are repeated inside the UI callback because
        /// teardown can happen between queueing and running.
        /// </summary>
        public void AsyncThread_InitPlayer(GraphID graphID)
        {
            if (!graphID.IsMediaPlayer)
            {
                if (!graphID.IsCurrent)
                {
                    if (!graphID.Equals(_VideoWindowController.GraphID))
                        return;
                }
            }


            if (!_VideoWindowController.bDestroing && _HidePrevChannelPictureManager != null)
            {
                TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
                {
                    if (!_VideoWindowController.bDestroing)
                    if (_HidePrevChannelPictureManager != null)
                            _HidePrevChannelPictureManager.OnInitPlayer();
                });
            }
        }



        public void UpdatePipstate(bool fullscreen)
        {
            _VideoWindowController.UpdatePipState(fullscreen);
        }

        public void ResetOfSurface()
        {
            _VideoWindowController.ResetOfSurface();

        }

        public void RemoveVideoPanel()
        {
            (OwnerAppWindow.PanelsLayout as PriroRel.MainForm.PanelsLayoutManagerForms).VideoPanelsLayout.RemoveVideoPanel((_Frame != null) ? _Frame : _RootLayout);

        }


        /// <summary>
        /// Moves the panel between the main slot (0) and a PiP slot, and does nothing if the index
        /// is unchanged. The record indicator is updated first because only PiP panels show it. For
        /// framed panels the border is refreshed, and the surface view is in changing-parent mode
        /// only while the layout moves the frame. A layout pass finishes the move.
        /// </summary>
        public void SetIndex2(int index)
        {
            if (index != _VideoWindowController.Index)
            {
                _VideoWindowController.SetIndex(index);

                if (index == 0)
                {
                    _bForceResizeForWinUI3Mode = true;
                }

                UpdateRecordInd();

                if (_Frame == null)
                {
                    (OwnerAppWindow.PanelsLayout as PriroRel.MainForm.PanelsLayoutManagerForms).VideoPanelsLayout.SetVideoPanelIndex(_RootLayout,index, this,false);

                }
                else
                {
                    SetupFrameBorder();

                    if (_VideoWindowController.SurfaceView != null)
                        _VideoWindowController.SurfaceView.SetChangingParentMode(true);

                    (OwnerAppWindow.PanelsLayout as PriroRel.MainForm.PanelsLayoutManagerForms).VideoPanelsLayout.SetVideoPanelIndex(_Frame, index, this,false); 
              
                    if (_VideoWindowController.SurfaceView != null)
                        _VideoWindowController.SurfaceView.SetChangingParentMode(false);
                }



                _VideoWindowController.ManualUpdateLayout(false);
            }
        }

        /// <summary>
        /// Padding is 0 on the main panel and 1 on PiP panels. The border color depends on whether
        /// the record indicator is currently a child of the root grid.
        /// </summary>
        void SetupFrameBorder()
        {
            if (_Frame != null)
            {
                _Frame.Padding = new Thickness(_VideoWindowController.Index == 0 ? 0 : 1);

                SetBorderColor(_RootLayout.Children.IndexOf(_RecordIndLayout)>=0);
            }
        }

        /// <summary>
        /// The main panel gets a transparent border. A recording PiP panel gets red; any other PiP
        /// panel gets the second color of the gradient background.
        /// </summary>
        void SetBorderColor(bool rec)
        {
            if (_Frame == null)
                return;

            var cc = _VideoWindowController.Index == 0 ? ProgSharedRes.MyColors.Transparent :
                (rec ? ProgSharedRes.MyColors.Red :
                (ProgSharedRes.WFBackgroudManager.CreateGradientBackgroundColor(255)[1]));


            _Frame.SetBorderColor(cc);
        }

        public  virtual void SetGraphID(GraphID grID)
        {
            _VideoWindowController.SetGraphID(grID);

        }

        public GraphID GetGraphID()
        {
            return _VideoWindowController.GraphID;
        }


        /// <summary>
        /// The indicator is shown only on PiP panels whose graph's engine reports any recording,
        /// meaning a non-null result. Example: a recording PiP panel at index 2 gets the icon in
        /// cell 0,0 at the end edge and a red border. When recording stops, or the panel becomes
        /// index 0, the icon is removed and the border reset. The image is created once and reused,
        /// and nothing changes when the state already matches.
        /// </summary>
        void UpdateRecordInd()
        {
            lock (this)
            {
                if (_bTerminting)
                    return;

                bool needAdd = false;

                if (_VideoWindowController.Index > 0)
                {
                    var eng = TALSALIA.Engines.Main.Engines.GetEngineByIDOrCurrent(_VideoWindowController.GraphID);

                    needAdd = eng!=null? (eng.Engine_GetGraphOrCurrent(_VideoWindowController.GraphID).IsAnyRecordingInGraph()!=null): false;
                }

                if (needAdd != _RootLayout.Children.Contains(_RecordIndLayout))
                {
                    if (needAdd)
                    {
                        if (_RecordIndLayout.Children.Count == 0)
                        {
                            var img = new Image()
                            {
                                HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.EndAndExpand,
                                WidthRequest = UIC.Dimentions.Font_Small,
                                HeightRequest = UIC.Dimentions.Font_Small,
                                Margin = new Thickness(Dimentions.LabelLeft),
                                Source = ProgSharedRes.UIImagesManager.MyImageFromResource("toolbar_record")
                            };

                            _RecordIndLayout.Children.Add(img);
                        }

                        _RootLayout.GridAdd(_RecordIndLayout,0,0);

                        SetBorderColor(true);
                    }
                    else
                    {
                        _RootLayout.Children.Remove(_RecordIndLayout);

                        SetBorderColor(false);
                    }

                }
            }

        }

        /// <summary>
        /// The base class has no top-layout mode and leaves topPx untouched.
        /// </summary>
        public virtual bool SetTopLayoutModeIfNeed(ref int topPx)
        {
           return false;


        }


        /// <summary>
        /// Reports the root grid's size as floats. It returns false, leaving both refs unchanged,
        /// when there is no grid or the controller is being destroyed.
        /// </summary>
        public bool GetLayoutSize(ref float width, ref float height)
        {
            if (_RootLayout == null || _VideoWindowController.bDestroing)
                return false;


            width = (float)_RootLayout.Width;
            height = (float)_RootLayout.Height;

            return true;
        }

        public virtual void SubtitlesLayoutPxl(int lpx, int tpx, int wpx, int hpx, double panelWidthDp, double panelHeightDp)
        {
        }

        public BaseEngine.GraphID IBaseMultiChannelVideoWindow_GetGraphID()
        {
            return _VideoWindowController.GraphID;
        }
        /// <summary>
        /// Computes the top-left corner of the video area relative to the main window. For the main
        /// panel this is the root grid's margin, plus the header height when the right side shows
        /// the EPG grid and the header is visible. For a PiP panel it is the frame padding plus the
        /// X/Y of each ancestor, starting at the root grid, until the main root layout is reached
        /// or a parent is not a View. Example: padding 1 and a frame at (600,40) directly in the
        /// main root gives (601,41). The result is (0,0) while terminating; on an exception it is
        /// whatever had been added so far, and the exception is logged.
        /// </summary>
        public  Point GetLocationOnMainTvWindow()
        {
            Point pt = new Point(0, 0);

            try
            {
                lock (this)
                {
                    if (_bTerminting)
                        return pt;

                    if (_VideoWindowController.Index == 0)
                    {
                        if (OwnerAppWindow.RightSideManager.RightSideMode == UIC.RightSide.ERightSideMode.EPG_GridTV)
                        {
                            if (OwnerAppWindow.AppWindowHeaderApi.IsVisible())
                                pt.Y += OwnerAppWindow.AppWindowHeaderApi.GetHeight();
                        }

                        var thx = _RootLayout.Margin;
                        pt.X += thx.Left;
                        pt.Y += thx.Top;

                    }
                    else
                    {
                        if (_Frame != null)
                        {
                            if (_Frame != null)
                            {
                                pt.X += _Frame.Padding.Left;
                                pt.Y += _Frame.Padding.Top;
                            }

                            Microsoft.Maui.Controls.View curparent = _RootLayout;
                            var stopparent = (OwnerAppWindow.PanelsLayout as PriroRel.MainForm.PanelsLayoutManagerForms).MainRootLayout;

                            do
                            {
                                if (curparent == null)
                                    break;

                                pt.X += ((Microsoft.Maui.Controls.View)curparent).X;
                                pt.Y += ((Microsoft.Maui.Controls.View)curparent).Y;

                                curparent = curparent.Parent as Microsoft.Maui.Controls.View;


                            } while (stopparent != curparent);
                        }
                    }

                }

            }
            catch (Exception ex) { 

                TALSALIA.Engines.Log.WriteLine("GetLocationOnMainTvWindow crash! " + ex.ToString());
            }

            return pt;
        }




        /// <summary>
        /// Handles only channel switches made outside the engine; engine-driven switches return at
        /// once. A null channel still reaches the controller and the cover manager, but it leaves
        /// _LastChannelID unchanged.
        /// </summary>
        public void IBaseMultiChannelVideoWindow_OnSetChannel(BaseTypes.Channel ch, bool isUseEngine)
        {
            if (isUseEngine)
                return;

            if (ch != null)
            {
                if (_LastChannelID.CompareIDes(ch.m_ID) == 0)
                    return;

                _LastChannelID = ch.m_ID;
            }

            _VideoWindowController.NotEngine_OnSetChannel(ch);

            if (_HidePrevChannelPictureManager != null)
                _HidePrevChannelPictureManager.OnSetChannel();
        }
    }




    /// <summary>
    /// Connects the engine to the panel's video area. The index, size state and graph ID live in
    /// VideoWindowGeo. This class keeps the current native surface view and its MAUI view, creates
    /// or replaces them when the engine connects, and handles suspend, resume and teardown.
    /// </summary>
    class VideoWindowController : BaseEngine.IVideoWindowController
    {
        VideoWindowGeo.VideoWindowGeo _VideoWindowGeo;

        /// <summary>
        /// Declared as the base grid type, but the instance is a TransparentHoleGrid. Its only
        /// child is the current video view.
        /// </summary>
        SimpleGridInPlaceTransparentHoleGrid _VideoViewPlace = new TransparentHoleGrid();

        /// <summary>
        /// The receiver from the last engine connect. The next connect compares against it to
        /// decide whether the surface can be kept.
        /// </summary>
        IVideoSurfaceEvents _LastMySurfaceEvents = null;

        public Microsoft.Maui.Controls.Grid PlaybackViewPlace
        {
            get { return _VideoViewPlace; }
        }

        public int Index
        {
            get
            {
                return _VideoWindowGeo.Index;
            }
        }
        public bool bSizeInited
        {
            get
            {
                return _VideoWindowGeo.bSizeInited;
            }
        }

        public BaseEngine.GraphID GraphID
        {
            get
            {
                return _VideoWindowGeo.GraphID;
            }
        }

        public INativeSurfaceView SurfaceView
        {
            get { return _SurfaceView2; }
        }


        public VideoWindowController(UIC.AppWindows.AppWindow appWindow, IVideoWindowGeoOwner owner)
        {
            _VideoWindowGeo=new VideoWindowGeo.VideoWindowGeo(appWindow, owner);
            _VideoViewPlace.FillColor = Colors.Black;
        }

        /// <summary>
        /// The geometry gets the index and graph first, then this controller registers as the
        /// engine's video panel for that graph.
        /// </summary>
        public void Create(BaseEngine.GraphID graphID, int index)
        {
            _VideoWindowGeo.OnCreate(index, graphID);

          TALSALIA.Engines.Main.Engine_SetVideoPanelOfPlayer(graphID, this);
        }

        //////////////

        INativeSurfaceView _SurfaceView2 = null;
        Microsoft.Maui.Controls.View _VideoView = null;

        bool _bDestroing = false;

        public bool bDestroing
        {
            get { return _bDestroing; }
        }

        /// <summary>
        /// Runs once; later calls return early. The flag is set first so later engine callbacks are
        /// ignored, then the surface receiver is detached. The main panel also clears the engine's
        /// video panel for the current graph.
        /// </summary>
        public void BeforeDestroy()
        {
            if (_bDestroing)
                return;

            _bDestroing = true;

            IVideoWindowController_OnPlayerEngineDisconnect();

            _VideoWindowGeo.BeforeDestroy();

           if (_VideoWindowGeo.Index == 0)
                TALSALIA.Engines.Main.Engine_SetVideoPanelOfPlayer(BaseEngine.GraphID.Current() , null);
        }

        /// <summary>
        /// Called last in the panel's Destroy, after BeforeDestroy has detached the receiver.
        /// </summary>
        public void OnDestroy()
        {
            _SurfaceView2 = null;
            _VideoView = null;
        }

        public void SetIndex(int index)
        {
            _VideoWindowGeo.SetIndex(index);
        }
        bool _Suspended = false;

        /// <summary>
        /// Tells the surface's event receiver that the source surface is gone, then unregisters
        /// from the engine. OnResume registers again only after this has run.
        /// </summary>
        public void OnSuspend()
        {
            var api = _VideoWindowGeo.SurfaceAPI;
            if (api != null)
            {
                var sur = api.GetMySurfaceEventsReceiver();
                if (sur != null)
                    sur.ISourceEvents_Destroy();
            }

            TALSALIA.Engines.Main.Engine_SetVideoPanelOfPlayer(_VideoWindowGeo.GraphID, null);

            _Suspended = true;
        }

        public bool OnResume()
        {
            if (!_Suspended)
                return false;

            _Suspended = false;
            TALSALIA.Engines.Main.Engine_SetVideoPanelOfPlayer(_VideoWindowGeo.GraphID, this);
            return true;

        }

        public void OnRotate(bool bWinUi3ModeWithSizeFromWindow)
        {
            _VideoWindowGeo.OnRotate(bWinUi3ModeWithSizeFromWindow);
        }

     


        public void UpdatePipState(bool fullscreen)
        {
            if (_SurfaceView2 != null)
                _SurfaceView2.UpdatePipState(fullscreen);
        }


        /// <summary>
        /// Only has an effect on Android, where it recreates the surface and then resends it.
        /// </summary>
        public void ResetOfSurface()
        {
            if (GlobalCPC.CpcPlatform == ECpcPlatform.Android)
            {
                if (_SurfaceView2 != null)
                {
                    _SurfaceView2.SoftRecreate();
                    _SurfaceView2.ResendOfSurface();
                }
            }

        }


        public void ManualUpdateLayout(bool forceUpdate)
        {
            _VideoWindowGeo.ManualUpdateLayout(forceUpdate);
        }

       

        public void NotEngine_OnSetChannel(BaseTypes.Channel ch)
        {
            _VideoWindowGeo.NotEngine_OnSetChannel(ch);
        }

        public void SetGraphID(GraphID grID)
        {
            _VideoWindowGeo.SetGraphID(grID);

        }




        /// <summary>
        /// Ignored during teardown or when no surface view exists.
        /// </summary>
        public void IVideoWindowController_RequestRecreateOfSurface()
        {
            if (_bDestroing)
                return;

            if (_SurfaceView2 != null)
            {
                TALSALIA.Engines.Log.WriteLine(("sur: RequestRecreateOfSurface"));

                _SurfaceView2.SoftRecreate();

                TALSALIA.Engines.Log.WriteLine(("sur: RequestRecreateOfSurface end"));
            }
        }

        /// <summary>
        /// Returns the resent surface wrapper, or null while destroying or when there is no surface
        /// view.
        /// </summary>
        public VideoSurfaceWrapper IVideoWindowController_RequestResendOfSurface()
        {
            if (!_bDestroing)
                if (_SurfaceView2 != null)
            {
                    TALSALIA.Engines.Log.WriteLine(("sur: RequestResendOfSurface"));

                   return _SurfaceView2.ResendOfSurface();
                
            }

            return null;
        }

        /// <summary>
        /// Normally replaces the center view with the engine's view and stores its surface API.
        /// During teardown the view is instead removed from the panel layout and set up again at
        /// index 0 for this geometry's owner.
        /// </summary>
        public void IVideoWindowController_OnPlayerEngineConnect_AddView(object formsView, ICrossPlatformVideoSurface api)
        {
            if (!_bDestroing)
            {
                if (_VideoView != null)
                    _VideoViewPlace.CenterView = null;

                _VideoView = formsView as Microsoft.Maui.Controls.View;


                _VideoWindowGeo.SurfaceAPI = api;

                _VideoViewPlace.CenterView = _VideoView;


                if (GlobalCPC.ScreenShortMode != TALSALIA.Customization.GlobalCPC.EScreenShotMode.None)
                {
                    AddScreenShort();
                }

            }
            else
            {
                var vv = formsView as Microsoft.Maui.Controls.View;
                var hp = (_VideoWindowGeo.OwnerAppWindow.PanelsLayout as PriroRel.MainForm.PanelsLayoutManagerForms).VideoPanelsLayout;
                hp.RemoveVideoPanel(vv);
                if (vv != null)
                    hp.SetupVideoPanel(vv, 0, _VideoWindowGeo.Owner as UIC.MultiChannel.ProgTVMultiChannelManager.IPlaybackPanelBase);
            }
        }

        /// <summary>
        /// Clears the center only when the view being removed is the current one, so a late
        /// disconnect cannot remove a newer view.
        /// </summary>
        public void IVideoWindowController_OnPlayerEngineDisconnect_RemoveView(object formsView)
        {
            if (!_bDestroing)
            {
                if (formsView as Microsoft.Maui.Controls.View == _VideoView)
                {
                    _VideoViewPlace.CenterView = null;
                    _VideoView = null;
                }
            }
        }

        /// <summary>
        /// UnknownInit becomes OpenGL when the OpenGL option is on or the platform is iOS; other
        /// types pass through unchanged. An existing surface is destroyed when the receiver is
        /// null, asks for a new surface every time, differs from the last receiver, or the surface
        /// type differs. Example: the same receiver with the same type and no recreate request
        /// keeps the surface, and CreateNewSurface then only reattaches the receiver.
        /// </summary>
        public void IVideoWindowController_OnPlayerEngineConnect(EVideoSurfaceType type, IVideoSurfaceEvents receiver)
        {
            if (_bDestroing)
                return;

            if (type == EVideoSurfaceType.UnknownInit)
            {
                if (VideoOptionsManager.bUseOpenGl || GlobalCPC.IsAnyIOSPlatform)
                {
                    type = EVideoSurfaceType.OpenGL;
                }
            }


            var api = _VideoWindowGeo.SurfaceAPI;

            if (_SurfaceView2 != null && api != null)
            {
                if (receiver == null || (receiver.ISourceEvents_IsRecreateSurfaceEveryTime() || (_LastMySurfaceEvents != receiver || api.GetSurfaceType() != type)))
                {
                    TALSALIA.Engines.Log.WriteLine(("sur: destroy on connect engine"));
                    DestroyOldSurface();
                }

               
            }
            _LastMySurfaceEvents = receiver;

            _VideoWindowGeo.OnPlayerEngineConnect(receiver);



            CreateNewSurface(type);
        }

        /// <summary>
        /// The API is told first, and the view leaves the place before its native surface is
        /// destroyed. _SurfaceView2 is cleared even when no view was shown.
        /// </summary>
        void DestroyOldSurface()
        {

            var api = _VideoWindowGeo.SurfaceAPI;
            if (api != null)
                api.BeforeDestroy();


            if (_VideoView != null)
            {
                _VideoViewPlace.CenterView = null;
                _SurfaceView2.DestroyOldSurface(false);
                _VideoView = null;
            }

            _SurfaceView2 = null;
        }


        /// <summary>
        /// When an API exists and the current view is still displayed, the method only reattaches
        /// the last receiver and returns. Otherwise it creates a VLC view for the LibVLC type and a
        /// MAUI surface view for all other types, and bVlcMode records which one was chosen.
        /// Minimum size requests of 1 are set on the new view.
        /// </summary>
        void CreateNewSurface(EVideoSurfaceType type)
        {
            var api = _VideoWindowGeo.SurfaceAPI;


            if (api != null)
                if (_VideoView != null)
                    if (_VideoViewPlace.CenterView == _VideoView)
                    {
                        api.SetMySurfaceEventsReceiver(_LastMySurfaceEvents);
                        return;
                    }
                  


            if (type == EVideoSurfaceType.LibVLC)
            {
                _VideoView = new MyMauiVlcVideoView();
            }
            else
            {
                _VideoView = new MauiSurfaceView();
            }

            _VideoWindowGeo.bVlcMode = type == EVideoSurfaceType.LibVLC;


            _SurfaceView2 = _VideoView as INativeSurfaceView;

            _SurfaceView2.SetAfterCreateSurface(this.DoAfterCreateSurface);
            _VideoView.MinimumHeightRequest = 1;
            _VideoView.MinimumWidthRequest = 1;

            _SurfaceView2.SetGraphID(_VideoWindowGeo.GraphID);
            _SurfaceView2.SetAppWindowForms(_VideoWindowGeo.OwnerAppWindow as AppWindowForms);


            _VideoView.VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.EndAndExpand;
            _VideoViewPlace.CenterView = _VideoView;


            if (GlobalCPC.ScreenShortMode != TALSALIA.Customization.GlobalCPC.EScreenShotMode.None)
            {
                AddScreenShort();
            }


        }

        void AddScreenShort()
        {
            Image imgSS = new Microsoft.Maui.Controls.Image()
            { Source= Microsoft.Maui.Controls.ImageSource.FromFile(UIC.ScreenShotSamples.BackSSImageName), Aspect=Aspect.Fill, InputTransparent= true  };

            _VideoViewPlace.CenterView = null;


        }

        /// <summary>
        /// Passes the creation of the native surface on to the geometry, together with the current
        /// surface view.
        /// </summary>
        private void DoAfterCreateSurface(object sender, EventArgs ev)
        {
            _VideoWindowGeo.DoAfterCreateSurface(_SurfaceView2);


        }

        /// <summary>
        /// Detaches the event receiver from the surface API. BeforeDestroy calls this.
        /// </summary>
        public void IVideoWindowController_OnPlayerEngineDisconnect()
        {
            var api = _VideoWindowGeo.SurfaceAPI;
            if (api != null)
            api.SetMySurfaceEventsReceiver(null);
        }



    }


    /// <summary>
    /// A grid with a single star row and column. Setting CenterView clears all children and adds
    /// the given view, or leaves the grid empty for null. Reading it returns the first child as a
    /// View, or null.
    /// </summary>
    public class SimpleGridInPlaceTransparentHoleGrid : Microsoft.Maui.Controls.Grid
    {
        public SimpleGridInPlaceTransparentHoleGrid()
        {
            RowDefinitions.Add(new RowDefinition() { Height = new Microsoft.Maui.GridLength(1, Microsoft.Maui.GridUnitType.Star) });
            ColumnDefinitions.Add(new ColumnDefinition() { Width = new Microsoft.Maui.GridLength(1, Microsoft.Maui.GridUnitType.Star) });
        }

        /// <summary>
        /// Reads back the grid's background color.
        /// </summary>
        public virtual Microsoft.Maui.Graphics.Color FillColor
        {
            set
            {
            }
            get
            {
                return BackgroundColor;
            }
        }


        public virtual Microsoft.Maui.Controls.View CenterView
        {
            set
            {
                Children.Clear();
                if (value == null)
                    return;

                this.GridAdd(value, 0, 0);
            }
            get
            {
                if (Children.Count > 0)
                {
                    return Children[0] as Microsoft.Maui.Controls.View;
                }
                return null;
            }
        }

    }
}
