/*
 * Draws one menu entry as a focusable grid row, with the caption in column 0. Record, checkable
 * and radio items also get an indicator image in column 1. A click first moves focus to the row
 * through FocusManagerForms and then raises the item's action with this row's index. The check and
 * radio images are set once from the item in the constructor and are not updated by this class
 * afterwards. The padding swaps sides when Options.RightMenuMode is set.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui;

using ProgSharedRes;
using UIC;
using UIC.AppWindows;
using UIC.MenuModels;
using UIC.UIElementModels;

using PriroRel.Code;
using PriroRel.MyViews;

namespace PriroRel.UIElements
{
    //==================================================================
    class MenuItemView : IMenuItemPanelView, IBaseUIElementView
    {
        CheckImageView _CheckView;
        RadioImageView _RadioView;

        UicMenuItem _Item;
        /// <summary>
        /// This is the value handed to RaiseAction, and it is compared with radioIndexIndex to pick
        /// the selected radio row.
        /// </summary>
        int Index;

        public FocusableGrid _MainLayout = new FocusableGrid(true);
        CaptionLabel _Caption = new CaptionLabel();

        //==================================================================
        public MenuItemView(IGroup parentFrame, UicMenuItem item, int index, int radioIndexIndex)
        {
            _Item = item;
            _MainLayout._FormsMyControlHelper.IsFocusable = true;
            // In right-menu mode the LeftRightBorder gap is on the right, and otherwise it is on
            // the left. The top and bottom are always ChannelsItemsBorderDip.
            _MainLayout.Padding = Options.RightMenuMode ? new Microsoft.Maui.Thickness(0.0, Dimentions.ChannelsItemsBorderDip, Dimentions.LeftRightBorder, Dimentions.ChannelsItemsBorderDip) : new Microsoft.Maui.Thickness(Dimentions.LeftRightBorder, Dimentions.ChannelsItemsBorderDip, 0.0, Dimentions.ChannelsItemsBorderDip);

            Index = index;
            _MainLayout._FormsMyControlHelper.Click += _MainLayout_Click;
            _MainLayout._FormsMyControlHelper.bLeftToBack = true;

            _MainLayout.ColumnSpacing = 0.0;
            _MainLayout.RowSpacing = 0.0;

            _Caption.Margin = new Microsoft.Maui.Thickness(Dimentions.SmallLogoAndCaptionDivSpace, 0.0, 0.0, 0.0);
            _Caption.Text = item.Text;
            _Caption.HorizontalOptions = LayoutOptions.FillAndExpand;
            FrameworkConverter.GridAdd(_MainLayout, _Caption, 0, 0);



            // The indicator column is filled only when one of these conditions holds; a plain item
            // has only the caption.
            if (radioIndexIndex >=0 || item.IsCheckable ||  item.IsRecordInd)
            {

                StackLayout stackLay = new StackLayout();

                stackLay.HorizontalOptions = new LayoutOptions(LayoutAlignment.End, true);
                // The record indicator wins over checkable, and checkable wins over radio. The
                // radio branch is reached only when radioIndexIndex >= 0 and neither flag is set.
                if (item.IsRecordInd)
                {
                    stackLay.Children.Add(new MenuRecordIndImageView());
                }
                else if (item.IsCheckable)
                {
                    _CheckView = new CheckImageView();
                    _CheckView.Checked = item.Checked;
                    stackLay.VerticalOptions = LayoutOptions.Center;
                    stackLay.Children.Add(_CheckView);
                }
                else
                {
                    _RadioView = new RadioImageView();
                    // This row is selected when its own index equals radioIndexIndex; for example,
                    // index 2 with radioIndexIndex 2 is checked, and index 1 is not.
                    _RadioView.Checked = index == radioIndexIndex;
                    stackLay.VerticalOptions = LayoutOptions.Center;
                    stackLay.Children.Add(_RadioView);
                }
                FrameworkConverter.GridAdd(_MainLayout, stackLay, 1, 0);
            }
            parentFrame.AddChild(_MainLayout);

        }

        void _MainLayout_Click()
        {
            // Focus moves to this row before the action runs.
            Code.FocusManagerForms.DoRequestFocus(_Item.OwnerAppWindow, _MainLayout);
            _Item.RaiseAction(Index);
        }

        public void SetVisible(bool en)
        {
            _MainLayout.IsVisible =en;
        }
        //==================================================================
        public void OnSkinChanged()
        {
            // The caption margin is read again from Dimentions before the caption refreshes its
            // own skin.
            _Caption.Margin = new Microsoft.Maui.Thickness(Dimentions.SmallLogoAndCaptionDivSpace, 0.0, 0.0, 0.0);

            _Caption.ISkinUpdate_Update();
        }

        public bool IsVisible()
        {
            return _MainLayout.IsVisible;
        }
    }

} //namespace PriroRel::UIElements
