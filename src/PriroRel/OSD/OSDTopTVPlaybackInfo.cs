/*
 * Builds the information strip above TV playback. It holds a free star area, an optional clock, a
 * row of small indicator icons for recording and updating, and the expanded caption-menu panel at
 * the left or right end when no app header is available. When the clock is not centred,
 * size-change handlers turn TimeHorizontalPosition into a margin that shifts it along the strip.
 * OnTimer ticks the clock and adds or removes the indicators as recording or updating state
 * changes. It queues that view work through Sync.UIRunAsync under a lock that OnDestroy also takes
 * to stop further changes.
 */
using UIC.TopMenu;
using System;
using System.Collections.Generic;
using UIC;
using UIC.AppWindows;
using PriroRel.UIElements;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.RightSide;
using UIC.Layouts;
using UIC.OSD;
using Microsoft.Maui.Controls;
using UIC.UIElementModels;
using PriroRel.MyViews;
using Microsoft.Maui.Controls.Shapes;
using static UIC.PlatformDepended.IFrameworkFunctions;

namespace PriroRel.OSD
{         
    class OSDTopTVPlaybackInfo : BaseUITopPanel
    {
        Microsoft.Maui.Controls.Grid _MainLayout = new MyViews.DefaultFrameworkGrid("OSDTopTVPlaybackInfo");
        Microsoft.Maui.Controls.StackLayout _IndicatorsLayout = new Microsoft.Maui.Controls.StackLayout();

        ClockView _ClockView;
        Microsoft.Maui.Controls.Grid _FreeSpace = new MyViews.DefaultFrameworkGrid("fs");

        /// <summary>
        /// Only affects clock visibility, through EnableAppHeaderMode.
        /// </summary>
        bool _bAppHeaderMode;

        PriroRel.MyViews.ImageButtonView _RecordIndView;
        PriroRel.MyViews.ImageButtonView _UpdateIndView;

        ToolTipHelper _RecordIndToolTipHelper;

        bool _bDestroying;
        /// <summary>
        /// Largest clock width seen, starting at 0; margin and padding are computed from it rather
        /// than from the current width.
        /// </summary>
        double _Last_ClockViewWidth = 0;

        public OSDTopTVPlaybackInfo(AppWindow o, bool appHeaderMode) 
            : base(o)
        {
            _bAppHeaderMode = appHeaderMode;
        }

