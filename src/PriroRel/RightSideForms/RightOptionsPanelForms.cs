/*
 * Hosts a left-side menu model on the right side. A UICLeftMenuFormsWrapper built for the given
 * ELeftSideMode supplies the content view. This class frames that view in a grid: caption and
 * header buttons in the top row, content in the second row and an optional addition in a third.
 * The wrapper is created in the constructor, its view is built by CreateView, and it is torn down
 * and replaced by LeftSideShowOnRight and by the Cancel command. Localization and skin handlers
 * added in the constructor are removed in OnBeforeDestroyView.
 */
using UIC;
using System;
using System.Collections.Generic;
using PriroRel.FtvAppWindows;
using PriroRel.LeftSideForms;
using PriroRel.MyViews;
using ProgSharedRes;
using UIC.AppWindows;
using UIC.DialogPanels;
using UIC.LeftSide;
using UIC.UIElementModels;
using Microsoft.Maui;
using Microsoft.Maui.Controls;

namespace PriroRel.RightSideForms
{
    class RightOptionsPanelForms:BaseRightSideUiFragmentForms
    {
        FocusableGrid _MainLayout = new FocusableGrid();
        protected CaptionLabel _Caption = new CaptionLabel();
        UICLeftMenuFormsWrapper _UICLeftMenuFormsWrapper;
        PriroRel.FtvAppWindows.FtvTopMainMenu.WindowHeaderButtons _WindowHeaderButtons;
        View _LastModelView;
        View _LastAddition;
        public RightOptionsPanelForms(AppWindow wnd, ELeftSideMode panelMode, DlgPanelInitParams mpip)
            : base((AppWindow)wnd)
        {
            _MainLayout.VerticalOptions = LayoutOptions.FillAndExpand;
            _MainLayout.HorizontalOptions = LayoutOptions.FillAndExpand;
            // Row 0 sizes to the caption and row 1 takes the rest; column 0 stretches and column 1
            // sizes to the header buttons.
            _MainLayout.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
            _MainLayout.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Star });
            _MainLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Star });
            _MainLayout.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto }); 
            _MainLayout.Padding = new Thickness(Dimentions.LeftRightBorder, 0, 0, 0);
            _UICLeftMenuFormsWrapper = new UICLeftMenuFormsWrapper(mpip, panelMode, true, OwnerAppWindow);
            
            FrameworkConverter.GridAdd(_MainLayout, _Caption, 0, 0);
            // GridAdd takes column then row here, so this receiver shares the caption cell and,
            // added later, sits above the caption.
            FrameworkConverter.GridAdd(_MainLayout, new NativeTouchReceiverMoveWnd(wnd), 0, 0); 
            AddWindowHeaderButtons();
            Loc.OnLocalizationChanged += Loc_OnLocalizationChanged;
            OwnerAppWindow.OnSkinChange += OnSkinChanged;
            // Called once directly so the caption font is set before any skin change event
            // arrives.
            OnSkinChanged();
        }

        private void OnSkinChanged()
        {
            _Caption.FontSize = Dimentions.Font_ExtraLarge;
        }

        /// <summary>
        /// Gives the content the grid height minus the caption height, e.g. 600 - 40 = 560, and is
        /// skipped while the grid height is not positive. SetModelView calls it directly after
        /// building a new view.
        /// </summary>
        private void _MainLayout_SizeChanged(object sender, EventArgs e)
        {
            if (_LastModelView != null && _MainLayout.Height > 0)
                _LastModelView.HeightRequest = _MainLayout.Height - _Caption.Height;
        }
        protected virtual void AddWindowHeaderButtons()
        {
            _WindowHeaderButtons = new PriroRel.FtvAppWindows.FtvTopMainMenu.WindowHeaderButtons(true, false, OwnerAppWindow, false);
            if (_WindowHeaderButtons._WindowHeaderButtons != null)
            {
                FrameworkConverter.GridAdd(_MainLayout, _WindowHeaderButtons._WindowHeaderButtons, 1, 0);
            }
        }
        void Loc_OnLocalizationChanged()
        {
            // Reads the caption from the current wrapper's model, so it follows a wrapper replaced
            // by LeftSideShowOnRight.
            _Caption.Text = _UICLeftMenuFormsWrapper.Model.GetCaption();
        }
        void SetModelView(MyBundle state)
        { 
            // Removes the previous content and addition first so repeated calls do not stack views
            // in rows 1 and 2.
            if (_LastModelView != null)
                _MainLayout.Children.Remove(_LastModelView);
            if (_LastAddition != null)
                _MainLayout.Children.Remove(_LastAddition);

            View addition = null;
            // The wrapper may return an extra view through addition, which is placed in row 2
            // below the content.
            _LastModelView = _UICLeftMenuFormsWrapper.CreateView(state, null, ref addition);

            if (_LastModelView != null)
                _LastModelView.VerticalOptions = LayoutOptions.FillAndExpand;

            _MainLayout_SizeChanged(null,null);

            FrameworkConverter.GridAdd(_MainLayout, _LastModelView, 0, 1);
            Grid.SetColumnSpan(_LastModelView, 2);

            _LastAddition = addition;
            if (addition != null)
            {
                // The Auto row 2 is appended on the first call that yields an addition and is
                // reused by later additions.
                if (_MainLayout.RowDefinitions.Count < 3)
                    _MainLayout.RowDefinitions.Add(new RowDefinition() { Height = GridLength.Auto });
                FrameworkConverter.GridAdd(_MainLayout, addition, 0, 2);
                Grid.SetColumnSpan(addition, 2);
            }
        }
        public override Microsoft.Maui.Controls.View CreateView(MyBundle state)
        {
            SetModelView(state);
            var cap = _UICLeftMenuFormsWrapper.Model.GetCaption();
            // A null caption hides the caption label instead of showing empty text.
            if (cap == null)
                _Caption.IsVisible = false;
            else
                _Caption.Text = cap;
            return _MainLayout;
        }
        public override void LeftSideShowOnRight(ELeftSideMode m, DlgPanelInitParams p)
        {
            // The current model gets DoSelfOK before its wrapper is destroyed. A wrapper for the
            // new mode is then built with empty init params, and the view is rebuilt without saved
            // state.
            _UICLeftMenuFormsWrapper.Model.DoSelfOK();
            _UICLeftMenuFormsWrapper.OnBeforeDestroy();
            _UICLeftMenuFormsWrapper.OnDestroy();
            _UICLeftMenuFormsWrapper = new UICLeftMenuFormsWrapper(new DlgPanelInitParams(), m, true, OwnerAppWindow);
            SetModelView(null);
            _Caption.Text = _UICLeftMenuFormsWrapper.Model.GetCaption();
        }
        public override bool OnMenuButton(MenuEventParams menuEventParams, ref MenuListResult result)
        {
            return false;
        }

        public override void OnBeforeDestroyView()
        {
            Loc.OnLocalizationChanged -= Loc_OnLocalizationChanged;
            OwnerAppWindow.OnSkinChange -= OnSkinChanged;

            // DoSelfOK runs on the model, if any, before the wrapper's pre-destroy step; OnDestroy
            // follows in OnAfterDestroyView.
            _UICLeftMenuFormsWrapper.Model?.DoSelfOK();
            _UICLeftMenuFormsWrapper.OnBeforeDestroy();
        }
        public override void AfterCreatePanel()
        {
            // RightSideManagerForms calls this on the panel view's first size change.
            _UICLeftMenuFormsWrapper.TryAfterRealAddView();
        }

        public override bool OnBackPressed(EBackType bt, bool isHardwareKey)
        { 
            return false;
        }

        public override bool SendSimpleCommand(EUICSimpleCommands cmd)
        {
            if(cmd== EUICSimpleCommands.Cancel)
            {
                // Unlike LeftSideShowOnRight, Cancel skips DoSelfOK. The next assignment reads
                // Mode from the old wrapper before the field is overwritten, so the new wrapper
                // keeps the same mode. Returns true to mark Cancel handled; other commands return
                // false.
                _UICLeftMenuFormsWrapper.OnBeforeDestroy();
                _UICLeftMenuFormsWrapper.OnDestroy();
                _UICLeftMenuFormsWrapper = new UICLeftMenuFormsWrapper(new DlgPanelInitParams(), _UICLeftMenuFormsWrapper.Mode, true, OwnerAppWindow);
                SetModelView(null);
                return true;
            }
            return false;
        }

        public override void OnAfterDestroyView()
        {
            _UICLeftMenuFormsWrapper.OnDestroy();
        }

        public override bool IsNotTransparent()
        {
            return false;
        }
    }
}
