using System;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

using UIC.AppWindows;
using UIC.Actions;
using UIC.OSD;

using PriroRel.MyViews;
using FormsState = PriroRel.Code.FTVDisplayState;
using UIC.Managers;
using ProgSharedRes;
using NoPCL;
using static TALSALIA.PlatformDepended;

namespace PriroRel.OSD
{
	/// <summary>
	/// Bottom panel that shows the current OSD text line, with a recording mark when the text
	/// contains the marker.
	/// </summary>
	class OSDTextInfo : BaseUIBottomPanel
    {
        protected StackLayout _MainLayout = new StackLayout();
        protected DescriptionLabel _Label = new DescriptionLabel();

        public OSDTextInfo(AppWindow o) : base(o)
        {

        }

        public override View CreateView()
        {
            _MainLayout.BackgroundColor = MyColors.OSDTextInfoBackground;
            double lrBorters = Math.Max(UIC.Dimentions.LeftRightBorder, FormsState.RoundConterRarius);
            _MainLayout.Padding = new Thickness(lrBorters, 0, lrBorters, UIC.Dimentions.VerticalDivForElements);
            _MainLayout.HorizontalOptions = LayoutOptions.FillAndExpand;

            _Label.MaxLines = 3;
            // The label stays hidden until Update has set its text on the UI thread.
            _Label.IsVisible = false; //fix: В данный момент нужно не пустая надпись, при не полной прорисовке. К примеру после старта программы есть залипание экрана, если после этого залипания не отобразить текст, то могут быть проблемы с элементом.
            _MainLayout.Children.Add(_Label);
            Update();

            _MainLayout.GestureRecognizers.Add(new TapGestureRecognizer { Command = new Command(() =>
                {
                    // Tapping opens the updating status screen only for network info text. Other
                    // text types ignore the tap.
                    switch ((UIC.OSD.OSDManager.ETextInfoType) OSDManager.g_TextInfoType)
                    {
                        case UIC.OSD.OSDManager.ETextInfoType.NetInfo:
                            OwnerAppWindow.IUIMainApi_SwitchMode(UIC.LeftSide.ELeftSideMode.UpdatingStatus, UIC.RightSide.ERightSideMode.NoChange, new UIC.DialogPanels.DlgPanelInitParams());
                            break;
                    }
                })});
            return _MainLayout;
        }

        public override void OnDestroy()
        {
            // Cleared so that a pending Update sees null and does nothing after destruction.
            _MainLayout = null;
            base.OnDestroy();
        }

        public void Update()
        {
            Sync.UIRunAsync(()=> {
			    if (_MainLayout == null) return;

			    string txt = OSDManager.g_LastTextInfoLine;

			    // The marker adds the record icon at index 0 and switches to a horizontal layout,
			    // then the marker is removed from the text. The child count shows whether the icon
			    // is already there.
			    if (!string.IsNullOrEmpty(txt) && txt.IndexOf("[REC*]") >= 0)
			    {
				    if (_MainLayout.Children.Count < 2) //Первое условле, хоть OSDManager.g_LastTextInfoLine возможно и будет изменена несколько раз в течении анимации (чему не нужно вмешиваться в интерфейс), скоре всего ниодна из них не будет попадать сюда, но пускай будет на всяки случай если элемент был отображен, значит дополнительные изменения в дереве надо не делать.
				    {
					    ImageButtonView rec = OSDTopTVPlaybackInfo.CreateImgeViewIndicatod("toolbar_record", delegate { });
					    _MainLayout.Children.Insert(0, rec);

					    _MainLayout.Spacing = UIC.Dimentions.LeftRightBorder;
					    _MainLayout.Orientation = StackOrientation.Horizontal;
				    }
				    txt = txt.Replace("[REC*]", "");
			    }
			    else if (_MainLayout.Children.Count == 2)
			    {
				    _MainLayout.Children.RemoveAt(0);
			    }

			    // Null text becomes an empty string.
			    _Label.Text = txt ?? "";
			    _Label.IsVisible = true;
            });
        }
        public override void UpdateInformation(object param)
        {
            Update();
        }
    }
}