        public override Microsoft.Maui.Controls.View CreateView()
        {
            // The border goes on the side away from the menu: left in RightMenuMode, right
            // otherwise.
            _MainLayout.Margin = new Microsoft.Maui.Thickness(Options.RightMenuMode ? Dimentions.LeftRightBorder : 0, 0, Options.RightMenuMode ? 0 : Dimentions.LeftRightBorder, 0);

            _MainLayout.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.FillAndExpand;

            _MainLayout.RowDefinitions.Add(new Microsoft.Maui.Controls.RowDefinition() { Height = Microsoft.Maui.GridLength.Auto });
            _MainLayout.MinimumHeightRequest = 5;
            _MainLayout.VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.Center;


            _MainLayout.RowDefinitions.Add(new Microsoft.Maui.Controls.RowDefinition() { Height = Dimentions.ToolBarButtonSize });

            MyGridGroupHor headerbutonpanel = new MyGridGroupHor(_MainLayout);

            // The caption-menu panel is added first only with no app header and the menu on the
            // left; the matching block near the end adds it last in RightMenuMode.
            if (OwnerAppWindow.AppWindowHeaderApi.IsPossible() == false && Options.RightMenuMode == false)
            {
                OSDToolbar.InitLayout(headerbutonpanel);
            }


            headerbutonpanel.AddStarChild(_FreeSpace, false);

          

            // The clock is also created when an app header is possible, but EnableAppHeaderMode
            // decides visibility from the option and header mode only. A clock created for that
            // third reason alone therefore starts hidden.
            if (Options.bAlwaysToShowTime || _bAppHeaderMode || UIC.TopMenu.UicTopMainMenu.IsAppHeaderPossible(OwnerAppWindow))
            {
                _ClockView = new MyViews.ClockView(OwnerAppWindow);
                _ClockView._FormsMyControlHelper.IsPressEffect = false;
                _ClockView.FontSize = Dimentions.Font_Medium;
                _ClockView.MinimumHeightRequest = Dimentions.ToolBarButtonSize;


                // At 50 the clock is centred and no handlers are attached. Below 50 it starts at
                // the left, above 50 at the right, and the size handlers then push it toward the
                // middle with a proportional margin.
                if (Options.TimeHorizontalPosition == 50)
                {
                    _ClockView.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.Center;
                }
                else
                {
                    if (Options.TimeHorizontalPosition < 50)
                    {
                        _ClockView.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.Start;
                    }
                    else
                    {
                        _ClockView.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.End;
                    }

                    _ClockView.SizeChanged += _ClockView_SizeChanged;
                    _MainLayout.SizeChanged += _ClockAndIndicatorsLayout_SizeChanged;
                }

                headerbutonpanel.AddChild(_ClockView);
            }

            
            _IndicatorsLayout.HorizontalOptions = Microsoft.Maui.Controls.LayoutOptions.Fill;
            _IndicatorsLayout.VerticalOptions = Microsoft.Maui.Controls.LayoutOptions.Fill;

            _IndicatorsLayout.Spacing = Dimentions.ToolBarButtonDiv;
            _IndicatorsLayout.Orientation = Microsoft.Maui.Controls.StackOrientation.Horizontal;
            headerbutonpanel.AddChild(_IndicatorsLayout);

            if (OsdHelperFunctions.IsRecording())
            {
                CreateRecordInd();
            }

            if (OsdHelperFunctions.IsUpdating(OwnerAppWindow) == true)
            {
                CreateUpdateInd();    
            }

            if (OwnerAppWindow.AppWindowHeaderApi.IsPossible() == false && Options.RightMenuMode == true)
            {
                OSDToolbar.InitLayout(headerbutonpanel);
            }

            EnableAppHeaderMode(_bAppHeaderMode);
            return _MainLayout;
        }
        public void EnableAppHeaderMode(bool appHeader)
        {
            if (_ClockView != null)
            {
                _ClockView.IsVisible = Options.bAlwaysToShowTime | appHeader;
            }

            _bAppHeaderMode = appHeader;
        }

        /// <summary>
        /// For a right-aligned clock, pads the indicator row on the right by the widest clock width
        /// plus the clock's right margin, keeping the indicators clear of the clock.
        /// </summary>
        private void _ClockAndIndicatorsLayout_SizeChanged(object sender, EventArgs e)
        {
            if (Options.TimeHorizontalPosition > 50)
            {
                // мерцание при сдвиге, потому что ширина изменяется некоторыми шагами
                double margin = _Last_ClockViewWidth + _ClockView.Margin.Right;
                _IndicatorsLayout.Padding = new Microsoft.Maui.Thickness(0, 0, margin, 0);
            }
        }

        /// <summary>
        /// Worked example: indicators 40 wide, clock 60 (also the widest seen) and spacing 4 give
        /// ScrNow 104, leaving 44. At position 75 the right margin is 44 × 25 / 100 = 11; at
        /// position 25 the left margin is 44 × 0.25 = 11. The right-side case then refreshes the
        /// indicator padding, because the margin it uses has changed.
        /// </summary>
        private void _ClockView_SizeChanged(object sender, EventArgs e)
        {
            double ccW = _ClockView.Width;
            if (ccW > _Last_ClockViewWidth)
            {
                _Last_ClockViewWidth = ccW;   // обновляется очень медленно, а вот убывает быстро, поэтому обновляется при увеличении
            }

            if (Options.TimeHorizontalPosition != 50)
            {
                double ScrNow = _IndicatorsLayout.Width + _ClockView.Width + _MainLayout.ColumnSpacing;

                if (Options.TimeHorizontalPosition > 50)
                {
                    double newdif = (ScrNow - _Last_ClockViewWidth) * (100 - Options.TimeHorizontalPosition) / 100;
                    _ClockView.Margin = new Microsoft.Maui.Thickness(0, 0, newdif, 0);

                    _ClockAndIndicatorsLayout_SizeChanged(null, null);
                  
                }
                else
                {
                    double newdif = (ScrNow - _Last_ClockViewWidth) * (Options.TimeHorizontalPosition / 100d);
                    _ClockView.Margin = new Microsoft.Maui.Thickness(newdif, 0, 0, 0);
                }

                
            }
        }

