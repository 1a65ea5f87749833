using PriroRel.MyViews;
using PriroRel.OSD;
using PriroRel.RightSideForms.Equalizer;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using UIC;
using UIC.AppWindows;
using UIC.LeftSide;
using UIC.UIElementModels;
#if WINDOWS
using Microsoft.UI.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Input;
#endif
using Microsoft.Maui.Platform;
using ChList;

namespace PriroRel.RightSideForms
{
    /// <summary>
    /// Shared base for the TV and radio views. The OSD manager is given both bar panels once the
    /// derived class has built its layout.
    /// </summary>
    internal abstract class TvOrRadioBaseContentPanelWithOSDManager : BaseRightSideUiFragmentForms, OSD.OSDManagerForms.IOSDManagerOwner
    {
        protected EqualizerPanel _EqualizerPanel;
        protected MiddlePanelTouchTransparencyView _MiddlePanelFromMouseEvent;

        protected Grid _RootLayout = new DefaultFrameworkGrid("vOrRadioBase");
        protected SimpleGradientSingleLayout _TopOsdPanel = new SimpleGradientSingleLayout(true, false);
        protected SimpleGradientSingleLayout _BottomOsdPanel = new SimpleGradientSingleLayout(true, false);
        bool _Suspended = false;

            #region constructor
        public TvOrRadioBaseContentPanelWithOSDManager(AppWindow wnd) : base(wnd)
        {
            _MiddlePanelFromMouseEvent = new MiddlePanelTouchTransparencyView(OwnerAppWindow) { 
                VerticalOptions= LayoutOptions.FillAndExpand, 
				HorizontalOptions = LayoutOptions.FillAndExpand };
        }
        #endregion

        /// <summary>
        /// Derived classes fill _RootLayout first and call this last, so the OSD manager receives
        /// bars that are already placed.
        /// </summary>
        public override View CreateView(MyBundle state)
        {
            _RootLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            
            if (OwnerAppWindow.OSD!=null)
                ((OSDManagerForms)OwnerAppWindow.OSD).OnInitParentPanel(this, _BottomOsdPanel, _TopOsdPanel);
            return _RootLayout;
        }

        protected abstract void DoMenuWhenChannelContextMenu(MenuEventParams menuEventParams);

        public override void AfterCreatePanel()
        {
            if (_EqualizerPanel != null)
                _EqualizerPanel.AfterCreate();
            OSD.ChannelInfoTimeShiftModel.DoChangeTimeShiftVisible(true);

            // Mouse wheel events are taken from the native WinUI panel; without a native handler,
            // no wheel hook is attached.
#if WINDOWS
            var wControl = _RootLayout.Handler.PlatformView as Microsoft.Maui.Platform.LayoutPanel;
			if (wControl != null)
			{
				wControl.PointerWheelChanged += (s, e) =>
				{
					var p = e.GetCurrentPoint(_RootLayout.Handler.PlatformView as UIElement);
					if (p != null)
					{
						var v = p.Properties.MouseWheelDelta;
						if (v != 0)
							e.Handled = OwnerAppWindow.OnGlobalMouseWheelHook(v);
						return;
					}
				};

			}
#endif
		}
			

        public abstract void OSDManagerOwner_SetTopTranserency(bool tr);
        public abstract void OSDManagerOwner_SetBottomTranserency(bool tr);


        public override bool IsNotTransparent()
        {
            return true;
        }
        /// <summary>
        /// Always returns true. In channel-context mode the derived action runs instead of a new
        /// menu result; when the EPG context menu is hidden by customization, the result stays
        /// unchanged.
        /// </summary>
        public override bool OnMenuButton(MenuEventParams menuEventParams, ref MenuListResult result)
        {
            if (OwnerAppWindow.IUIMainApi_GetMenuSubMode() == EMenuMode.ChannelContext)
                DoMenuWhenChannelContextMenu(menuEventParams);
            else if (!TALSALIA.Customization.Manager.Current.IsHide(TALSALIA.Customization.BaseCustom.EHideFlags.EpgContextMenu))
            {
                if (OwnerAppWindow.IUIMainApi_GetMenuMode() == ELeftSideMode.ChannelList_TvRadio && ChListHistoryTree.IsSelected())
                    result = new MenuListResult(EMenuMode.HistoryContext);
                else
                {
                    result = new MenuListResult(EMenuMode.ChannelContext);
                    result.IsBindKey = menuEventParams.IsBindKey;
                }
            }
            return true;
        }

        public override void OnSuspend()
        {
            _Suspended = true;
        }
        /// <summary>
        /// The OSD is re-attached only after an OnSuspend call, so a resume without a suspend does
        /// nothing.
        /// </summary>
        public override void OnResume()
        {
            if (_Suspended)
            {
                if(OwnerAppWindow.OSD != null)
                    OwnerAppWindow.OSD.OnInitParentPanel(false);
            }
            _Suspended = false;
        }

        public override void OnBeforeDestroyView()
        {
            DisplayState.SetKeepScreenOn(this, false);
            if (_EqualizerPanel != null)
                _EqualizerPanel.OnDestroy();
            if (OwnerAppWindow.OSD != null)
                OwnerAppWindow.OSD.OnDoneParentPanel();
        }


        /// <summary>
        /// Back, unless it is the up-to-next-menu-level kind, is first given to the equalizer to
        /// close an open band.
        /// </summary>
        public override bool OnBackPressed(EBackType bt, bool isHardwareKey)
        {
            if (bt != EBackType.UpToNextMenuLevel)
            {
                if (_EqualizerPanel != null && _EqualizerPanel.IEqualizerIternalApi_OnOkInBand())
                    return true;
            }
            return false;
        }

    }
}