        void CreateRecordInd()
        {
            _RecordIndView = CreateImgeViewIndicatod("toolbar_record", OnRecordInfoClick);
            _IndicatorsLayout.Children.Add(_RecordIndView);
        }

        void CreateUpdateInd()
        {
            
            _UpdateIndView = CreateImgeViewIndicatod("menu_ind_update", OnUpdateIndClick);
            _IndicatorsLayout.Children.Add(_UpdateIndView);
        }

        void OnRecordInfoClick()
        {
            UIC.Actions.ActionsManager._m.TryExecuteByKeycode(UIC.Actions.MenuHotKeysActions.Shortcuts.RecordInfo, true, true);
        }

        void OnUpdateIndClick()
        {            
            OwnerAppWindow.IUIMainApi_SwitchMode(ELeftSideMode.UpdatingStatus, ERightSideMode.NoChange, new DlgPanelInitParams());
        }

        /// <summary>
        /// Makes a square icon sized to the medium font; a tap runs the handler only when one is
        /// given.
        /// </summary>
        public static PriroRel.MyViews.ImageButtonView CreateImgeViewIndicatod(string imgID, NoPCL.SimpleEventHandler? ev)
        {
            PriroRel.MyViews.ImageButtonView re = new MyViews.ImageButtonView(IsBusy:false);
            re.WidthRequest = Dimentions.Font_Medium;
            re.HeightRequest = Dimentions.Font_Medium;
            re.Source = ProgSharedRes.UIImagesManager.MyImageFromResource(imgID);

            if (ev != null)
            {
                re.GestureRecognizers.Add(new Microsoft.Maui.Controls.TapGestureRecognizer()
                {
                    Command = new Microsoft.Maui.Controls.Command(() =>
                    {
                        ev.Invoke();
                    })
                });
            }
            return re;
        }


        /// <summary>
        /// The early flag check avoids queueing work after destroy. Each indicator compares the
        /// current state with whether its view exists, and queues creation or removal only on a
        /// mismatch, so a steady state does nothing.
        /// </summary>
        public override void OnTimer()
        {
            if (_bDestroying == true)
            {
                return;
            }


            TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
            {
                lock (this)
                {
                    if (_bDestroying == false && _ClockView != null)
                    {
                        _ClockView.OnTimer();
                    }
                }
            }
            );

            if (OsdHelperFunctions.IsRecording() != (_RecordIndView != null))
            {
                TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
                {
                    lock (this)
                    {
                        // The flag is checked again inside the lock, because OnDestroy may have
                        // run between queueing and execution.
                        if (_bDestroying == true)
                        {
                            return;
                        }

                        try
                        {
                            if (_RecordIndView == null)
                            {
                                CreateRecordInd();
                            }
                            else
                            {
                                // Removing the record indicator also drops its tooltip helper.
                                _RecordIndToolTipHelper = null;
                                _IndicatorsLayout.Children.Remove(_RecordIndView);
                                _RecordIndView = null;
                            }
                        }
                        catch
                        {

                        }
                    }
                }
                );
            }

           

            if (OsdHelperFunctions.IsUpdating(OwnerAppWindow) != (_UpdateIndView != null))
            {
                TALSALIA.PlatformDepended.Sync.UIRunAsync(() =>
                {
                    lock (this)
                    {
                        if (_bDestroying == true)
                        {
                            return;
                        }

                        try
                        {
                            if (_UpdateIndView == null)
                            {
                                CreateUpdateInd();
                            }
                            else
                            {
                                _IndicatorsLayout.Children.Remove(_UpdateIndView);
                                _UpdateIndView = null;
                            }
                        }
                        catch
                        {

                        }
                    }
                }
                );
            }
        }

        /// <summary>
        /// Sets _bDestroying under the same lock the queued UI work takes, so callbacks that run
        /// later return without touching the layout.
        /// </summary>
        public override void OnDestroy()
        {
            lock (this)
            {
                ExpandedButtonPanelForLeftCaptionMenu.DoneLayout();
                _bDestroying = true;

                
            }
        }
    }
}
